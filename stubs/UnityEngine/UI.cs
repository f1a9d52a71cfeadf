// Stand-in for Unity's UI, event system and events: what a widget holds, no drawing.
namespace UnityEngine.UI {
	public class Image : Component {
		public Color color = new (1f, 1f, 1f);
		public float fillAmount = 1f;
		public Sprite overrideSprite;
	}

	public class Text : Component {
		public string text = "";
	}

	public class RawImage : Component { }

	public class Button : Component {
		public Events.UnityEvent onClick = new ();
	}
}

namespace UnityEngine.Events {
	public delegate void UnityAction ();

	public class UnityEvent {
		UnityAction calls;
		public void AddListener (UnityAction call) => calls += call;
		public void Invoke () => calls?.Invoke ();
	}
}

namespace UnityEngine.EventSystems {
	public class BaseEventData { }

	/// <summary>
	/// Unity's PointerEventData constructor takes an EventSystem, but this one takes none.
	/// </summary>
	public class PointerEventData : BaseEventData {
		public Vector2 delta;
	}
}
