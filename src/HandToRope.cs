using UnityEngine;

public class HandToRope : MonoBehaviour {

    public Transform rope;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void LateUpdate () {
        // Runs in LateUpdate, so it reads the rope's orientation after this frame's Update calls.
        transform.forward = rope.forward;
	}
}
