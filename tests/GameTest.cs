using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Host;
using UnityEngine;
using Xunit;

// Every test that drives the host shares the engine's and the game's static state: one collection, run one at a time.
[CollectionDefinition("game", DisableParallelization = true)]
public class GameCollection { }

// A game started through the host, as a player starts it, on its own temporary data folder.
[Collection("game")]
public abstract class GameTest : IDisposable {
	protected readonly string _dir = Path.Combine(Path.GetTempPath(), "host-test-" + Guid.NewGuid().ToString("N"));
	protected Game _game = new Game();

	// The game's static fields as a new process has them, taken before any test runs.
	static List<(FieldInfo field, object value)> _statics;

	[ModuleInitializer]
	internal static void TakeStatics() {
		_statics = typeof(Main).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
			.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			.Where(f => !f.IsLiteral && !f.IsInitOnly).Select(f => (f, Copy(f.GetValue(null)))).ToList();
	}

	static object Copy(object value) => value is Array a ? a.Clone() : value;

	// The game's statics set back, as in a new run of the program.
	protected static void NewRun() {
		foreach (var (field, value) in _statics) field.SetValue(null, Copy(value));
	}

	// The profile in memory, as one line to compare.
	protected static string Profile() =>
		string.Join("|", Save.PlayerPswd, Save.Capital, Save.MaxCapital, Save.SuuStock,
			string.Join(",", Save.pals.Select(p => p == null ? "-" : p.kind + ":" + p.lv + ":" + p.ex)),
			string.Join(",", Save.decks.Select(d => string.Join(" ", d))),
			string.Join("", Save.flgs.Select(f => f ? 1 : 0)), string.Join(",", Save.survs));

	// The cloud-save server a run is pointed at (--server); null: the run starts its own.
	protected string _server;

	// Each start is a new run of the program, on the test's data folder unless another is given.
	protected string Start(string platform = null, string dir = null) {
		NewRun();
		return _game.Start(new Settings { Data = dir ?? _dir, Seed = 1, Log = false, Platform = platform, Server = _server });
	}

	protected string Run(string command) => _game.Run(command);

	// Stops the game and starts it again, on the same data folder unless another is given.
	protected string Restart(string platform = null, string dir = null) {
		_game.Dispose();
		EngineHost.Reset();
		_game = new Game();
		return Start(platform, dir);
	}

	// A player saved on a new data folder for Start() to load: past the start prompts (welcome, tips, survey, backup
	// prompt) with the training ground's first stage won; `set` edits the profile through the Save API before it is written.
	protected void SavePlayer(Action set = null) {
		_game.Dispose();
		_game = new Game();
		try { Directory.Delete(_dir, true); } catch (IOException) { }
		EngineHost.Reset();
		EngineHost.PersistentDataPath = _dir;
		Data.Load();
		Save.ClearDt();
		foreach (int f in new[] { 0, 1, 14, 15, 16, 18 }) Save.flgs[f] = true;
		Save.areas[0][0].suuWin = 1;
		set?.Invoke();
		Save.SaveDt();
		Save.SetNewSgs(new int[0]);
	}

	protected static void Know(int kind) { var r = Save.GetRekiChr(kind); r.asrt = 1; Save.SetRekiChr(kind, r); }

	// A unit of kind at level lv in slot ix, its kind met, put in the given teams.
	protected static void Pal(int ix, int kind, int lv, params int[] teams) {
		Save.pals[ix] = new Chara();
		Save.pals[ix].Init(kind, lv, 0, -1, -1, 0);
		Know(kind);
		foreach (int t in teams) Save.DeckOn(t, ix);
	}

	// A new player past the welcome, with a dragon summoned into the empty slot and put in team 1.
	protected void StartWithDragon() {
		Start();
		Run("ok");
		Run("ok");
		Run("click Canvas/TabUnit/Btn2");
		Run("click PopupZknTableView/Btns/Btn");
		Run("ok");
		Run("ok");
		Run("ok");
	}

	public virtual void Dispose() {
		_game.Dispose();
		EngineHost.Reset();
		try { Directory.Delete(_dir, true); } catch (IOException) { }
	}
}
