using UnityEngine;

/// <summary>
/// The level's menu. It ends the round.
/// </summary>
public class GameMenu : MonoBehaviour {

	public GameObject win_panel,
		lose_panel;

	public static GameMenu Instance{
		get;
		set;
	}

	void Awake () {
		Instance = this;
	}

	/// <summary>
	/// Shows the end panel for the result and pauses the game.
	/// </summary>
	public void OnEnd (bool win) {
		(win ? win_panel : lose_panel).SetActive(true);
		MApplication.instance.pause = true;
	}
}
