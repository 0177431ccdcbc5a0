using UnityEngine;

/// <summary>
/// Persistent application object. The first copy is kept across level loads; a later copy
/// removes its GameObject.
/// </summary>
public class MApplication : MonoBehaviour {

	public static MApplication instance;

	public bool pause;

	void Awake () {
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);
		} else {
			Destroy(gameObject);
		}
	}

	void OnLevelWasLoaded (int level) {
		// A newly loaded level starts unpaused.
		pause = false;
	}
}
