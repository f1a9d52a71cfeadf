// The start: plays Unity's part. Menu and Race build the scenes as their files would; Main runs typed commands.
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program {
	static void Main () {
		// Reads commands until input ends. For each non-blank line it takes a snapshot, runs the
		// command, then prints the lines that vanished with '-' and the new ones with '+'.
		for (string line; (line = Console.ReadLine ()) != null;) {
			var words = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			var before = Snapshot ();
			// A failing command, including one missing an argument, prints its message, and the
			// diff is still printed, so any partial change shows.
			try { Run (words); } catch (Exception e) { Console.WriteLine ("error: " + e.Message); }
			var after = Snapshot ();
			// Except compares as sets, so duplicate lines collapse and a line that only moves in
			// the list prints nothing.
			foreach (var l in before.Except (after)) Console.WriteLine ("- " + l);
			foreach (var l in after.Except (before)) Console.WriteLine ("+ " + l);
		}
	}

	static void Run (string[] a) {
		switch (a[0]) {
		// Any second word other than menu builds the race, and a missing word throws, which Main
		// reports. One 0.02 s frame runs after building.
		case "load": Scene.Unload (); if (a[1] == "menu") Menu (); else Race (); Scene.Frame (0.02f); break;
		case "call": Call (a[1], a[2], a.Length > 3 ? a[3] : null); break;
		case "key": Input.down.Add (Enum.Parse<KeyCode> (a[1])); break;
		case "axis": Input.axes[a[1]] = float.Parse (a[2]); break;
		case "tilt": Input.acceleration = new Vector3 (float.Parse (a[1]), 0f, 0f); break;
		case "drag": InputController.instance.steerDragged (new PointerEventData { delta = new Vector2 (float.Parse (a[1]), 0f) }); break;
		case "car": CarController.instance.transform.position = new Vector3 (0f, 0f, float.Parse (a[1])); break;
		// A value that parses as an integer is saved as an int and anything else as a float, so 1
		// and 1.0 end up as different pref kinds.
		case "pref": if (int.TryParse (a[2], out int i)) PlayerPrefs.SetInt (a[1], i); else PlayerPrefs.SetFloat (a[1], float.Parse (a[2])); break;
		case "frames": for (int n = int.Parse (a[1]); n > 0; n--) Scene.Frame (0.02f); break;
		case "show": Snapshot ().ForEach (Console.WriteLine); break;
		default: Console.WriteLine ("unknown command: " + a[0]); break;
		}
	}

	static void Call (string component, string method, string arg) {
		// Finds the type by simple name across the assemblies of these three types. The first
		// match found wins.
		var type = new[] { typeof (InputController), typeof (GameObject), typeof (Button) }.SelectMany (t => t.Assembly.GetTypes ()).FirstOrDefault (t => t.Name == component);
		var target = type == null ? null : UnityEngine.Object.FindObjectOfType (type);
		var m = type?.GetMethod (method);
		// With no such method, a public field holding a UnityEvent on the found object is invoked,
		// so "call Button onClick" presses the first Button found. Otherwise a static method runs
		// with no object, while an instance method needs a found object. The one argument is
		// converted to every parameter's type, and DoNotWrapExceptions lets the method's own
		// exception message reach Main.
		if (m == null && target != null && type.GetField (method)?.GetValue (target) is UnityEvent e) e.Invoke ();
		else if (m == null || !m.IsStatic && target == null) Console.WriteLine ($"no {component}.{method} in the scene");
		else m.Invoke (m.IsStatic ? null : target, BindingFlags.DoNotWrapExceptions, null, m.GetParameters ().Select (p => Convert.ChangeType (arg, p.ParameterType)).ToArray (), null);
	}

	static List<string> Snapshot () {
		// Builds one line per active object: its path, then the descriptions of those components
		// that have one. Lines starting with Track are dropped, and the track's tiles appear
		// instead as name@z on the track line below.
		var s = Scene.objects.Where (g => g.activeInHierarchy).Select (g => string.Join (" ", g.GetComponents<Component> ().Select (Describe).Prepend (Path (g.transform)).Where (d => d != null))).Where (l => !l.StartsWith ("Track")).ToList ();
		// State that no object line shows is appended as fixed lines, so the diff also reports
		// changes to input, game status, ads and the menu.
		var d = DataController.instance;
		if (d != null) s.Add ($"control {d.controlMode} {d.accelerationMode} camera {d.cameraMode} sensitivity {d.sensitivity} coins {d.coins}");
		s.Add ($"steering {InputController.steeringAngle} gas {InputController.isGasPressed} brake {InputController.isBrakePressed} slowmotion {InputController.isSlowMotionActive} left {GameController.slowmotionTimeLeft}");
		s.Add ($"status {GameController.gameStatus} timescale {Time.timeScale} paused {PauseController.isOpen} tutorial {TutorialController.isOpen}");
		s.Add ($"banner {CytarenSdk.Instance.bannerShown} interstitials {CytarenSdk.Instance.interstitials} level '{ApplicationController.selectedLevel}' menu {MenuController.menuState}");
		if (LevelController.instance != null) s.Add ($"fog {RenderSettings.fogColor} track " + string.Join (" ", LevelController.instance.activeTiles.Select (t => t.name + "@" + t.transform.position.z)));
		return s;
	}

	/// <summary>
	/// Joins names from the root down, e.g. HUD/GYRO_AUTO/gas.
	/// </summary>
	static string Path (Transform t) => t.parent == null ? t.name : Path (t.parent) + "/" + t.name;

	/// <summary>
	/// Transforms are described only when turned about z, and audio only while playing. Every other
	/// component yields null, which Snapshot drops. An Image with no sprite has the trailing space
	/// trimmed off.
	/// </summary>
	static string Describe (Component c) => c switch {
		Text t => $"\"{t.text}\"",
		Image i => $"{i.color} fill {i.fillAmount} {i.overrideSprite?.name}".TrimEnd (),
		RectTransform r => $"slider {r.anchoredPosition.x}",
		Transform t when t.localEulerAngles.z != 0f => $"turned {t.localEulerAngles}",
		AudioSource a when a.isPlaying => "played " + a.clip.name,
		CarController or CameraController => $"at {c.transform.position}",
		_ => null
	};

	/// <summary>
	/// Parents with worldPositionStays false, or leaves the object at the root when parent is null.
	/// The active flag is set after parenting.
	/// </summary>
	static GameObject Child (Component parent, string name, bool active = true) {
		var g = new GameObject (name);
		if (parent != null) g.transform.SetParent (parent.transform, false);
		g.SetActive (active);
		return g;
	}

	static T Make<T> (string name) where T : Component, new () => new GameObject (name).AddComponent<T> ();

	/// <summary>
	/// Builds two clips and two sources: the menu tests read source 0 and the race tests read
	/// source 1.
	/// </summary>
	static void Sounds () {
		var sounds = Make<MenuSoundController> ("Sounds");
		sounds.clips = new[] { new AudioClip { name = "click" }, new AudioClip { name = "purchase" } };
		sounds.pool = new[] { sounds.gameObject.AddComponent<AudioSource> (), sounds.gameObject.AddComponent<AudioSource> () };
	}

	/// <summary>
	/// Builds one level card: hidden lock, download and development markers, a price text under
	/// lockInfo, a hidden download progress image and label, and a title and a background. The
	/// LevelData holds one upper-cased name and one sprite named after the id.
	/// </summary>
	static LevelData Level (Component parent, string id, bool released, int price, bool streamed) {
		var c = Child (parent, id);
		foreach (var n in new[] { "lockIcon", "downloadIcon", "lockInfo", "development" }) Child (c.transform, n, false);
		Child (c.transform.FindChild ("lockInfo"), "price").AddComponent<Text> ();
		Child (c.transform, "downloadProgress", false).AddComponent<Image> ();
		Child (c.transform, "downloadLabel", false).AddComponent<Text> ();
		return new LevelData { id = id, containerGO = c, isReleased = released, price = price, streamed = streamed,
			titlename = Child (c.transform, "title").AddComponent<Text> (), BG = Child (c.transform, "background").AddComponent<Image> (),
			Name = new[] { id.ToUpper () }, Background = new[] { new Sprite { name = id + "Sprite" } } };
	}

	public static void Menu () {
		Make<DataController> ("Data").freeLevels = new[] { "city", "citynight" };
		Sounds ();
		var shared = Make<SharedMenusController> ("SharedMenus");
		shared.centerBG = Child (shared, "centerBG", false);
		var garage = Make<GarageController> ("Garage");
		garage.container = Child (garage, "container");
		var levelMenu = Make<LevelMenuController> ("LevelMenu");
		levelMenu.containerGO = Child (levelMenu, "container", false);
		var box = levelMenu.containerGO.transform;
		// Sets up five levels: city free, desert at 2000, citynight free and streamed, forest
		// unreleased, and snow at 500.
		levelMenu.levels = new[] { Level (box, "city", true, 0, false), Level (box, "desert", true, 2000, false), Level (box, "citynight", true, 0, true), Level (box, "forest", false, 0, false), Level (box, "snow", true, 500, false) };
		var modeSelect = Make<ModeSelectController> ("ModeSelect");
		modeSelect.container = Child (modeSelect, "container", false);
		var popup = Make<PopupController> ("Popup");
		popup.container = Child (popup, "container", false);
		popup.titleText = Child (popup.container.transform, "title").AddComponent<Text> ();
		popup.messageText = Child (popup.container.transform, "message").AddComponent<Text> ();
		popup.buttonsTransform = Child (popup.container.transform, "buttons").transform;
		popup.buttonTemplate = Child (popup, "buttonTemplate", false);
		popup.buttonTemplate.AddComponent<Button> ();
		popup.buttonTemplate.AddComponent<Image> ();
		Child (popup.buttonTemplate.transform, "label").AddComponent<Text> ();
		popup.buttonColors = new[] { new Color (0.5f, 0.5f, 0.5f) };
		var loading = Make<LoadingController> ("Loading");
		loading.container = Child (loading, "container", false);
	}

	public static void Race () {
		Make<DataController> ("Data");
		Sounds ();
		Make<GameController> ("Game");
		var tutorial = Make<TutorialController> ("Tutorial");
		tutorial.stepPanels = new[] { Child (tutorial, "controlsTutorial", false), Child (tutorial, "slowmotionTutorial", false) };
		Make<InGameController> ("InGame");
		var pause = Make<PauseController> ("Pause");
		pause.container = Child (pause, "pauseScreen", false);
		var car = Make<CarController> ("Car");
		var hud = Make<InputController> ("HUD");
		// Makes one hidden layout root per ControlMode and AccelerationMode pair, 4 × 2 = 8 roots,
		// named like GYRO_AUTO. Each root has its own pedals, meter parts and click area.
		hud.controlModeMappings = Enum.GetValues<ControlMode> ().SelectMany (c => Enum.GetValues<AccelerationMode> ().Select (a => {
			var root = Child (hud, $"{c}_{a}", false);
			var fg = Child (root.transform, "slowmotionFG");
			fg.AddComponent<Image> ();
			return new ControlModeMapping { controlMode = c, accelerationMode = a, rootGO = root,
				gasSprite = Child (root.transform, "gas").AddComponent<Image> (), brakeSprite = Child (root.transform, "brake").AddComponent<Image> (),
				slowMotionBGGO = Child (root.transform, "slowmotionBG"), slowMotionFGGO = fg, slowMotionClickArea = Child (root.transform, "slowmotionButton") };
		})).ToArray ();
		hud.steeringWheelCameraGO = Child (hud, "steeringWheelCamera", false);
		hud.steeringWheelTransform = Child (car, "steeringWheel").transform;
		hud.WheelSliderTransform = Child (hud, "wheelSlider").AddComponent<RectTransform> ();
		hud.pauseButtonGO = Child (hud, "pauseButton", false);
		hud.slowMotionEmptyColor = new (1f, 0f, 0f);
		hud.slowMotionHalfColor = new (1f, 1f, 0f);
		hud.slowMotionFullColor = new (0f, 1f, 0f);
		// The camera test's 50.5 equals the car's z of 50 plus 0.5, the z of the second offset
		// here.
		Make<CameraController> ("Camera").offsets = new Vector3[] { new (0f, 3f, -8f), new (0f, 1.2f, 0.5f), new (0f, 30f, -5f) };
		var track = new GameObject ("Track");
		Tile (track, "straight", 0, 1, 2);
		Tile (track, "curve", 1, 0, 1);
		var level = track.AddComponent<LevelController> ();
		level.fogColor = new (0.6f, 0.7f, 0.8f);
		level.lightmapTexture = new Texture2D { name = "lightmap" };
		level.activeTiles = new ();
		level.usableTiles = new ();
		// The night object is built inactive and switched on only after LightActive.light is
		// assigned, so the field is set before the object becomes active.
		var night = Child (null, "NightLight", false);
		night.AddComponent<LightActive> ().light = Child (night.transform, "light", false);
		night.SetActive (true);
	}

	/// <summary>
	/// Each tile is built inactive and turned on once its type, next type, fixed repeat count and
	/// ground mesh are set. The mesh is 20 long in z, which is the spacing the track test expects.
	/// </summary>
	static void Tile (GameObject track, string name, int type, int next, int repeat) {
		var g = Child (track.transform, name, false);
		var tile = g.AddComponent<LevelTile> ();
		tile.tileType = type;
		tile.nextTileTypes = new[] { next };
		tile.minRepeat = tile.maxRepeat = repeat;
		tile.tileGround = Child (g.transform, "ground").AddComponent<MeshFilter> ();
		tile.tileGround.sharedMesh = new () { bounds = new () { size = new (10f, 0f, 20f) } };
		g.SetActive (true);
	}
}
