/*
 * Starts the game through the host on a new data folder, as a player would. The first test answers
 * both welcome alerts, checks that flag 0 is set and a save file was written, then restarts on
 * that folder to see the profile loaded. The second summons a dragon, starts a stage from the
 * battle tab, and checks the scene and the board.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests : GameTest {

	[Fact]
	public void FreshCampAnswersTheWelcomeAndSavesTheProfile() {
		Assert.Contains("== alert: 欢迎 / 欢迎来到召唤士们的战场！ [OK]", Start());
		Assert.Contains("== alert: 欢迎到来 / 首先开始召唤龙吧 [OK]", Run("ok"));
		Run("ok");
		Assert.True(Save.flgs[0]);
		Assert.Contains(Directory.GetFiles(_dir), f => Path.GetFileName(f).StartsWith("bin"));

		// started again on that folder: the profile is loaded, the welcome is not shown again
		string again = Restart();
		Assert.DoesNotContain("欢迎", again);
		Assert.True(Save.flgs[0]);
		Assert.Contains("[button] 进行召唤", Run("show Canvas/TabUnit"));
	}

	[Fact]
	public void AStageStartedFromTheBattleTabBuildsTheBoard() {
		Start();
		Run("ok");
		Run("ok");
		Run("click Canvas/TabUnit/Btn2");                       // summon into the empty slot
		Assert.Contains("== alert: 召唤", Run("click PopupZknTableView/Btns/Btn"));
		Assert.Contains("放入队伍1", Run("ok"));                   // summoned: into team 1?
		Assert.Contains("准备OK", Run("ok"));
		// This closes the 准备OK alert before the tab switch.
		Run("ok");
		Run("toggle Canvas/Tabs/TglBtl");
		Run("click TabBtl/Stages/Btn");
		// This gives the stage a second to come up before Main is looked for among the scene
		// roots.
		Run("wait 1");

		Assert.Contains(EngineHost.SceneRoots, r => r.GetComponent<Main>() != null);
		string screen = Run("show");
		Assert.Contains("[P 幼龙 L1", screen);
		Assert.Contains("[E ", screen);
		Assert.Contains("Canvas/BtnTop [button] 战斗开始", screen);
	}
}
