using UnityEngine;

public class LookToCamera : MonoBehaviour {

    private Transform target;

	// Use this for initialization
	void Start () {
        target = (FindObjectOfType(typeof(Camera)) as Camera).transform;
	}
	
	// Update is called once per frame
	void Update () {
        // Turns to face the camera only while rendered, and only if a camera was found.
        if (target && renderer.isVisible)
            transform.forward = target.forward;
	}

    private void OnLevelWasLoaded(int level)
    {
        // Finds the camera again after every scene load.
        target = (FindObjectOfType(typeof(Camera)) as Camera).transform;
    }
}
