using UnityEngine;

public class MainCameraMove : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // Moves forward 300 units per second, independent of frame rate.
        transform.position += transform.forward * 300 * Time.deltaTime;
	}
}
