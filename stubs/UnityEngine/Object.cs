// Stand-in for the Unity engine's objects, components and scene (UnityEngine.dll): no renderer, no physics.
using System.Collections;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		internal bool destroyed;
		public virtual string name { get; set; }
		public static bool operator == (Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals (a, b);
		public static bool operator != (Object a, Object b) => !(a == b);
		public static T FindObjectOfType<T> () where T : Object => (T)FindObjectOfType (typeof (T));
		public static Object FindObjectOfType (Type type) => Scene.objects.Where (g => g.activeInHierarchy).SelectMany (g => g.components).FirstOrDefault (type.IsInstanceOfType);

		public static GameObject Instantiate (GameObject original) {
			var copy = Clone (original);
			copy.Refresh ();
			return copy;
		}

		static GameObject Clone (GameObject original) {
			var copy = new GameObject (original.name) { activeSelf = original.activeSelf };
			var t = original.transform;
			(copy.transform.localPosition, copy.transform.localEulerAngles, copy.transform.localScale) = (t.localPosition, t.localEulerAngles, t.localScale);
			foreach (var c in original.components.Where (c => c != t)) {
				var n = (Component)c.MemberwiseClone ();
				if (n is MonoBehaviour b) b.awoken = b.enabledNow = b.started = false;
				if (n is UI.Button button) button.onClick = new (); // runtime listeners are not copied
				copy.Attach (n);
			}
			foreach (var child in t.children) Clone (child.gameObject).transform.SetParent (copy.transform, false);
			return copy;
		}

		/// <summary>
		/// Destruction here happens at once and OnDestroy is never called, unlike Unity, which
		/// delays destroying until the end of the current frame.
		/// </summary>
		public static void Destroy (GameObject g) {
			g.SetActive (false);
			g.transform.SetParent (null, false);
			foreach (var c in g.GetComponentsInChildren<Component> ()) {
				c.destroyed = c.gameObject.destroyed = true;
				Scene.objects.Remove (c.gameObject);
				Scene.behaviours.Remove (c as MonoBehaviour);
			}
		}
	}

	public class GameObject : Object {
		internal List<Component> components = new ();
		public Transform transform;
		public bool activeSelf { get; internal set; } = true;
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public GameObject (string name) { this.name = name; Scene.objects.Add (this); Attach (transform = new Transform ()); }
		internal Component Attach (Component c) {
			c.gameObject = this;
			components.Add (c);
			if (c is MonoBehaviour b) Scene.behaviours.Add (b);
			return c;
		}
		public T AddComponent<T> () where T : Component, new () { var c = (T)Attach (new T ()); Refresh (); return c; }
		public T GetComponent<T> () => components.OfType<T> ().FirstOrDefault ();
		public T[] GetComponents<T> () => components.OfType<T> ().ToArray ();
		public T[] GetComponentsInChildren<T> () => components.OfType<T> ().Concat (transform.children.SelectMany (c => c.gameObject.GetComponentsInChildren<T> ())).ToArray ();
		public void SetActive (bool value) { activeSelf = value; Refresh (); }
		internal void Refresh () { foreach (var b in GetComponentsInChildren<MonoBehaviour> ()) b.Refresh (); }
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public T GetComponent<T> () => gameObject.GetComponent<T> ();
		public T[] GetComponentsInChildren<T> () => gameObject.GetComponentsInChildren<T> ();
	}

	public class Transform : Component, IEnumerable {
		internal List<Transform> children = new ();
		public Transform parent { get; private set; }
		public Vector3 localPosition, localEulerAngles, localScale = new (1, 1, 1);
		public Vector3 position {
			get => parent == null ? localPosition : parent.position + localPosition;
			set => localPosition = parent == null ? value : value - parent.position;
		}
		/// <summary>
		/// worldPositionStays is ignored and the local position is always kept, unlike Unity, where
		/// true keeps the world position.
		/// </summary>
		public void SetParent (Transform p, bool worldPositionStays) {
			parent?.children.Remove (this);
			parent = p;
			p?.children.Add (this);
			gameObject.Refresh ();
		}
		public Transform FindChild (string n) => children.FirstOrDefault (c => c.name == n);
		public IEnumerator GetEnumerator () => children.ToList ().GetEnumerator ();
	}

	public class RectTransform : Transform {
		public Vector2 anchoredPosition;
	}

	public class MonoBehaviour : Component {
		internal bool awoken, enabledNow, started;
		internal void Call (string method) => GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke (this, BindingFlags.DoNotWrapExceptions, null, null, null);
		internal void Refresh () {
			bool on = !destroyed && gameObject.activeInHierarchy;
			if (on == enabledNow) return;
			if (on && !awoken) { awoken = true; Call ("Awake"); }
			enabledNow = on;
			Call (on ? "OnEnable" : "OnDisable");
		}
		/// <summary>
		/// Coroutines here keep running after their object is deactivated or destroyed, unlike
		/// Unity, which stops them; only a WWW still loading holds a step back.
		/// </summary>
		public void StartCoroutine (IEnumerator routine) { if (routine.MoveNext ()) Scene.coroutines.Add (routine); }
	}

	// The host's side of the engine, which the game's scripts never call.
	public static class Scene {
		public static readonly List<GameObject> objects = new ();
		internal static List<MonoBehaviour> behaviours = new ();
		internal static List<IEnumerator> coroutines = new ();

		public static void Frame (float seconds) {
			Time.deltaTime = seconds * Time.timeScale;
			foreach (var b in Enabled ()) if (!b.started) { b.started = true; b.Call ("Start"); }
			foreach (var b in Enabled ()) if (b.enabledNow) b.Call ("Update");
			WWW.Step ();
			foreach (var c in coroutines.ToList ()) if (!(c.Current is WWW w && !w.isDone) && !c.MoveNext ()) coroutines.Remove (c);
			Input.down.Clear ();
		}
		static List<MonoBehaviour> Enabled () => behaviours.Where (b => b.enabledNow).ToList ();

		public static void Unload () {
			foreach (var g in objects.Where (g => g.transform.parent == null).ToList ()) Object.Destroy (g);
			coroutines.Clear ();
		}
	}
}
