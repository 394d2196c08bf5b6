using System;
using System.IO;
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

	protected string Start(string platform = null) => _game.Start(new Settings { Data = _dir, Seed = 1, Log = false, Platform = platform });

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
