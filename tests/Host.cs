/*
 * Resets the static state the tests share, builds a scene and steps frames; parallel test runs are
 * off because every test uses the same statics. Load unloads the old scene, then clears prefs, the
 * cache, input, the steering statics and the selected level, saves an optional int pref, and only
 * then builds the scene. Race also saves the control and acceleration prefs after building and
 * before its first frame.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

static class Host {
	public static void Load (Action scene, string pref = null, int value = 0) {
		Scene.Unload ();
		PlayerPrefs.DeleteAll ();
		Caching.ClearCache ();
		Input.acceleration = default;
		Input.axes.Clear ();
		InputController.steeringAngle = InputController.steeringAngle_temp = 0f;
		ApplicationController.selectedLevel = "";
		if (pref != null) PlayerPrefs.SetInt (pref, value);
		scene ();
	}

	public static void Race (ControlMode control = ControlMode.GYRO, AccelerationMode acceleration = AccelerationMode.AUTO, bool tutorial = false) {
		// Saving tutorialDone as 1 skips the tutorial unless it is requested.
		Load (Program.Race, "tutorialDone", tutorial ? 0 : 1);
		PlayerPrefs.SetInt ("controlMode", (int)control);
		PlayerPrefs.SetInt ("accelerationMode", (int)acceleration);
		Frames (1);
	}

	public static void Frames (int n) { while (n-- > 0) Scene.Frame (0.02f); }
	public static void Press (KeyCode key) { Input.down.Add (key); Frames (1); }
	public static bool Shown (string name) => Scene.objects.First (g => g.name == name).activeInHierarchy;
	public static double R (float f) => Math.Round (f, 3);
	public static string Sound (int source) => MenuSoundController.instance.pool[source] is { isPlaying: true } s ? s.clip.name : null;
}
