/*
 * Turns keyboard or gamepad axes, or one tracked touch, into the position of a child named "Stick"
 * and reports that position as two axes in [-1, 1]. Update moves the stick through SetStickPos,
 * which keeps it within radius_pixels of its rest point, and PlayerControl reads it back each
 * frame through the Get*Axis methods.
 */
using UnityEngine;

public class DzJoystick : MonoBehaviour {
	private int fingerId;
	private bool is_on;
    private Transform stick;
	
	public float 	radius_pixels = 100;
	/// <summary>
	/// Rest point of the stick, replaced in Start by the child's position. It is used as a viewport
	/// point, so the stick moves in viewport coordinates.
	/// </summary>
	private Vector3 	def_pos  = new Vector3(0.3f, 0.3f, 0);
	// Use this for initialization
	void Start () {
        stick = transform.FindChild("Stick");
        def_pos = transform.FindChild("Stick").position;
	}
	
	// Update is called once per frame
	void Update () {
		if(Camera.main == null){
			return;
		}
		
		Vector3 screen_pos = Vector3.zero;
		screen_pos.y = Input.GetAxis("Vertical");
		screen_pos.x = Input.GetAxis("Horizontal");
		
		// Axis input wins over touches. Full deflection puts the stick exactly radius_pixels from
		// the rest point.
		if(screen_pos != Vector3.zero){
			SetStickPos(Camera.main.ViewportToScreenPoint(def_pos) + screen_pos * radius_pixels);
		}
        else if (Input.touchCount > 0)
        {
			bool was_touched = false;
            foreach (Touch t in Input.touches)
            {
				screen_pos = new Vector3(t.position.x, t.position.y, 0);
	            // A free stick is grabbed by the first touch within twice the radius. Its fingerId
	            // is kept, so other fingers are ignored until that finger lifts.
	            if(!is_on)
                {
		            if((screen_pos - Camera.main.ViewportToScreenPoint(def_pos)).magnitude < radius_pixels*2)
                    {
						fingerId = t.fingerId;
						was_touched = true;
		                SetStickPos(screen_pos);
		                is_on = true;
		            }
		        }
                else if(t.fingerId == fingerId)
                {
		            SetStickPos(screen_pos);
					was_touched = true;
					
				}
			}
			
			// The stick is released when the tracked finger is not among this frame's touches.
			if(is_on&& !was_touched)
            {
				is_on = false;
			}
			
			if(!is_on)
            {
				stick.position = def_pos;
			}
			

		}
        else
        {
			is_on = false;
			stick.position = def_pos;
		}
	}
	
	void SetStickPos(Vector3 screen_pos)
    {
		// Clamped to the circle: with radius 100, a touch 300 px to the right puts the stick 100
		// px to the right.
		if((Camera.main.ViewportToScreenPoint(def_pos) - screen_pos).magnitude < radius_pixels)
        {
			stick.position = Camera.main.ScreenToViewportPoint(screen_pos);
		}
		else
        {
			stick.position = Camera.main.ScreenToViewportPoint(Camera.main.ViewportToScreenPoint(def_pos)+
			               (screen_pos - Camera.main.ViewportToScreenPoint(def_pos)).normalized*radius_pixels);
		}
	}
	
	/// <summary>
	/// Converts the viewport offset to pixels and divides it by radius_pixels, so a stick 50 px
	/// right of rest with radius 100 gives 0.5.
	/// </summary>
	public float GetHorizontalAxis()
    {
		if (Camera.main.ViewportToScreenPoint(stick.position - def_pos).x / radius_pixels > 1) return 1;
		if (Camera.main.ViewportToScreenPoint(stick.position - def_pos).x / radius_pixels < -1) return -1;
		return Camera.main.ViewportToScreenPoint(stick.position - def_pos).x / radius_pixels;
	}
	
	public float GetVerticalAxis()
    {
		if (Camera.main.ViewportToScreenPoint(stick.position - def_pos).y / radius_pixels > 1) return 1;
		if (Camera.main.ViewportToScreenPoint(stick.position - def_pos).y / radius_pixels < -1) return -1;
		return Camera.main.ViewportToScreenPoint(stick.position - def_pos).y / radius_pixels;
	}
}
