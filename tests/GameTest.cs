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

	// Each start is a new run of the program.
	protected string Start(string platform = null) {
		NewRun();
		return _game.Start(new Settings { Data = _dir, Seed = 1, Log = false, Platform = platform });
	}

	protected string Run(string command) => _game.Run(command);

	// Stops the game and starts it again on the same data folder.
	protected string Restart(string platform = null) {
		_game.Dispose();
		EngineHost.Reset();
		_game = new Game();
		return Start(platform);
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
