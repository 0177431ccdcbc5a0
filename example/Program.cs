// The host's part, which Unity would do: it builds the levels as their scenes would hold them, runs
// their frames over the engine stand-in and takes typed input from standard input, a command a line.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityStandIn;
using Object = UnityEngine.Object;

public static class Program {
	/// <summary>
	/// Seconds of play shown on the screen line. Each frame run adds Time.deltaTime to it, so
	/// "frames 75" at the 0.02 s frame adds 1.50; Start puts it back to 0.
	/// </summary>
	static float time;

	static void Main() {
		Start();
		string line;
		// Reads commands until input ends or a script calls Application.Quit; a "frames" run also
		// stops as soon as quit is set.
		while (!Engine.quit && (line = Console.ReadLine()) != null)
			Command(line);
		if (Engine.quit)
			Console.WriteLine("quit");
	}

	// A fresh start of the program, with "Game" loaded.
	public static void Start() {
		// Reset has to come first because it gives Engine.levels a new empty list, and levels
		// added before it would be lost. "Game" is added first, so it has index 0, which is the
		// index OnLevelWasLoaded receives and the one the tests read as Engine.levels[0].
		Engine.Reset();
		Engine.levels.Add(("Game", Game));
		Engine.levels.Add(("Levels", Menu));
		Engine.levels.Add(("Settings", Menu));
		time = 0;
		Application.LoadLevel("Game");
	}

	public static void Command(string line) {
		// A run of spaces counts as one separator. An empty line gives no words and falls through
		// to "can't read".
		var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		float x, y;
		int n;
		switch (w.Length > 0 ? w[0] : "") {
		// A case matches only when the word count is right and every number parses; any other line
		// drops to the message at the end.
		case "axis" when w.Length == 3 && (w[1] == "Horizontal" || w[1] == "Vertical") && Number(w[2], out x):
			Engine.axes[w[1]] = x;
			return;
		case "touch" when w.Length == 4 && int.TryParse(w[1], out n) && Number(w[2], out x) && Number(w[3], out y):
			// A finger id is held at most once, so a new position replaces that finger's old touch
			// instead of adding a second one.
			Engine.touches.RemoveAll(t => t.fingerId == n);
			Engine.touches.Add(new Touch { fingerId = n, position = new Vector2 { x = x, y = y } });
			return;
		case "lift" when w.Length == 2 && int.TryParse(w[1], out n):
			Engine.touches.RemoveAll(t => t.fingerId == n);
			return;
		case "press" when w.Length == 2 && w[1] == "space":
			Engine.Press(KeyCode.Space);
			return;
		case "release" when w.Length == 2 && w[1] == "space":
			Engine.Release(KeyCode.Space);
			return;
		case "frames" when w.Length == 2 && int.TryParse(w[1], out n):
			// The screen line is printed once, after the whole run, even for "frames 0".
			for (int i = 0; i < n && !Engine.quit; i++) {
				Engine.Frame();
				time += Time.deltaTime;
			}
			Console.WriteLine(Screen());
			return;
		// Only names found in Engine.levels are passed on to Application.LoadLevel; any other name
		// is reported below.
		case "load" when w.Length == 2 && Engine.levels.Any(l => l.name == w[1]):
			Application.LoadLevel(w[1]);
			return;
		}
		Console.WriteLine("can't read: " + line);
	}

	/// <summary>
	/// Uses the invariant culture, so "0.5" reads as one half in any locale; exponents such as
	/// "1e-3" are accepted too.
	/// </summary>
	static bool Number(string s, out float v) => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v);

	/// <summary>
	/// Two decimals per component, e.g. (0, 11.5, 0) prints as "(0.00, 11.50, 0.00)".
	/// </summary>
	static string V(Vector3 v) => string.Format(CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00}, {2:0.00})", v.x, v.y, v.z);

	// One line of what the screen would show.
	static string Screen() {
		// Camera.main takes the first Camera on an active object; each level built here holds
		// exactly one.
		var camera = Camera.main.transform;
		var s = string.Format(CultureInfo.InvariantCulture, "{0} t={1:0.00} camera {2} heading {3}", Application.loadedLevelName, time, V(camera.position), V(camera.forward));
		var player = Object.FindObjectOfType(typeof(PlayerControl)) as PlayerControl;
		// Game makes the player's children in the order Camera, rope, death_trup, so GetChild(1)
		// is the rope and its localScale.z is printed as the rope length. The panel list names
		// only the panels GameObject.Find sees, which are the active ones.
		if (player)
			s += string.Format(CultureInfo.InvariantCulture, " speed {0:0.0} rope {1:0.0} shows [{2}]", player.rigidbody.velocity.magnitude,
				player.transform.GetChild(1).localScale.z, string.Join(" ", new[] { "UserPanel", "death_red", "win_panel", "lose_panel" }.Where(p => GameObject.Find(p) != null)));
		// Game holds a DzJoystick and the menus hold a Joystick, so at most one of the two stick
		// parts is added to a line for these levels.
		var dz = Object.FindObjectOfType(typeof(DzJoystick)) as DzJoystick;
		if (dz)
			s += string.Format(CultureInfo.InvariantCulture, " stick {0:0.00} {1:0.00}", dz.GetHorizontalAxis(), dz.GetVerticalAxis());
		var js = Object.FindObjectOfType(typeof(Joystick)) as Joystick;
		if (js)
			s += string.Format(CultureInfo.InvariantCulture, " stick {0:0.00} {1:0.00}", js.GetHorizontalAxis(), js.GetVerticalAxis());
		// Reads MApplication.instance with no check, so the MApplication made in Kept must exist
		// when Screen runs.
		return s + " pause " + MApplication.instance.pause;
	}

	/// <summary>
	/// The parent is set before the position, so the position given is a world position even under
	/// a turned parent.
	/// </summary>
	static GameObject Make(string name, GameObject parent, Vector3 position) {
		var g = new GameObject(name);
		g.transform.SetParent(parent?.transform);
		g.transform.position = position;
		return g;
	}

	static void Game() {
		var player = Make("Player", null, new Vector3(0, 10, 0));
		player.AddComponent<Rigidbody>();
		var control = player.AddComponent<PlayerControl>();
		// The camera sits 1.5 above the player and is its child, so it moves with the body. The
		// hand is the camera's child; the rope is the player's.
		var camera = Make("Camera", player, new Vector3(0, 11.5f, 0));
		camera.AddComponent<Camera>();
		var hand = Make("Hand", camera, new Vector3(0.5f, 11, 0.5f));
		hand.AddComponent<HandToRope>().rope = Make("rope", player, new Vector3(0.5f, 11, 0.5f)).transform;
		// death_trup and death_red begin inactive, so GameObject.Find and FindObjectsOfType skip
		// them until a script turns them on.
		control.death_trup = Make("death_trup", player, new Vector3(0, 10, 0)).transform;
		control.death_red = Make("death_red", null, Vector3.zero).transform;
		control.death_trup.gameObject.SetActive(false);
		control.death_red.gameObject.SetActive(false);
		Stick("DzJoystick").AddComponent<DzJoystick>();
		Make("UserPanel", null, Vector3.zero);
		var menu = Make("GameMenu", null, Vector3.zero).AddComponent<GameMenu>();
		menu.win_panel = Make("win_panel", null, Vector3.zero);
		menu.lose_panel = Make("lose_panel", null, Vector3.zero);
		// Both panels start hidden. GameMenu.OnEnd turns one of them on, and the screen line then
		// lists it under "shows".
		menu.win_panel.SetActive(false);
		menu.lose_panel.SetActive(false);
		Make("Level_Generator", null, Vector3.zero).AddComponent<Level_Generator>();
		Kept();
	}

	// "Levels" and "Settings": a flying camera over the other grid.
	static void Menu() {
		var camera = Make("Camera", null, new Vector3(0, 500, 0));
		camera.AddComponent<Camera>();
		camera.AddComponent<MainCameraMove>();
		// Pitches the menu camera 10 degrees about its own x axis before any script runs.
		camera.transform.Rotate(Vector3.right, 10);
		// Only the menus set id to 1; the generator in Game keeps the field's default.
		Make("Level_Generator", null, Vector3.zero).AddComponent<Level_Generator>().id = 1;
		Stick("Joystick").AddComponent<Joystick>();
		Kept();
	}

	// A stick at rest a fifth of the way across the screen, in viewport coordinates.
	static GameObject Stick(string name) {
		// The returned root carries the script, and its child "Stick" gives the rest position.
		var stick = Make(name, null, Vector3.zero);
		Make("Stick", stick, new Vector3(0.2f, 0.25f, 0));
		return stick;
	}

	// The objects that each level holds and that the first copy keeps across loads.
	static void Kept() {
		// Two tile prefabs, whose towers stand at (200, 0, 200) and (-300, 0, -300) relative to
		// the tile.
		Make("cash_parts", null, Vector3.zero).AddComponent<cash_parts>().parts = new[] { Tile(200), Tile(-300) };
		Make("MApplication", null, Vector3.zero).AddComponent<MApplication>();
		var ads = Make("AdsManager", null, Vector3.zero).AddComponent<AdsManager>();
		// AdsTests looks for these ids in the printed ad lines, e.g. "example-banner".
		ads.AdbuddizID = "example-publisher";
		ads.BannerAndroidID = "example-banner";
		ads.InterstitialAndroidID = "example-interstitial";
		ads.UnityAdsId = "example-game";
	}

	// A tile prefab: a 1000 x 1000 ground slab with its top at 0, a tower and a sign.
	static Transform Tile(float tower) {
		var tile = Make("tile", null, Vector3.zero);
		var ground = Make("ground", tile, Vector3.zero).AddComponent<BoxCollider>();
		ground.center = new Vector3(0, -5, 0);
		ground.size = new Vector3(1000, 10, 1000);
		var block = Make("tower", tile, new Vector3(tower, 0, tower)).AddComponent<BoxCollider>();
		// A center of 250 and a height of 500 make the tower span y from 0 to 500, standing on the
		// ground's top; it is 100 x 100 across.
		block.center = new Vector3(0, 250, 0);
		block.size = new Vector3(100, 500, 100);
		var sign = Make("sign", tile, new Vector3(0, 30, 0));
		sign.AddComponent<LookToCamera>();
		sign.AddComponent<Renderer>();
		// This call has to come after every child is made, because Engine.Prefab takes the tile
		// out of the scene list together with the children it has at that moment.
		Engine.Prefab(tile);
		return tile.transform;
	}
}
