/*
 * Moves a child named "Stick" from axis input or from one tracked touch, keeping it within
 * radius_pixels of its rest point. GetHorizontalAxis and GetVerticalAxis return the pixel offset
 * divided by that radius, limited to [-1, 1]. The child is looked up by name on every access, so
 * every method needs it to exist under that name.
 */
using UnityEngine;

public class Joystick : MonoBehaviour {
	private int fingerId;
	private bool is_on;

	
	public float 	radius_pixels = 100;
	/// <summary>
	/// Replaced in Start by the stick's starting position and then used as a viewport point.
	/// </summary>
	private Vector3 	def_pos  = new Vector3(0.3f, 0.3f, 0);
	// Use this for initialization
	void Start () {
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
		
		// Axis input overrides touch; a deflection of 1 moves the stick a full radius.
		if(screen_pos != Vector3.zero){
			SetStickPos(Camera.main.ViewportToScreenPoint(def_pos) + screen_pos * radius_pixels);
		} else if(Input.touchCount > 0){
			bool was_touched = false;

			foreach(Touch t in Input.touches){
				screen_pos = new Vector3(t.position.x, t.position.y, 0);
				// Only a touch within twice the radius of the rest point can grab a free stick,
				// and only that finger moves it afterwards.
				if(!is_on){
					if((screen_pos - Camera.main.ViewportToScreenPoint(def_pos)).magnitude < radius_pixels*2){
						fingerId = t.fingerId;
						was_touched = true;
						SetStickPos(screen_pos);
						is_on = true;
					}
				} else if(t.fingerId == fingerId){
					SetStickPos(screen_pos);
					was_touched = true;
					
				}
			}
			
			// The tracked finger lifted this frame, so the stick springs back below.
			if(is_on && !was_touched){
				is_on = false;
			}
			
			if(!is_on){
				transform.FindChild("Stick").position = def_pos;
			}
			
		} else {
			is_on = false;
			transform.FindChild("Stick").position = def_pos;
		}
	}
	
	void SetStickPos(Vector3 screen_pos){
		// Inside the circle the stick follows the touch; outside it, the stick stops on the edge
		// in the touch's direction.
		if((Camera.main.ViewportToScreenPoint(def_pos) - screen_pos).magnitude < radius_pixels){
			transform.FindChild("Stick").position = Camera.main.ScreenToViewportPoint(screen_pos);
		} else {
			transform.FindChild("Stick").position = Camera.main.ScreenToViewportPoint(Camera.main.ViewportToScreenPoint(def_pos)+
			               (screen_pos - Camera.main.ViewportToScreenPoint(def_pos)).normalized*radius_pixels);
		}
	}
	
	/// <summary>
	/// Offsets larger than the radius are reported as 1 or -1.
	/// </summary>
	public float GetHorizontalAxis(){
		if (Camera.main.ViewportToScreenPoint(transform.FindChild("Stick").position - def_pos).x / radius_pixels > 1) return 1;
		if (Camera.main.ViewportToScreenPoint(transform.FindChild("Stick").position - def_pos).x / radius_pixels < -1) return -1;
		return Camera.main.ViewportToScreenPoint(transform.FindChild("Stick").position - def_pos).x / radius_pixels;
	}
	
	public float GetVerticalAxis(){
		if (Camera.main.ViewportToScreenPoint(transform.FindChild("Stick").position - def_pos).y / radius_pixels > 1) return 1;
		if (Camera.main.ViewportToScreenPoint(transform.FindChild("Stick").position - def_pos).y / radius_pixels < -1) return -1;
		return Camera.main.ViewportToScreenPoint(transform.FindChild("Stick").position - def_pos).y / radius_pixels;
	}
}
