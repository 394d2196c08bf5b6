/*
 * Runs the game headless as a command prompt: Start sets up the engine, captures console output
 * and loads the first scene, then Run takes one command line at a time and returns everything
 * printed meanwhile. Commands find objects by slash paths, refuse those hidden behind an open
 * dialog or cover, fire the UI events and then step frames. After every frame the scene is scanned
 * for new alerts and popups, and each is printed once. The output buffer, the alert lists and the
 * quit flag are shared by all of these.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Host {
	// The prompt's core: starts the game on the settings and runs one command line at a time, returning what it printed.
	// Tests drive this same class. Time advances only inside commands (a fixed step a frame).
	public class Game : IDisposable {
		/// <summary>
		/// Frames stepped after every command whose handler returns true, so the game can react
		/// before the output is returned.
		/// </summary>
		public const int FramesAfterCommand = 30;
		readonly StringBuilder _out = new StringBuilder();
		// alerts and popups seen (by reference: destroyed Objects compare equal), open ones oldest first, not yet printed
		readonly HashSet<Component> _known = new HashSet<Component>(ReferenceEqualityComparer.Instance);
		/// <summary>
		/// Alerts in the order they were first seen; TopAlert takes the last one still active.
		/// </summary>
		readonly List<Component> _open = new List<Component>();
		/// <summary>
		/// Alerts seen but not yet printed, with the Time.time at which each was first seen.
		/// </summary>
		readonly Dictionary<Component, float> _pending = new Dictionary<Component, float>(ReferenceEqualityComparer.Instance);
		/// <summary>
		/// Set only when Start creates the local server, so Dispose disposes only that one.
		/// </summary>
		CloudSaveServer _server;
		/// <summary>
		/// The console writer that was active before Start, put back by Dispose.
		/// </summary>
		TextWriter _stdout;
		bool _log;
		public bool QuitRequested { get; private set; }

		/// <summary>
		/// The order matters: engine state and the server URL are set before any scene runs, and
		/// the console is captured before the first scene loads so its output is returned too.
		/// </summary>
		public string Start(Settings s) {
			EngineHost.Reset();
			EngineHost.PersistentDataPath = Path.GetFullPath(s.Data);
			// Platform names are parsed ignoring case; with none given, the platform follows the
			// operating system this runs on.
			EngineHost.Platform = s.Platform == null ? DesktopPlatform() : Enum.Parse<RuntimePlatform>(s.Platform, true);
			if (s.Seed.HasValue) EngineHost.Seed = s.Seed.Value;
			// With no server given, a local server is started and its URL used; a given URL gets a
			// trailing slash if it lacks one.
			if (s.Server == null) { _server = new CloudSaveServer(); Data.URL_PHP = _server.Url; }
			else Data.URL_PHP = s.Server.EndsWith("/") ? s.Server : s.Server + "/";
			_log = s.Log;
			// what the stand-ins print (an ad playing, the leaderboards) is part of the command's output
			_stdout = Console.Out;
			// From here on, whatever game code writes to Console ends up in this command's output.
			Console.SetOut(new StringWriter(_out));
			EngineHost.Quit += OnQuit;
			EngineHost.OpenURL += OnUrl;
			EngineHost.Log += OnLog;
			// Prefabs and scenes must be registered before LoadSceneNow builds "Camp".
			Prefabs.Register();
			CampScene.Register();
			BattleScene.Register();
			// the first scene (its Awake), then the [RuntimeInitializeOnLoadMethod] methods (before Start)
			EngineHost.LoadSceneNow("Camp");
			// Every static method in Main's assembly carrying
			// RuntimeInitializeOnLoadMethodAttribute is found and called with no arguments.
			var inits = typeof(Main).Assembly.GetTypes()
				.SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				.Where(m => m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false)).ToList();
			foreach (var m in inits) m.Invoke(null, null);
			// Lets Start methods and the first frames run, so the returned text also holds the
			// opening screen's alerts.
			Frames(30);
			return Flush();
		}

		static RuntimePlatform DesktopPlatform() =>
			OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

		/// <summary>
		/// Frames and the prompt loop both stop once QuitRequested is set.
		/// </summary>
		void OnQuit() { QuitRequested = true; Print("** Application.Quit"); }
		void OnUrl(string url) { Print("** Application.OpenURL " + url); }
		void OnLog(string msg) { if (_log) Console.Error.WriteLine(msg); }

		/// <summary>
		/// Takes back everything Start hooked up; safe before Start, since the server and the saved
		/// writer are null then.
		/// </summary>
		public void Dispose() {
			EngineHost.Quit -= OnQuit;
			EngineHost.OpenURL -= OnUrl;
			EngineHost.Log -= OnLog;
			_server?.Dispose();
			_server = null;
			if (_stdout != null) Console.SetOut(_stdout);
			_stdout = null;
		}

		void Print(string s) => _out.Append(s).Append('\n');
		string Flush() { string s = _out.ToString(); _out.Clear(); return s; }

		// ---- commands
		public string Run(string line) {
			// A null line counts as empty; blank lines and "#" comments step no frames and return
			// only what is already buffered.
			line = (line ?? "").Trim();
			if (line.Length == 0 || line.StartsWith("#")) return Flush();
			int sp = line.IndexOf(' ');
			// The command is the text before the first space and the rest, trimmed, is its
			// argument: "click Menu/BtnAuto" gives cmd "click", arg "Menu/BtnAuto".
			string cmd = sp < 0 ? line : line.Substring(0, sp), arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
			try {
				// Commands are matched in lower case, so "CLICK" works as well.
				if (Do(cmd.ToLowerInvariant(), arg)) Frames(FramesAfterCommand);
			} catch (UserError e) {
				Print("? " + e.Message);
			} catch (FormatException e) {
				Print("? " + e.Message);
			} catch (Exception e) {
				// as in Unity, an exception in a handler is reported and the game goes on
				if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
				// Other exceptions print "!" and the type name; the full trace goes to standard
				// error.
				Print("! " + e.GetType().Name + ": " + e.Message);
				Console.Error.WriteLine(e);
			}
			return Flush();
		}

		class UserError : Exception { public UserError(string m) : base(m) { } }

		/// <summary>
		/// Returns true when the command acted on the game, so Run steps FramesAfterCommand frames
		/// after it; show, wait, quit and help return false.
		/// </summary>
		bool Do(string cmd, string arg) {
			switch (cmd) {
				case "show": Show(arg); return false;
				case "click": Click(Find(arg)); return true;
				case "toggle": ToggleIt(Find(arg)); return true;
				case "slide": {
					// The value follows the last space, so the path itself may contain spaces.
					var (p, v) = SplitLast(arg);
					var sl = Need<Slider>(Find(p));
					Reach(sl.gameObject);
					EngineHost.MouseButtonDown(0);
					sl.value = float.Parse(v, CultureInfo.InvariantCulture);
					return true;
				}
				case "type": {
					// Here the split is at the first space: the path has no spaces and the text
					// may, and a missing text means an empty one.
					int k = arg.IndexOf(' ');
					var go = Find(k < 0 ? arg : arg.Substring(0, k));
					var inp = Need<InputField>(go);
					Reach(go);
					string text = k < 0 ? "" : arg.Substring(k + 1);
					inp.text = text;
					inp.onEndEdit.Invoke(text);
					return true;
				}
				case "cell": {
					var (p, n) = SplitLast(arg);
					// N is the cell's DataIndex, not its place among its siblings.
					PressCell(Find(p), int.Parse(n));
					return true;
				}
				case "mouse": Mouse(arg); return true;
				case "key":
					if (!Enum.TryParse<KeyCode>(arg, true, out var key)) throw new UserError("no key " + arg);
					EngineHost.PressKey(key);
					return true;
				// Presses BtnOk or BtnCancel of the dialog on top.
				case "ok": case "cancel": AnswerAlert(cmd == "ok"); return true;
				case "wait":
					// Seconds become whole frames, rounded up: with a step of 0.02 s, "wait 0.05"
					// runs ceil(2.5) = 3 frames.
					Frames((int)Math.Ceiling(float.Parse(arg, CultureInfo.InvariantCulture) / EngineHost.DeltaTime));
					return false;
				// Only sets the flag; the caller's loop ends and no frames run.
				case "quit": case "exit": QuitRequested = true; return false;
				case "help": Print(Help); return false;
				default: throw new UserError("unknown command " + cmd + " (help lists them)");
			}
		}

		public const string Help = "commands: show [PATH] | click PATH | toggle PATH | slide PATH VALUE | type PATH TEXT | cell PATH N |\n" +
			"  mouse PATH or mouse COL,ROW (a board tile) | key NAME | ok | cancel | wait SECONDS | quit";

		/// <summary>
		/// Splits at the last space: "Sts/BarHp 0.5" gives ("Sts/BarHp", "0.5").
		/// </summary>
		static (string, string) SplitLast(string arg) {
			int k = arg.LastIndexOf(' ');
			if (k < 0) throw new UserError("needs: PATH VALUE");
			return (arg.Substring(0, k).Trim(), arg.Substring(k + 1));
		}

		/// <summary>
		/// Turns a missing component into a user error naming the object.
		/// </summary>
		static T Need<T>(GameObject go) where T : Component {
			var c = go.GetComponent<T>();
			if (c == null) throw new UserError(go.name + " has no " + typeof(T).Name);
			return c;
		}

		// As the UI's raycasts: a dialog on top, or the loading cover (an overriding Canvas with an Image), takes the
		// clicks meant for what lies under it. (Board tiles take the mouse by physics, not through the UI.)
		Component TopAlert() => _open.LastOrDefault(a => a != null && a.gameObject.activeInHierarchy);

		/// <summary>
		/// Throws unless the object lies inside the dialog on top and inside the active cover, if
		/// either exists.
		/// </summary>
		void Reach(GameObject go) {
			var top = TopAlert();
			if (top != null && !go.transform.IsChildOf(top.transform)) throw new UserError(go.name + " is behind the open " + Title(top));
			// The cover is the first active object that has both an Image and a Canvas with
			// overrideSorting.
			var cover = AllObjects().FirstOrDefault(g => g.activeInHierarchy && g.GetComponent<Image>() != null && g.GetComponent<Canvas>() is Canvas c && c.overrideSorting);
			if (cover != null && !go.transform.IsChildOf(cover.transform)) throw new UserError(go.name + " is behind " + cover.name);
		}

		/// <summary>
		/// A Toggle with no Button is toggled instead of clicked; otherwise the Button has to be
		/// active, interactable and enabled.
		/// </summary>
		void Click(GameObject go) {
			Reach(go);
			var t = go.GetComponent<Toggle>();
			if (t != null && go.GetComponent<Button>() == null) { ToggleIt(go); return; }
			var b = Need<Button>(go);
			if (!go.activeInHierarchy || !b.interactable || !b.enabled) throw new UserError(go.name + " is not clickable now");
			EngineHost.MouseButtonDown(0);
			b.onClick.Invoke();
		}

		/// <summary>
		/// Because Wazas builds its group with allowSwitchOff set, toggling a skill that is on
		/// turns it off.
		/// </summary>
		void ToggleIt(GameObject go) {
			var t = Need<Toggle>(go);
			Reach(go);
			if (!go.activeInHierarchy || !t.interactable || !t.enabled) throw new UserError(go.name + " is not clickable now");
			EngineHost.MouseButtonDown(0);
			if (t.isOn && t.group != null && !t.group.allowSwitchOff) return;   // as Unity: a group keeps one on
			t.isOn = !t.isOn;
		}

		/// <summary>
		/// Looks only among active cells under the table.
		/// </summary>
		void PressCell(GameObject table, int n) {
			var cell = Cells(table).FirstOrDefault(c => CellIndex(c) == n);
			if (cell == null) throw new UserError("no cell " + n + " under " + table.name);
			Reach(cell.gameObject);
			var b = cell.GetComponent<Button>() ?? cell.GetComponentInChildren<Button>();
			if (b == null) throw new UserError("cell " + n + " has no button");
			EngineHost.MouseButtonDown(0);
			b.onClick.Invoke();
		}

		// A tile (COL,ROW) takes mouse events on its "Target" child (shown while the tile is selectable); anything else
		// (the trash "Gomi") on itself. Down on one frame, up on the next, as a click.
		void Mouse(string arg) {
			// COL,ROW is read as a tile only when the argument is two numbers separated by a
			// comma; anything else is a path.
			GameObject go;
			var m = System.Text.RegularExpressions.Regex.Match(arg, @"^(\d+)\s*,\s*(\d+)$");
			if (m.Success) {
				int x = int.Parse(m.Groups[1].Value), y = int.Parse(m.Groups[2].Value);
				// The active Mas whose PosX/PosY equal the column and row given, searched over
				// every scene object.
				var mas = AllObjects().Select(o => o.GetComponent<Mas>()).FirstOrDefault(c => c != null && c.gameObject.activeInHierarchy && c.PosX == x && c.PosY == y);
				if (mas == null) throw new UserError("no tile " + arg);
				var tg = mas.transform.Find("Target");
				if (tg == null || !tg.gameObject.activeInHierarchy) throw new UserError("tile " + arg + " is not selectable now");
				go = tg.gameObject;
			} else go = Find(arg);
			if (!go.activeInHierarchy) throw new UserError(arg + " is not shown");
			EngineHost.MouseButtonDown(0);
			go.SendMessage("OnMouseEnter");
			go.SendMessage("OnMouseDown");
			// The handlers may destroy the object during this frame, hence the check that follows.
			Frames(1);
			if (go == null) return;
			go.SendMessage("OnMouseUp");
			go.SendMessage("OnMouseExit");
		}

		/// <summary>
		/// Looks for the buttons among inactive children too, so it can tell a missing button apart
		/// from a hidden one.
		/// </summary>
		void AnswerAlert(bool ok) {
			var top = TopAlert();
			if (top == null) throw new UserError("no alert is open");
			string nm = ok ? "BtnOk" : "BtnCancel";
			var b = top.GetComponentsInChildren<Button>(true).FirstOrDefault(x => x.name == nm);
			if (b == null || !b.gameObject.activeInHierarchy) throw new UserError("the open " + Title(top) + " has no " + (ok ? "ok" : "cancel") + " button now");
			if (!b.interactable) throw new UserError(nm + " is not clickable now");
			EngineHost.MouseButtonDown(0);
			b.onClick.Invoke();
		}

		// ---- frames and alerts
		public void Frames(int n) {
			// Checking before the first step catches dialogs the command itself opened; n of 0
			// only checks, and stepping stops early when quit is requested.
			CheckAlerts();
			for (int i = 0; i < n && !QuitRequested; i++) {
				EngineHost.Step();
				CheckAlerts();
			}
		}

		static bool IsAlert(Component c) => c is AlertViewController || c is PopupBase;

		/// <summary>
		/// Each alert is printed at most once: _known keeps it from being queued again while it
		/// stays open.
		/// </summary>
		void CheckAlerts() {
			// Destroyed alerts are pruned first so TopAlert and the sets do not keep them.
			_open.RemoveAll(a => a == null);
			_known.RemoveWhere(a => a == null);
			foreach (var root in EngineHost.SceneRoots.ToList()) {
				if (root == null || !root.activeInHierarchy) continue;
				foreach (var c in root.GetComponentsInChildren<MonoBehaviour>(false)) {
					// Only active roots and active components are scanned, so a dialog built
					// hidden is noticed when it first shows.
					if (!IsAlert(c) || _known.Contains(c)) continue;
					_known.Add(c);
					_open.Add(c);
					_pending[c] = Time.time;
				}
			}
			foreach (var c in _pending.Keys.ToList()) {
				// An alert hidden or destroyed before it was ready is dropped without being
				// printed.
				if (c == null || !c.gameObject.activeInHierarchy) { _pending.Remove(c); continue; }
				// popups show their buttons after an opening animation: print once a button shows (or after 2 s)
				if (Buttons(c).Any() || Time.time - _pending[c] > 2f) { _pending.Remove(c); Print(Describe(c)); }
			}
		}

		/// <summary>
		/// The buttons that belong to this dialog: active, not part of a table cell, and with no
		/// nearer alert or popup between them and c.
		/// </summary>
		static IEnumerable<Button> Buttons(Component c) =>
			c.GetComponentsInChildren<Button>(false).Where(b => b.gameObject.activeInHierarchy && !b.GetComponents<MonoBehaviour>().Any(IsCell) && OwnAlert(b) == c);

		/// <summary>
		/// Starts with x itself and walks up to the nearest ancestor carrying an alert or popup
		/// component.
		/// </summary>
		static Component OwnAlert(Component x) {
			for (var t = x.transform; t != null; t = t.parent) {
				var a = t.GetComponents<MonoBehaviour>().FirstOrDefault(IsAlert);
				if (a != null) return a;
			}
			return null;
		}

		/// <summary>
		/// For a popup the object name, minus "(Clone)", tells which popup it is.
		/// </summary>
		static string Title(Component c) => c is AlertViewController ? "alert" : "popup " + Bare(c.gameObject.name);

		/// <summary>
		/// Alerts print their non-button texts joined by " / "; popups print only their buttons,
		/// each label in brackets.
		/// </summary>
		string Describe(Component c) {
			var sb = new StringBuilder("== " + Title(c) + ": ");
			if (c is AlertViewController)
				sb.Append(string.Join(" / ", c.GetComponentsInChildren<Text>(false)
					.Where(t => t.GetComponentInParent<Button>() == null && !string.IsNullOrEmpty(t.text)).Select(t => Flat(t.text))));
			foreach (var b in Buttons(c)) sb.Append(" [" + Label(b.gameObject) + "]");
			return sb.ToString();
		}

		// ---- finding objects
		static IEnumerable<GameObject> AllObjects() {
			// Includes inactive objects; callers filter on activeInHierarchy where they need to.
			foreach (var r in EngineHost.SceneRoots.ToList()) {
				if (r == null) continue;
				foreach (var t in r.GetComponentsInChildren<Transform>(true)) yield return t.gameObject;
			}
		}

		/// <summary>
		/// Removes the seven characters of "(Clone)": "Monster(Clone)" gives "Monster".
		/// </summary>
		static string Bare(string n) => n.EndsWith("(Clone)") ? n.Substring(0, n.Length - 7) : n;

		// A path segment: a name (with or without "(Clone)") or a button's / toggle's label, then "#N" for the N-th such
		// sibling (0-based), as show prints clones that share a name.
		static bool Matches(GameObject g, string seg) =>
			g.name == seg || Bare(g.name) == seg || ((g.GetComponent<Button>() != null || g.GetComponent<Toggle>() != null) && Texts(g) == seg);

		/// <summary>
		/// "BtnOk#1" keeps the second match under each parent; a "#" at the start, or a suffix that
		/// is not a number, stays part of the name.
		/// </summary>
		static IEnumerable<GameObject> Pick(IEnumerable<GameObject> gs, string seg) {
			int k = seg.LastIndexOf('#'), n = -1;
			if (k > 0 && int.TryParse(seg.Substring(k + 1), out n)) seg = seg.Substring(0, k); else n = -1;
			var hits = gs.Where(g => Matches(g, seg));
			return n < 0 ? hits : hits.GroupBy(g => g.transform.parent).SelectMany(grp => grp.Skip(n).Take(1));
		}

		// PATH: segments joined by '/', the first one a scene root or a unique object anywhere (shown objects preferred).
		GameObject Find(string path) {
			if (string.IsNullOrWhiteSpace(path)) throw new UserError("needs a PATH");
			string[] parts = path.Trim().Trim('/').Split('/');
			// The first segment is matched against every object, roots or not.
			var cands = Pick(AllObjects(), parts[0]).ToList();
			for (int i = 1; i < parts.Length; i++) {
				// a child of that name, else a deeper one
				var next = cands.SelectMany(e => Pick(Children(e), parts[i])).ToList();
				// When no direct child matches, any deeper descendant is tried; Skip(1) leaves out
				// the object itself.
				cands = next.Count > 0 ? next : cands.SelectMany(e => Pick(e.GetComponentsInChildren<Transform>(true).Skip(1).Select(t => t.gameObject), parts[i])).ToList();
			}
			if (cands.Count == 0) throw new UserError("nothing at " + path);
			var shown = cands.Where(g => g.activeInHierarchy).ToList();
			// Ambiguity is settled by preferring shown objects, then by a lone candidate, then by
			// the dialog on top.
			if (shown.Count == 1) return shown[0];
			if (shown.Count == 0 && cands.Count == 1) return cands[0];
			var list = shown.Count > 0 ? shown : cands;
			// within the dialog on top, if that makes it one
			var top = TopAlert();
			var inTop = top == null ? new List<GameObject>() : list.Where(g => g.transform.IsChildOf(top.transform)).ToList();
			if (inTop.Count == 1) return inTop[0];
			// The error lists at most six of the matches, by their full paths.
			throw new UserError(list.Count + " objects at " + path + ": " + string.Join(", ", list.Take(6).Select(PathOf)));
		}

		static IEnumerable<GameObject> Children(GameObject g) {
			for (int i = 0; i < g.transform.childCount; i++) yield return g.transform.GetChild(i).gameObject;
		}

		// The name as a path segment: "#N" added when siblings share it.
		static string Seg(GameObject g) {
			// Roots count as siblings of each other; N is the place among same-named siblings,
			// starting at 0.
			var sibs = g.transform.parent == null ? EngineHost.SceneRoots.ToList() : Children(g.transform.parent.gameObject).ToList();
			var same = sibs.Where(s => s.name == g.name).ToList();
			return same.Count > 1 ? g.name + "#" + same.IndexOf(g) : g.name;
		}

		/// <summary>
		/// Builds the path from the root down, each part from Seg.
		/// </summary>
		static string PathOf(GameObject g) {
			var names = new List<string>();
			for (var t = g.transform; t != null; t = t.parent) names.Insert(0, Seg(t.gameObject));
			return string.Join("/", names);
		}

		// ---- show
		void Show(string path) {
			// Without a path every active root is walked; with one, the object found is walked
			// under the path as the user typed it.
			if (path.Length == 0) {
				foreach (var r in EngineHost.SceneRoots.ToList())
					if (r != null && r.activeInHierarchy) Walk(r, Seg(r));
			} else {
				var go = Find(path);
				if (!go.activeInHierarchy) Print("(" + path + " is not shown)");
				else Walk(go, path.Trim().Trim('/'));
			}
		}

		/// <summary>
		/// Cells, "New!" badges, buttons, toggles, sliders and inputs print one line and end the
		/// walk there; text and plain objects go on to their children.
		/// </summary>
		void Walk(GameObject g, string path) {
			// An object turned off on itself hides its whole subtree.
			if (!g.activeSelf) return;
			// The board is printed ahead of the Main object's own children.
			if (g.GetComponent<Main>() != null) Board(g.GetComponent<Main>());
			var cell = g.GetComponents<MonoBehaviour>().FirstOrDefault(IsCell);
			if (cell != null) {
				var mark = g.transform.Find("CheckMark");
				Print(path + " [cell " + CellIndex(cell) + (mark != null && mark.gameObject.activeSelf ? ", selected" : "") + "] " + Texts(g));
				return;
			}
			if (g.GetComponent<AnmNew>() != null) { Print(path + " [New!]"); return; }
			var btn = g.GetComponent<Button>();
			// A disabled Button is not shown as a button and falls through to the checks below.
			if (btn != null && btn.enabled) { Print(path + " [button" + (btn.interactable ? "" : ", off") + "] " + Label(g)); return; }
			var tgl = g.GetComponent<Toggle>();
			if (tgl != null) { Print(path + (tgl.isOn ? " [x] " : " [ ] ") + Label(g) + (tgl.interactable && tgl.enabled ? "" : " (off)")); return; }
			var sl = g.GetComponent<Slider>();
			if (sl != null) { Print(path + " [slider " + sl.value.ToString("0.##", CultureInfo.InvariantCulture) + "]"); return; }
			var inp = g.GetComponent<InputField>();
			if (inp != null) { Print(path + " [input] " + inp.text); return; }
			var txt = g.GetComponent<Text>();
			// Text printed like this does not end the walk; children follow.
			if (txt != null && txt.enabled && !string.IsNullOrWhiteSpace(txt.text)) Print(path + ": " + Flat(txt.text));
			foreach (var ch in Children(g)) Walk(ch, path + "/" + Seg(ch));
		}

		// One line, rich-text tags dropped (the screen shows them as colour and weight).
		static string Flat(string s) => string.Join(" ⏎ ", System.Text.RegularExpressions.Regex.Replace(s, "</?(color|b|i|size)(=[^>]*)?>", "")
			.Replace("\r", "").Trim('\n').Split('\n'));

		// a button's or toggle's texts, and its "New!" badge when shown
		static string Label(GameObject g) => Texts(g) + (g.GetComponentsInChildren<AnmNew>(false).Any() ? " [New!]" : "");

		/// <summary>
		/// Enabled, non-blank texts under g joined by " | "; Matches compares path segments against
		/// this too.
		/// </summary>
		static string Texts(GameObject g) =>
			string.Join(" | ", g.GetComponentsInChildren<Text>(false).Where(t => t.enabled && !string.IsNullOrWhiteSpace(t.text)).Select(t => Flat(t.text)));

		/// <summary>
		/// True for any type deriving from a constructed TableViewCell&lt;&gt;, however far down.
		/// </summary>
		static bool IsCell(MonoBehaviour c) {
			for (var t = c.GetType(); t != null; t = t.BaseType)
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(TableViewCell<>)) return true;
			return false;
		}

		/// <summary>
		/// Read by reflection because the cell types differ; a cell type without DataIndex makes
		/// this throw.
		/// </summary>
		static int CellIndex(MonoBehaviour c) => (int)c.GetType().GetProperty("DataIndex").GetValue(c);

		/// <summary>
		/// Only cells that are shown, so template cells stay out.
		/// </summary>
		static IEnumerable<MonoBehaviour> Cells(GameObject table) =>
			table.GetComponentsInChildren<MonoBehaviour>(false).Where(IsCell).Where(c => c.gameObject.activeInHierarchy);

		// The board as the screen shows it (read from Main's tile and unit arrays): per tile the unit on it (side, name,
		// LV, HP), * = selectable, - = a resting tile.
		void Board(Main main) {
			// Private fields of Main read by reflection; nothing is printed until the tile array
			// exists.
			var chrs = typeof(Main).GetField("chrs", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main) as Chara[][];
			var mass = typeof(Main).GetField("_mass", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main) as Mas[][];
			if (mass == null) return;
			Print("board (mouse COL,ROW; * selectable, - resting tile):");
			// Rows are fixed at three and columns follow the tile array, indexed as [column][row].
			for (int row = 0; row < 3; row++) {
				var sb = new StringBuilder(" ");
				for (int col = 0; col < mass.Length; col++) {
					var mas = mass[col][row];
					// The unit shown is the first enabled one standing on that column and row,
					// searched across all groups.
					Chara who = chrs?.Where(a => a != null).SelectMany(a => a).FirstOrDefault(c => c != null && c.isEnabled() && c.masX == col && c.masY == row);
					bool sel = mas != null && mas.transform.Find("Target") != null && mas.transform.Find("Target").gameObject.activeInHierarchy;
					string cellTxt = who == null ? "" : (who.IsEne() ? "E " : "P ") + Data.getChrInf(who.kind).nm + " L" + who.StrLv() + " " + who.hp + "/" + who.getStsMhp();
					// "-" marks a missing or hidden tile, "*" a tile whose Target is shown; after
					// it come the unit's side, name, level and HP over max HP.
					string mark = mas == null || !mas.gameObject.activeInHierarchy ? "-" : sel ? "*" : " ";
					sb.Append(col + "," + row + mark + "[" + cellTxt + "] ");
				}
				Print(sb.ToString().TrimEnd());
			}
		}
	}
}
