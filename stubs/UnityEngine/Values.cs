// Stand-in for the Unity engine's values, time, input, saved preferences and logging (UnityEngine.dll).
namespace UnityEngine {
	public struct Vector2 {
		public float x, y;
		public Vector2 (float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator + (Vector3 a, Vector3 b) => new (a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => new (a.x - b.x, a.y - b.y, a.z - b.z);
		public override string ToString () => $"({x}, {y}, {z})";
	}

	public struct Color {
		public float r, g, b, a;
		public Color (float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color Lerp (Color x, Color y, float t) {
			t = Mathf.Clamp (t, 0f, 1f);
			return new (x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
		}
		public override string ToString () => $"RGBA({r:0.###}, {g:0.###}, {b:0.###}, {a:0.###})";
	}

	public static class Mathf {
		public static float Abs (float f) => Math.Abs (f);
		public static float Clamp (float v, float min, float max) => Math.Clamp (v, min, max);
		public static float Max (float a, float b) => Math.Max (a, b);
		public static float MoveTowards (float current, float target, float maxDelta) => Math.Abs (target - current) <= maxDelta ? target : current + Math.Sign (target - current) * maxDelta;
	}

	public static class Random {
		static readonly System.Random random = new ();
		public static int Range (int min, int max) => max > min ? random.Next (min, max) : min;
	}

	public static class Time {
		public static float deltaTime, timeScale = 1f;
	}

	public static class Screen {
		/// <summary>
		/// The width is fixed, unlike Unity, which reports the real screen or window width.
		/// </summary>
		public static int width = 1280;
	}

	public enum KeyCode { Space, C, Escape }

	public static class Input {
		public static Vector3 acceleration;
		public static readonly HashSet<KeyCode> down = new ();
		public static readonly Dictionary<string, float> axes = new ();
		public static bool GetKeyDown (KeyCode key) => down.Contains (key);
		public static float GetAxis (string axisName) => axes.GetValueOrDefault (axisName);
	}

	public static class PlayerPrefs {
		/// <summary>
		/// Values live only in memory for this process, unlike Unity, which saves them to disk and
		/// keeps them between runs.
		/// </summary>
		static readonly Dictionary<string, object> prefs = new ();
		public static int GetInt (string key, int defaultValue) => prefs.TryGetValue (key, out var v) ? Convert.ToInt32 (v) : defaultValue;
		public static float GetFloat (string key, float defaultValue) => prefs.TryGetValue (key, out var v) ? Convert.ToSingle (v) : defaultValue;
		public static void SetInt (string key, int value) => prefs[key] = value;
		public static void SetFloat (string key, float value) => prefs[key] = value;
		public static void DeleteAll () => prefs.Clear ();
	}

	public static class Debug {
		public static void Log (object message) => Console.WriteLine (message);
	}

	public class HideInInspector : Attribute { }
}
