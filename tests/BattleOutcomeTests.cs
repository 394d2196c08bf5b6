using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Jobs 22-24: how a normal stage, a survival run and a challenge end, driven through the Battle scene.
public class BattleOutcomeTests : GameTest {

	// A new player (new data folder) past the tutorial, a unit (kind, lv) in team 1's centre; `setUp` edits the profile
	// before the camp starts (a running survival or challenge: the camp resumes it).
	void Begin(int kind, int lv, System.Action setUp = null) {
		SavePlayer(() => { Pal(0, kind, lv); Save.decks[0][4] = 0; setUp?.Invoke(); });
		Save.SpdBtl = 1;                                         // the fastest battle speed (an option)
		Start();
		Oks();
	}

	// A new run of the program on the same data folder: the profile comes from the save files alone.
	void Relaunch() { Restart(); Oks(); }

	// Answers every dialog on top with ok; returns what they said.
	string Oks() {
		var sb = new StringBuilder();
		for (string s; !(s = Run("ok")).Contains("no alert"); ) sb.Append(s);
		return sb.ToString();
	}

	// Starts the battle (auto on) and lets it play out; returns what it printed and its end's dialogs.
	string Fight(int seconds = 10) => Run("click BtnTop") + Run("wait " + seconds) + Oks();

	// By hand: starts the battle and escapes (a loss) in the player's first turn.
	void Escape() {
		Run("toggle TglAuto");
		Run("click BtnTop");
		for (int i = 0; i < 30 && Run("click Menu/BtnQuit").Contains("not clickable"); i++) Run("wait 1");
		Run("ok");
		Run("wait 3");
	}

	static void WinArea(int area) { for (int i = 0; i < Save.areas[area].Length; i++) Save.areas[area][i].suuWin = 1; }
	static bool InCamp => EngineHost.SceneRoots.Any(r => r.GetComponent<Camp>() != null);
	List<string> Enemies() => Regex.Matches(Run("show Main"), @"\[E (\S+) L").Select(m => m.Groups[1].Value).ToList();

	[Fact]
	public void NormalStagesPayThePrizeAndEachFirstWinRewardThenGoOnOrBackToCamp() {
		Begin(23, 4, () => Save.areas[0][0].suuWin = 0);          // no stage won yet
		int cp = Save.Capital;
		Run("click 战斗");
		Run("click TabBtl/Stages/Btn");
		Run("toggle TglAuto");
		string[] rewards = { "小鬼可以进行召唤了！", "队员空位增加了1个！", "发现了财宝！ (300 CP)", "洞窟区域已解锁" };
		for (int stg = 0; stg < 4; stg++) {
			Assert.Contains("关卡" + (stg + 1) + " / 4　LV 1", Run("show Canvas/InfArea"));
			string end = Fight();
			Assert.Contains("== alert: 胜利！ / 100 CP到手了", end);
			Assert.Contains("== alert: 追加报酬 / " + rewards[stg], end);
			Assert.Equal(1, Save.areas[0][stg].suuWin);
			if (stg < 3) Run("click BtnCenter0");                 // 下一关
			else Assert.Contains("== alert: 区域 lv1 通关 / 练习场恭喜您通关！ ⏎ 作为奖励，再增加1个队员空位", end);
		}
		Assert.Equal(cp + 4 * 100 + 300, Save.Capital);
		Assert.Equal(1, Save.GetRekiChr(0).asrt);                 // 小鬼 summonable
		Assert.Equal(3 + 1 + 1, Save.SuuStock);                  // STOCK1 and the completion bonus
		Assert.True(Save.activeAreas[1]);
		Assert.DoesNotContain("BtnCenter0", Run("show Canvas"));  // the last stage: no next stage
		Run("click BtnCenter1");
		Oks();
		Assert.Contains("[ ] 洞窟", Run("show TabBtl/Stages/MenuArea"));

		// the cave: an item and a team on first wins; an escape counts a loss and offers a retry
		Run("toggle TabBtl/Stages/MenuArea/Tgls/洞窟");
		Run("click TabBtl/Stages/Btn");
		Assert.Contains("道具：亚人徽章被发现了！ ⏎ ※亚人系可以进行研究了。", Fight());
		Assert.Equal(1, Save.SuuItm0(1));
		Run("click BtnCenter0");
		Assert.Contains("队伍2已追加！", Fight());
		Assert.Equal(2, Save.decks.Length);
		Run("click BtnCenter0");
		Escape();
		Assert.Equal(1, Save.areas[1][2].suuLose);
		Assert.Contains("BtnCenter0 [button] 再挑战", Run("show Canvas"));
		Run("click BtnCenter0");
		Assert.Contains("关卡3 / 3", Run("show Canvas/InfArea"));

		// a replay pays less without the reward; harder replays at a higher level
		Run("click BtnBottom");
		Run("ok");
		Oks();
		Run("toggle TabBtl/Stages/MenuArea/Tgls/练习场");
		Run("cell TabBtl/Stages/StgTable 0");
		Run("click TabBtl/Stages/Btn");
		Assert.Contains("关卡1 / 4　LV 2", Run("show Canvas/InfArea"));
		Run("toggle TglAuto");
		cp = Save.Capital;
		string end2 = Fight();
		Assert.Contains("== alert: 胜利！ / 50 CP到手了", end2);
		Assert.DoesNotContain("追加报酬", end2);
		Assert.Equal(cp + 50, Save.Capital);
		string btns = Run("show Canvas");
		Assert.Contains("BtnCenter0 [button] 下一关", btns);
		Assert.Contains("BtnCenter2 [button] 提升难度", btns);
		Run("click BtnCenter2");
		Assert.Contains("关卡1 / 4　LV 3", Run("show Canvas/InfArea"));
	}

	[Fact]
	public void AChallengeEndsInADrawAtItsTurnLimitOrWhenEveryUnitPassesOnAuto() {
		// challenge No.11, round 1: three water turtles and a mermaid (LV 3) against a turtle: bumps of 1 or 2 HP
		Begin(15, 4, () => { Save.HasseiQuest(10); Save.PlayQuest(10); });
		Assert.Contains("TxtVal: 50", Run("show Canvas/InfTurn"));
		Run("toggle TglAuto");
		Fight(40);
		Assert.Contains("50回合内未能分出胜负，因此挑战失败", Run("show Canvas/TxtMsg"));
		Assert.Equal(-1, Save.qno);                               // the challenge is over
		Assert.DoesNotContain("BtnCenter0", Run("show Canvas"));
		Run("click BtnCenter1");
		Assert.True(InCamp);

		// challenge No.11, round 2: the fields rest both front columns, so no one reaches the other side or can step toward it
		Begin(0, 4, () => { Save.HasseiQuest(10); Save.PlayQuest(10); Save.qround = 1; });
		Run("toggle TglAuto");
		Fight(20);
		Assert.Contains("由于全体队员自动PASS", Run("show Canvas/TxtMsg"));
		Assert.Equal(-1, Save.qno);
	}

	[Fact]
	public void SurvivalCountsTheStreakPaysTheRecordRevivesWithTheElixirAndResumesAfterAnInterrupt() {
		Begin(23, 4, () => { WinArea(0); WinArea(1); Save.activeAreas[1] = true; for (int i = 0; i < 3; i++) Save.IncItm(25); });
		int cp = Save.Capital;
		Run("click 战斗");
		Run("toggle TabBtl/Stages/MenuArea/Tgls/洞窟");
		Assert.Contains("[cell 3, selected] 化险为夷", Run("show TabBtl/Stages/StgTable"));
		Run("click TabBtl/Stages/Btn");
		Assert.Contains("化险为夷 1战", Run("show Canvas/InfArea"));
		var enemies = Enemies();
		// the area's tribe (亚人), three from each cost tier: up to 230 CP, up to 310 (none above)
		Assert.Equal(3, enemies.Count(nm => nm == "小鬼" || nm == "林地射手"));
		Assert.Equal(3, enemies.Count(nm => nm == "兽人战士" || nm == "熔岩巨人"));
		Assert.Equal(6, enemies.Count);
		Run("toggle TglAuto");
		string end = Fight(30);
		Assert.Contains("== alert: 胜利！ / 1连胜（更新记录）", end);
		Assert.Contains("== alert: 更新记录报酬 / 500CP到手！", end);
		Assert.Equal(cp + 500, Save.Capital);
		Assert.Equal(1, Save.survs[1]);
		Run("click BtnCenter0");                                  // 下一关: HP carried over
		Assert.Contains("化险为夷 2战", Run("show Canvas/InfArea"));
		Assert.True(Save.pals[0].hp < Save.pals[0].getStsMhp());
		Assert.Contains("可使用的灵药剩余：3", Run("click BtnItm"));
		Assert.Contains("所有队员都复活了！", Run("ok"));
		Run("ok");
		Assert.Equal(Save.pals[0].getStsMhp(), Save.pals[0].hp);
		Assert.Equal(2, Save.survItm);
		Assert.Equal(2, Save.SuuItm0(25));
		Assert.Contains("无队员受伤，因此无需使用", Run("click BtnItm") + Run("ok"));
		Run("ok");

		Assert.Contains("化险为夷确定中断并结束吗", Run("click BtnBottom"));
		Assert.Contains("[结束] [中断]", Run("ok"));
		Assert.Contains("** Application.Quit", Run("ok"));        // 中断
		Relaunch();
		Assert.Contains("化险为夷 2战", Run("show Canvas/InfArea"));
		Assert.Equal(2, Save.survItm);
		Run("click BtnBottom");
		Run("ok");
		string camp = Run("cancel") + Oks();                      // 结束
		Assert.Contains("「洞窟的霸者」", camp);                       // the title for a 1-win streak there
		Assert.Equal(-1, Save.survArea);
		Assert.Equal(0, Save.survNow);
		Assert.True(InCamp);

		// a streak below the record pays 100; an escape ends the run; the camp rests the team for the next one
		Save.survs[1] = Save.survSumis[1] = 3;
		cp = Save.Capital;
		Run("click 战斗");
		Run("click TabBtl/Stages/Btn");
		end = Fight(30);
		Assert.Contains("== alert: 胜利！ / 1连胜です ⏎ ※最高记录：3连胜", end);
		Assert.Contains("== alert: 连胜报酬 / 100CP到手", end);
		Assert.Equal(cp + 100, Save.Capital);
		Assert.Equal(3, Save.survs[1]);
		Run("click BtnCenter0");
		Escape();
		Assert.Equal(-1, Save.survArea);                          // the run is over
		Assert.Equal(0, Save.survNow);
		Assert.DoesNotContain("BtnCenter0", Run("show Canvas"));
		Run("click BtnCenter1");
		Oks();
		Run("click TabBtl/Stages/Btn");
		Assert.Contains("化险为夷 1战", Run("show Canvas/InfArea"));
		Assert.Equal(Save.pals[0].getStsMhp(), Save.pals[0].hp);

		Begin(23, 4, () => Save.survArea = 9);                   // 火山: the fire monsters of every tribe
		var fire = Enumerable.Range(0, Data.getSuuChr()).Select(Data.getChrInf).Where(c => c.zoku == Data.ZOKU.fire).Select(c => c.nm);
		enemies = Enemies();
		Assert.Equal(9, enemies.Count);
		Assert.All(enemies, nm => Assert.Contains(nm, fire));
	}

	[Fact]
	public void AChallengePlaysItsRoundsOnTheirFieldsAndPaysOnTheLast() {
		Begin(23, 3, () => Save.HasseiQuest(2));                // 新兵试炼: total Lv 8 at most, 2 rounds
		Run("click 战斗");
		Run("toggle TabBtl/Tabs/TglQuest");
		Assert.Contains("不会获得经验值", Run("click TabBtl/Quest/Btn"));
		Run("ok");
		Assert.Contains("关卡1 / 2", Run("show Canvas/InfArea"));
		Assert.Contains("TxtVal: 30", Run("show Canvas/InfTurn"));  // 回合限制
		Assert.Contains("合计Lv0", Run("show Canvas/Inf2"));       // column 4 is off on this field
		Assert.Contains("请在有效位置安排1名以上", Run("click BtnTop"));
		Run("ok");
		Run("mouse 4,1");
		Run("mouse 3,1");
		Assert.Contains("合计Lv3", Run("show Canvas/Inf2"));
		Run("toggle TglAuto");
		Assert.Contains("挑战『新兵试炼』关卡1获得了胜利", Fight());
		Assert.Contains("4,1-[]", Run("show Main"));              // the field's off tiles rest
		Assert.Equal(1, Save.qround);
		Run("click BtnCenter0");
		string end = Fight();
		Assert.Contains("挑战『新兵试炼』关卡2获得了胜利 ⏎ 出色地通关了！ ⏎ 报酬 400 CP到手", end);
		Assert.Contains("0,1-[]", Run("show Main"));              // round 2 rests the enemies' middle row
		Assert.Equal(1, Save.quests[2].suuClr);
		Assert.Equal(-1, Save.qno);
		Assert.Equal(0, Save.pals[0].ex);                         // no EXP under a Lv cap
		Assert.DoesNotContain("BtnCenter0", Run("show Canvas"));
		Run("click BtnCenter1");
		Assert.True(InCamp);

		// a boss round is stronger; a loss ends the challenge
		Begin(3, 1, () => { Save.HasseiQuest(4); Save.PlayQuest(4); Save.qround = 2; });   // its last round
		Assert.Contains("[E 火凤凰 LMAX 202/202]", Run("show Main"));   // boss 1: (50 + 51) HP, doubled at LV 4
		Run("toggle TglAuto");
		Assert.Contains("RED军的胜利", Fight() + Run("show Canvas/TxtMsg"));
		Assert.Equal(-1, Save.qno);
		Assert.Equal(Save.QSTS.start, Save.quests[4].sts);
		Assert.DoesNotContain("BtnCenter0", Run("show Canvas"));
	}

	[Fact]
	public void AReplayedChallengePaysByClearsAndKeepsHpAcrossAnInterrupt() {
		Begin(23, 3, () => { Save.HasseiQuest(0); Save.WinQuest(0); });
		Run("click 战斗");
		Run("toggle TabBtl/Tabs/TglQuest");
		Assert.Contains("TxtVal: 150", Run("show TabBtl/Quest/InfStgs"));
		Assert.Contains("[button] 重来", Run("show TabBtl/Quest/Btn"));
		Run("click TabBtl/Quest/Btn");
		Run("toggle TglAuto");
		Fight();
		int hp = Save.pals[0].hp;
		Assert.True(hp < Save.pals[0].getStsMhp());
		Run("click BtnCenter1");                                  // 结束 → 是 → 中断
		Run("ok");
		Assert.Contains("** Application.Quit", Run("ok"));
		Relaunch();
		Assert.Equal(1, Save.qround);
		Assert.Equal(hp, Save.pals[0].hp);                       // HP carried into round 2
		Assert.Contains("报酬 150 CP到手", Fight());
		Assert.Equal(2, Save.quests[0].suuClr);
	}

}
