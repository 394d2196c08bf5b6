using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Battle jobs 18-21 (placement, turns, auto battle, damage and ailments), played through the Battle scene.
public class BattleJobsTests : GameTest {
	// A unit of the running battle (team 0 the player's, 1 the enemies').
	static Chara Unit(int team, int i) {
		var main = EngineHost.SceneRoots.Select(r => r.GetComponent<Main>()).First(m => m != null);
		var chrs = (Chara[][])typeof(Main).GetField("chrs", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main);
		return chrs[team][i];
	}

	// Into a stage or a challenge as the camp sends the player there.
	void Stage(int area, int stg) {
		Main._area = area;
		Main._noStg = stg;
		SceneManager.LoadScene("Battle");
		Run("wait 1");
	}

	void Quest(int no) {
		Save.PlayQuest(no);
		Save.SaveDt();
		Stage(0, -3);
	}

	string Msg() => Run("show Canvas/TxtMsg");

	[Fact]
	public void PlacementMovesSwapsCancelsSwitchesTeamsTrashesAndEnds() {
		StartWithDragon();
		Pal(1, 20, 4, 0);
		Save.IncDeck();
		Pal(2, 23, 4, 1);
		Stage(0, 0);
		Run("mouse 3,0");
		Run("mouse 4,1");                                      // move
		Run("wait 1");
		Run("mouse 4,1");
		Run("mouse 3,1");                                      // swap with the other dragon
		Run("wait 1");
		string b = Run("show Main");
		Assert.Contains("3,1*[P 幼龙 L1 ", b);
		Assert.Contains("4,1*[P 幼龙 LMAX ", b);
		Run("mouse 3,1");
		Run("mouse 3,1");                                      // the same tile: cancelled
		Run("wait 1");
		Assert.Contains("3,1*[P 幼龙 L1 ", Run("show Main"));
		Run("toggle MenuTgl/Tgls/队伍2");
		b = Run("show Main");
		Assert.Contains("3,0*[P 雷霆战神", b);
		Assert.DoesNotContain("幼龙", b);
		Assert.Equal(new[] { 255, 0, 255, 255, 1 }, Save.decks[0][..5]);   // the placement kept in team 1
		Run("toggle MenuTgl/Tgls/队伍1");
		Run("mouse 3,1");
		Run("mouse 5,2");                                      // move, then trash the other one
		Run("wait 1");
		Run("mouse 4,1");
		Run("mouse Gomi");
		Run("wait 1");
		Assert.Contains("5,2*[P 幼龙 L1 ", Run("show Main"));
		Run("mouse 5,2");
		Run("mouse Gomi");
		Run("wait 1");
		Assert.DoesNotContain("[P ", Run("show Main"));
		Assert.Contains("== alert: NG / 请在有效位置安排1名以上", Run("click BtnTop"));
		Run("ok");
		Assert.Contains("要结束战斗吗？", Run("click BtnBottom"));
		Run("cancel");
		Assert.Contains("[button] 战斗开始", Run("show Canvas"));
		Run("click BtnBottom");
		Run("ok");
		Assert.Contains(EngineHost.SceneRoots, r => r.GetComponent<Camp>() != null);
	}

	[Fact]
	public void ChallengeStartChecksTheCpAndLvCapsAndOneOfAKind() {
		StartWithDragon();
		Pal(1, 20, 4, 0);                                      // a second dragon, LV MAX
		Pal(2, 23, 4, 0);                                      // 400 CP
		Quest(1);                                              // CP cap 600 (800 placed)
		Assert.Contains("合计CP800", Run("show Inf2"));
		Assert.Contains("NG / 参战队员的合计CP请控制在限制内", Run("click BtnTop"));
		Run("ok");
		Run("mouse 3,2");
		Run("mouse Gomi");
		Assert.Contains("合计CP400", Run("show Inf2"));
		Quest(2);                                              // Lv cap 8 (9 placed), only column 3 active
		Assert.Contains("NG / 参战队员的合计Lv请控制在限制内", Run("click BtnTop"));
		Run("ok");
		Run("mouse 3,2");
		Run("mouse 4,2");                                      // onto a resting tile: not counted
		Assert.Contains("合计Lv5", Run("show Inf2"));
		Quest(3);                                              // one of a kind
		Assert.Contains("NG / 同种类的只能派遣1名参战", Run("click BtnTop"));
		Run("ok");
		Run("mouse 3,1");
		Run("mouse Gomi");
		Assert.DoesNotContain("alert", Run("click BtnTop"));
		Run("wait 2");
		Assert.Contains("回合 1", Run("show InfTurn"));
	}

	[Fact]
	public void ATurnOffersMovesSkillsRefusalsPassAutoAndEscape() {
		StartWithDragon();
		EngineHost.Seed = 1;                                   // the enemy's tile is rolled: one where it stands out of reach
		Stage(0, 0);
		Run("click BtnTop");
		Run("wait 2");
		string b = Run("show");
		Assert.Contains("4,0*[]", b);                          // moves on its own half only
		Assert.Contains("2,0 []", b);
		Assert.Contains("[button] 跳过", b);
		Run("click BtnAuto");                                  // the AI acts for this turn
		Run("wait 4");
		Assert.Contains("幼龙 使用 利爪", Msg());
		Assert.Contains("[E 小鬼 L1 4/18]", Run("show Main"));
		Run("toggle TglWaza0");
		b = Run("show Main");
		Assert.Contains("2,0*[]", b);
		Assert.Contains("3,1 []", b);
		Assert.Contains("== alert: 没有目标 / 选择范围内没有敌人", Run("mouse 2,0"));
		Run("ok");
		Run("toggle TglWaza1");
		Assert.Contains("== alert: MP不足", Run("mouse 2,2"));
		Run("ok");
		Run("toggle TglWaza1");                                // off again: back to moving
		Run("mouse 3,1");
		Run("wait 4");
		Assert.Contains("幼龙 进行移动", Msg());
		Assert.Contains("3,1 [P 幼龙", Run("show Main"));
		Run("click BtnPass");
		Run("wait 4");
		Assert.Contains("幼龙 跳过", Msg());
		Assert.Contains("将判定您为败北", Run("click BtnQuit"));
		Run("ok");
		Run("wait 3");
		Assert.Contains("RED军的胜利！", Msg());
		Assert.Equal(1, Save.areas[0][0].suuLose);
		Assert.Equal(0, Save.areas[0][0].suuWin);

		// a line skill over a challenge field whose rows end at a resting tile (challenge 3, round 2)
		Pal(0, 4, 1);                                          // a hawk: 疾风刃 hits a whole row
		Save.PlayQuest(3);
		Save.qround = 1;
		Save.SaveDt();
		Stage(0, -3);
		Run("click BtnTop");
		Run("wait 8");
		Run("toggle TglWaza1");
		Run("mouse 2,0");                                      // its row stops after this tile
		Run("wait 4");
		Assert.Contains("疾风鹰 使用 疾风刃", Msg());
	}

	[Fact]
	public void AutoPlaysBothSidesAndIsKept() {
		StartWithDragon();
		Stage(0, 0);
		Run("mouse 3,0");
		Run("mouse 5,0");                                      // out of reach: the AI steps toward the enemy
		Run("toggle TglAuto");
		Assert.True(Save.FlgAuto);
		Run("click BtnTop");
		Run("wait 2");
		Assert.StartsWith("Canvas/TxtMsg: 幼龙 进行移动", Msg());
		Assert.DoesNotContain("[button] 跳过", Run("show Canvas"));
		Run("wait 2");
		Assert.Contains("小鬼 使用", Msg());
		Run("wait 20");
		Assert.Contains("BLUE军的胜利！", Msg());
		Assert.Equal(1, Save.areas[0][0].suuWin);
		Restart();                                             // kept in the settings
		Stage(0, 1);
		Assert.Contains("[x] 自动", Run("show TglAuto"));
	}

	[Fact]
	public void APhysicalHitLosesTheDefenceAndADefeatGivesExpAndALevel() {
		StartWithDragon();
		Stage(0, 0);
		Run("click BtnTop");
		Run("wait 2");
		int row = Unit(1, 0).masY;
		Run("toggle TglWaza0");
		Run("mouse 2," + row);                                 // 10 + 6 - 2
		Run("wait 4");
		Assert.Contains("[E 小鬼 L1 4/18]", Run("show Main"));
		Run("toggle TglWaza0");
		Run("mouse 2," + row);
		Run("wait 3");
		string m = Msg();
		Assert.Contains("小鬼 被打倒了", m);
		Assert.Contains("幼龙 109EXP到手", m);                 // 1 * 100 / 1 + (18 - 15) * 3
		Assert.Contains("幼龙 已升到 2 级了！", m);
		Assert.Equal(2, Save.pals[0].lv);
		Assert.Equal(9, Save.pals[0].ex);
	}

	[Fact]
	public void AilmentsStartByChanceTickEndAndTheOpposingElementCures() {
		StartWithDragon();
		Save.pals[0].lv = 4;
		Save.areas[0][0].suuWin = 3;                           // the goblin at LV 4 too
		Stage(0, 0);
		Run("click BtnTop");
		Run("wait 2");
		Chara dragon = Unit(0, 0), goblin = Unit(1, 0);
		goblin.SickStart(Data.SICK.ice, dragon);
		dragon.SickStart(Data.SICK.doku, goblin);
		EngineHost.Seed = 1;                                   // the next roll is 24: under the burn's 30 %
		Run("toggle TglWaza1");
		Run("mouse 2," + goblin.masY);
		Assert.Equal(36 - 27, goblin.hp);                      // fire breath: no defence
		Assert.False(goblin.IsSick(Data.SICK.ice));
		Assert.True(goblin.IsSick(Data.SICK.fire));
		Run("wait 4");                                         // the goblin's turn: burn 3 + 4
		Assert.Equal(2, goblin.hp);
		string m = Msg();
		Assert.Contains("小鬼  解除冰冻", m);
		Assert.Contains("小鬼 は 被火焰包围", m);
		Assert.Contains("小鬼 被火焰包围", m);
		Run("wait 2");
		Assert.Contains("幼龙 中毒了", Msg());                  // the dragon's turn: poison
		Run("click BtnPass");
		Run("wait 3");
		Assert.Contains("小鬼  熄灭火焰", Msg());
		Assert.False(goblin.IsSick(Data.SICK.fire));
		Assert.Equal(2, goblin.hp);

		Save.InitHps();
		Stage(9, 0);                                           // the same element: fire lizards in column 2 take no damage
		Run("click BtnTop");
		Run("wait 2");
		Run("toggle TglWaza1");
		Run("mouse 2,0");
		Run("wait 3");
		Assert.Contains("幼龙 使用 火焰吐息", Msg());
		Assert.True(Unit(1, 0).hp == 32 && Unit(1, 1).hp == 32);
	}
}
