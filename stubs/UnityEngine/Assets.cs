// Stands in for the Unity engine's assets: Resources.Load (prefabs from EngineHost, CSV and PNG files under
// EngineHost.ResourcesRoot), TextAsset, Sprite, Material, Renderer, and audio that only records what plays.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine {
	public static class Resources {
		internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		/// <summary>GameObject: the registered prefab's template; TextAsset: path.csv; Sprite: path.png;
		/// AudioClip: path.wav|.ogg|.mp3. Null when there is none. The same asset object comes back each time.</summary>
		public static Object Load(string path, Type type) {
			if (type.IsAssignableFrom(typeof(GameObject))) { var t = EngineHost.Template(path); if (t) return t; }
			string key = type.Name + ":" + path;
			if (cache.TryGetValue(key, out var o)) return o;
			string f;
			if (type.IsAssignableFrom(typeof(TextAsset)) && (f = FindFile(path, ".csv")) != null)
				o = new TextAsset(File.ReadAllBytes(f)) { name = Path.GetFileNameWithoutExtension(f) };
			else if (type.IsAssignableFrom(typeof(Sprite)) && (f = FindFile(path, ".png")) != null)
				o = Sprite.FromPng(f);
			else if (type.IsAssignableFrom(typeof(AudioClip)) && (f = FindFile(path, ".wav", ".ogg", ".mp3")) != null)
				o = new AudioClip { name = Path.GetFileNameWithoutExtension(f), length = 1f };
			return o == null ? null : cache[key] = o;
		}

		// The file for path + one of exts under ResourcesRoot; names match ignoring case, as Unity's lookup does.
		static string FindFile(string path, params string[] exts) {
			string dir = EngineHost.ResourcesRoot;
			var parts = path.Replace('\\', '/').Split('/');
			for (int i = 0; i < parts.Length - 1; i++) {
				if (!Directory.Exists(dir)) return null;
				dir = Directory.GetDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase));
				if (dir == null) return null;
			}
			if (!Directory.Exists(dir)) return null;
			var files = Directory.GetFiles(dir);
			foreach (var ext in exts) {
				string want = parts[parts.Length - 1] + ext;
				string hit = files.FirstOrDefault(x => Path.GetFileName(x) == want)
					?? files.FirstOrDefault(x => string.Equals(Path.GetFileName(x), want, StringComparison.OrdinalIgnoreCase));
				if (hit != null) return hit;
			}
			return null;
		}
	}

	public class TextAsset : Object {
		readonly byte[] _bytes;
		public TextAsset(byte[] bytes) { _bytes = bytes; }
		public string text => new UTF8Encoding(false).GetString(_bytes).TrimStart('\uFEFF');
		public override string ToString() => text;
	}

	/// <summary>A picture: rect in pixels, 100 pixels per unit.</summary>
	public class Sprite : Object {
		public Rect rect { get; private set; }
		public float pixelsPerUnit { get; private set; }
		public Bounds bounds => new Bounds(new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));

		// Width and height are the big-endian ints at bytes 16 and 20 of a PNG (its IHDR chunk).
		internal static Sprite FromPng(string file) {
			var h = new byte[24];
			using (var s = File.OpenRead(file)) if (s.Read(h, 0, 24) < 24) return null;
			if (h[1] != 'P' || h[2] != 'N' || h[3] != 'G') return null;
			int w = h[16] << 24 | h[17] << 16 | h[18] << 8 | h[19], ht = h[20] << 24 | h[21] << 16 | h[22] << 8 | h[23];
			return new Sprite { rect = new Rect(0, 0, w, ht), pixelsPerUnit = 100f, name = Path.GetFileNameWithoutExtension(file) };
		}
	}

	public class Shader : Object {
		public static Shader Find(string name) => new Shader { name = name };
	}

	/// <summary>Named colors; color is "_Color" (white until set).</summary>
	public class Material : Object {
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public Material(Shader shader) { name = shader?.name ?? ""; }
		public Material(Material source) { name = source.name; colors = new Dictionary<string, Color>(source.colors); }
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Color GetColor(string propertyName) => colors.TryGetValue(propertyName, out var c) ? c : Color.white;
		public void SetColor(string propertyName, Color color) => colors[propertyName] = color;
	}

	/// <summary>material: this renderer's own copy of the shared one, made on first read (as in Unity).</summary>
	public class Renderer : Behaviour {
		Material _material;
		[NonSerialized] bool _own;
		public Material sharedMaterial { set { _material = value; _own = false; } }
		public Material material {
			get {
				if (_material != null && !_own) { _material = new Material(_material) { name = _material.name + " (Instance)" }; _own = true; }
				return _material;
			}
			set { _material = value; _own = false; }
		}
	}

	public class SpriteRenderer : Renderer {
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class AudioClip : Object {
		public float length { get; internal set; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, length = (float)lengthSamples / frequency };
	}

	/// <summary>No sound device: what would play is written to EngineHost.Sounds. A looping clip plays until
	/// stopped, a one-time one for its length.</summary>
	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		[NonSerialized] double _until = -1, _pausedLeft = -1;

		public bool isPlaying => clip != null && EngineHost.time < _until;
		public void Play() {
			_until = loop ? double.MaxValue : EngineHost.time + (clip?.length ?? 0);
			_pausedLeft = -1;
			Record("play", clip, volume);
		}
		public void PlayOneShot(AudioClip c, float volumeScale = 1f) => Record("oneshot", c, volume * volumeScale);
		public void Stop() { if (isPlaying) Record("stop", clip, volume); _until = _pausedLeft = -1; }
		public void Pause() { if (!isPlaying) return; _pausedLeft = _until - EngineHost.time; _until = -1; Record("pause", clip, volume); }
		public void UnPause() { if (_pausedLeft < 0) return; _until = EngineHost.time + _pausedLeft; _pausedLeft = -1; Record("unpause", clip, volume); }
		void Record(string what, AudioClip c, float vol) {
			if (c != null) EngineHost.Sound(what + " " + c.name + " " + vol.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
		}
	}
}
