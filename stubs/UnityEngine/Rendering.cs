// Stand-in for Unity's rendering, lighting and sound types: value holders, no renderer and no sound device.
namespace UnityEngine {
	public class Texture2D : Object { }
	public class Material : Object { }
	public class Sprite : Object { }
	public class LightProbes : Object { }
	public class LightProbeGroup : Component { }
	public struct Bounds { public Vector3 size; }
	public class Mesh : Object { public Bounds bounds; }
	public class MeshFilter : Component { public Mesh sharedMesh; }
	public class LightmapData { public Texture2D lightmapFar; }
	public enum LightmapsMode { NonDirectional }

	public static class LightmapSettings {
		public static LightProbes lightProbes;
		public static LightmapsMode lightmapsMode;
		public static LightmapData[] lightmaps;
	}

	public static class RenderSettings {
		public static Color fogColor;
	}

	public class AudioClip : Object { }

	public class AudioSource : Component {
		public AudioClip clip;
		public bool isPlaying;
		/// <summary>
		/// Play only sets isPlaying, which never turns false again, unlike Unity, where it clears
		/// when the clip ends.
		/// </summary>
		public void Play () => isPlaying = true;
	}
}
