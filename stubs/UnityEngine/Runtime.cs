// Stands in for the Unity engine's runtime services: Time, Input, Screen, Camera, Debug, Application, SystemInfo,
// PlayerPrefs (a file under persistentDataPath) and the script attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine.SceneManagement;

namespace UnityEngine {
	public static class Time {
		public static float deltaTime => EngineHost.DeltaTime;
		public static float time => (float)EngineHost.time;
	}

	/// <summary>
	/// Only two key codes exist here, and their numbers are not Unity's: Escape is 1 here but 27 in
	/// Unity.
	/// </summary>
	public enum KeyCode {
		None, Escape
	}

	/// <summary>Fed by EngineHost.PressKey / MouseButtonDown (true during the next Step) and EngineHost.MousePosition.</summary>
	public static class Input {
		public static bool GetKeyDown(KeyCode key) => EngineHost.KeyDown(key);
		public static bool GetMouseButtonDown(int button) => EngineHost.ButtonDown(button);
		public static Vector3 mousePosition => EngineHost.MousePosition;
	}

	public static class Screen {
		/// <summary>
		/// These are fixed sizes, whereas Unity reports the real window or device resolution.
		/// </summary>
		public static int width => 1080;
		public static int height => 1920;
	}

	/// <summary>An orthographic camera looking down its local +z: viewport (0..1) spans 2*orthographicSize high and
	/// aspect times that wide around the camera's position; viewport z is the distance along the view.</summary>
	public class Camera : Behaviour {
		public float orthographicSize = 5f;
		public int pixelWidth => Screen.width;
		public int pixelHeight => Screen.height;
		public float aspect => (float)pixelWidth / pixelHeight;

		public Vector3 WorldToViewportPoint(Vector3 p) {
			Vector3 l = transform.InverseTransformPoint(p);
			return new Vector3(l.x / (2 * orthographicSize * aspect) + 0.5f, l.y / (2 * orthographicSize) + 0.5f, l.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v) =>
			transform.TransformPoint(new Vector3((v.x - 0.5f) * 2 * orthographicSize * aspect, (v.y - 0.5f) * 2 * orthographicSize, v.z));
		public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z));
	}

	[RequireComponent(typeof(RectTransform))]
	public class Canvas : Behaviour {
		public int sortingOrder;
		public bool overrideSorting;
	}

	/// <summary>Messages go to EngineHost.Log; warnings, errors and exceptions carry a prefix.</summary>
	public static class Debug {
		public static void Log(object message) => EngineHost.RaiseLog(message?.ToString() ?? "Null");
		public static void LogError(object message) => EngineHost.RaiseLog("Error: " + message);
		public static void LogException(Exception e) => EngineHost.RaiseLog("Exception: " + e);
	}

	public enum RuntimePlatform { OSXPlayer, WindowsPlayer, IPhonePlayer, Android, LinuxPlayer }

	public static class Application {
		public static string persistentDataPath { get { Directory.CreateDirectory(EngineHost.PersistentDataPath); return EngineHost.PersistentDataPath; } }
		public static RuntimePlatform platform => EngineHost.Platform;
		public static void Quit() => EngineHost.RaiseQuit();
		public static void OpenURL(string url) => EngineHost.RaiseOpenURL(url);
		public static void LoadLevel(string name) => SceneManager.LoadScene(name);
	}

	public static class SystemInfo {
		/// <summary>
		/// This is a fixed text on Android and the host's Environment.OSVersion elsewhere, not the
		/// running device's own description as in Unity.
		/// </summary>
		public static string operatingSystem => Application.platform == RuntimePlatform.Android ? "Android OS 9 / API-28 (stand-in)" : Environment.OSVersion.ToString();
	}

	/// <summary>Kept in PersistentDataPath/playerprefs.txt (one "type key value" line each, escaped), read on first use
	/// and written on every change.</summary>
	public static class PlayerPrefs {
		static Dictionary<string, object> data;
		static string FilePath => Path.Combine(EngineHost.PersistentDataPath, "playerprefs.txt");
		internal static void Unload() => data = null;

		static Dictionary<string, object> D {
			get {
				if (data != null) return data;
				data = new Dictionary<string, object>();
				if (File.Exists(FilePath))
					foreach (var line in File.ReadAllLines(FilePath, Encoding.UTF8)) {
						var p = line.Split('\t');
						if (p.Length != 3) continue;
						string k = Unesc(p[1]);
						if (p[0] == "i") data[k] = int.Parse(p[2], CultureInfo.InvariantCulture);
						else if (p[0] == "f") data[k] = float.Parse(p[2], CultureInfo.InvariantCulture);
						else data[k] = Unesc(p[2]);
					}
				return data;
			}
		}
		static string Esc(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		static string Unesc(string s) {
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++) {
				if (s[i] != '\\' || i + 1 >= s.Length) { sb.Append(s[i]); continue; }
				char c = s[++i];
				sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Each Set rewrites the whole file at once, whereas Unity keeps changes in memory until
		/// Save is called or the application quits.
		/// </summary>
		static void Set(string key, object v) { D[key] = v; Save(); }
		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetFloat(string key, float value) => Set(key, value);
		public static void SetString(string key, string value) => Set(key, value ?? "");
		public static int GetInt(string key, int defaultValue = 0) => D.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0f) => D.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
		public static string GetString(string key, string defaultValue = "") => D.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
		public static bool HasKey(string key) => D.ContainsKey(key);
		public static void Save() {
			var sb = new StringBuilder();
			foreach (var kv in D) {
				string t = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string v = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : kv.Value is int i ? i.ToString(CultureInfo.InvariantCulture) : Esc((string)kv.Value);
				sb.Append(t).Append('\t').Append(Esc(kv.Key)).Append('\t').Append(v).Append('\n');
			}
			Directory.CreateDirectory(EngineHost.PersistentDataPath);
			File.WriteAllText(FilePath, sb.ToString(), new UTF8Encoding(false));
		}
	}

	// ---- attributes
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute {
		internal readonly Type _type;
		public RequireComponent(Type requiredComponent) { _type = requiredComponent; }
	}
	/// <summary>The host calls such static methods once, after the first scene is loaded.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute { }
}
