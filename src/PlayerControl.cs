/*
 * Drives a rope-swinging player. The joystick turns the body left and right and the camera child
 * up and down. Holding Space fires a rope at whatever the camera faces, and physics pulls the body
 * toward that anchor while the rope child stretches to it. A hard collision starts a death
 * sequence, and once the body has nearly stopped, the game menu is told that the run ended.
 */
using UnityEngine;

public class PlayerControl : MonoBehaviour {

    const float max_speed = 300;

    private DzJoystick js;

    float at_dist = 2000;

    bool is_attach = false;
    Vector3 at_pos;
    Transform camera;
    Transform rope;

    public Transform death_red,
        death_trup;
    bool is_death;

	// Use this for initialization
	void Start () {
        js = FindObjectOfType(typeof(DzJoystick)) as DzJoystick;
        // Child order matters: index 0 must be the camera and index 1 the rope.
        camera = transform.GetChild(0);
        rope = transform.GetChild(1);
	}
	
	// Update is called once per frame
	void Update () {
        // At full deflection the body yaws, and the camera pitches, 50 degrees per second.
        transform.Rotate(Vector3.up, js.GetHorizontalAxis() * Time.deltaTime * 50);
        camera.Rotate(Vector3.right, -js.GetVerticalAxis() * Time.deltaTime * 50);

        // Keys are read here, once a frame: a frame may run no physics step, or several.
        if (Input.GetKeyDown(KeyCode.Space))
            Attache();

        if (Input.GetKeyUp(KeyCode.Space))
            Detach();
	}

    void FixedUpdate()
    {
        if (is_death)
            Detach();

        if (is_attach)
        {
            // Each physics step adds 50 units/s toward the anchor plus 20 units/s upward.
            // VelocityChange ignores mass.
            rigidbody.AddForce((at_pos - transform.position).normalized * 50 + Vector3.up * 20, ForceMode.VelocityChange);
            // The rope's z scale becomes the distance to the anchor before it is turned to face
            // it.
            rope.localScale = new Vector3(1, 1, (at_pos - transform.position).magnitude);
            rope.LookAt(at_pos);
        }
        else
        {
            rope.localScale = new Vector3(1, 1, 1);
        }

        // Speed is capped at 300, the same value above which a collision's relative speed calls
        // Death.
        if (rigidbody.velocity.magnitude > max_speed)
            rigidbody.velocity = rigidbody.velocity.normalized * max_speed;

        if (is_death)
            if (rigidbody.velocity.sqrMagnitude < 1)
            {
                GameMenu.Instance.OnEnd(false);
            }
    }

    public void Attache()
    {
        RaycastHit rh;
        // The ray starts 2 units ahead of and 1 unit right of the camera and reaches at most
        // at_dist (2000). A miss leaves the attach state unchanged.
        if (Physics.Raycast(camera.position + camera.forward * 2 + camera.right, camera.forward, out rh, at_dist))
        {
            is_attach = true;

            at_pos = rh.point;
        }          
    }

    public void Detach()
    {
        is_attach = false;
    }

    void OnCollisionEnter(Collision c)
    {
        if (c.relativeVelocity.magnitude > max_speed)
            Death();
    }

    void Death()
    {
        // The random tilt happens on every fatal-speed hit; only the first hit runs the rest.
        transform.eulerAngles = new Vector3(Random.Range(-90, 90), Random.Range(-90, 90), Random.Range(-90, 90));

        if (is_death)
            return;

        death_red.gameObject.SetActive(true);
        death_trup.gameObject.SetActive(true);
        death_trup.SetParent(null);

        GameObject.Find("UserPanel").SetActive(false);
        is_death = true;
    }

}
