// Stand-in for Unity's bundle download and cache, and for the bundle server: a URL's path is read from under
// the folder named by BUNDLE_DIR, a quarter a frame. The URL's host is never called.
namespace UnityEngine {
	public class AssetBundle : Object { }

	public class WWW {
		static readonly List<WWW> loading = new ();
		internal static readonly HashSet<(string url, int version)> cached = new ();
		string url;
		int version;
		FileStream file;
		public float progress;
		public string error;
		public AssetBundle assetBundle;
		public bool isDone => error != null || progress >= 1f;

		public static WWW LoadFromCacheOrDownload (string url, int version) {
			var w = new WWW { url = url, version = version };
			var dir = Environment.GetEnvironmentVariable ("BUNDLE_DIR");
			if (dir == null) w.error = "BUNDLE_DIR is not set";
			else try { w.file = File.OpenRead (Path.Combine (dir, new Uri (url).AbsolutePath.TrimStart ('/'))); loading.Add (w); }
				catch (IOException e) { w.error = e.Message; }
			return w;
		}

		internal static void Step () {
			foreach (var w in loading.ToList ()) {
				w.file.ReadExactly (new byte[Math.Min (w.file.Length - w.file.Position, w.file.Length / 4 + 1)]);
				w.progress = w.file.Length == 0 ? 1f : (float)w.file.Position / w.file.Length;
				if (w.progress < 1f) continue;
				w.file.Dispose ();
				loading.Remove (w);
				cached.Add ((w.url, w.version));
				w.assetBundle = new ();
			}
		}
	}

	public static class Caching {
		public static bool IsVersionCached (string url, int version) => WWW.cached.Contains ((url, version));
		public static void ClearCache () => WWW.cached.Clear ();
	}

	public static class Application {
		public static bool CanStreamedLevelBeLoaded (string levelName) => WWW.cached.Any (c => Path.GetFileNameWithoutExtension (c.url) == levelName);
	}
}
