using System;
using System.Reflection;
using UnityEngine;
using Xunit;

// Camp jobs 1-6 (start messages, units tab, summon, release, teams, slot by ad), played through the Camp scene.
public class CampUnitJobsTests : GameTest {

	string Units() { Run("toggle Canvas/Tabs/TglUnit"); return Run("show Canvas/TabUnit"); }

	// Job 1: the start messages in their order, each once.
	[Fact]
	public void StartMessagesComeInOrderEachOnce() {
		SavePlayer(() => { foreach (int f in new[] { 14, 16, 18 }) Save.flgs[f] = false; });
		Pal(0, 20, 4, 0);                                              // research needs its material at LV MAX
		Know(0);                                                       // 2 kinds, 1 unit: the first-slot tip
		Save.AddItm(5, 1); Save.AddItm(14, 1);                         // the dragon's research material, the tribe's item
		Save.survs[1] = Save.survs[2] = 1;                             // two survival titles and the elixir bonus
		Save.areas[0][Data.GetSuuStg(0) - 1].suuWin = 3;              // challenges 0-2 appear
		Save.SaveDt();

		string s = Start();
		Assert.Contains("获得称号 / 称号№161获得「洞窟的霸者」！", s);
		Assert.DoesNotContain("№166", s);
		Assert.Contains("称号№166获得「草原的霸者」！", Run("ok"));
		Assert.Contains("出现挑战 / 出现了新的挑战！", Run("ok"));
		Run("ok");                                                     // check now
		Assert.Contains("TglQuest [x] 挑战", Run("show Canvas/TabBtl/Tabs"));
		Assert.True(Save.StsQuestOk(0));

		Assert.Contains("== alert: 队员追加", Restart());
		Assert.Contains("== alert: 可以研究！", Run("ok"));
		Assert.Contains("== alert: 特别报酬", Run("ok"));
		Assert.Equal(5, Save.SuuItm0(25));
		Assert.DoesNotContain("==", Run("ok"));                         // the bonus ends the chain
		Assert.DoesNotContain("==", Restart());
		Assert.Equal(5, Save.SuuItm0(25));
	}

	// Job 2: the filters, the selected unit's stats and skills, the add-slot row.
	[Fact]
	public void UnitsTabFiltersAndShowsTheSelectedUnit() {
		SavePlayer(() => {
			Save.IncDeck();
			Pal(0, 20, 1, 0, 1); Pal(1, 0, 2); Pal(3, 3, 4, 1);
			Save.SuuStock = 5; Save.SuuStockCanAdd = 2;
		});
		Start();
		string all = Units();
		Assert.Contains("[cell 0, selected] 幼龙 | LV 1 | 队伍1,2", all);
		Assert.Contains("[cell 1] 小鬼 | LV 2\n", all);
		Assert.Contains("[cell 4] 空位 | 可以召唤", all);
		Assert.Contains("[cell 5] 增加空位 | 剩余2个", all);
		Assert.Contains("Sts/TxtNm: 幼龙", all);
		Assert.Contains("TglWaza1 [ ] 火焰吐息 (off)", all);

		Run("toggle Canvas/TabUnit/MenuTgl/Tgls/等待中");
		string wait = Run("show Canvas/TabUnit/UnitTable");
		Assert.Contains("[cell 0, selected] 小鬼", wait);
		Assert.DoesNotContain("[cell 1]", wait);
		Run("toggle Canvas/TabUnit/MenuTgl/Tgls/队伍2");
		string team = Run("show Canvas/TabUnit/UnitTable");
		Assert.Contains("[cell 1] 灰狼 | LV MAX | 队伍2", team);
		Assert.DoesNotContain("小鬼", team);
		Run("toggle Canvas/TabUnit/MenuTgl/Tgls/全部");
		Run("toggle Canvas/TabUnit/MenuLv/Tgls/MAX");
		string max = Run("show Canvas/TabUnit");
		Assert.Contains("[cell 0, selected] 灰狼", max);
		Assert.DoesNotContain("[cell 1]", max);
		Assert.Contains("Sts/Detail/TxtLv: MAX", max);
		Assert.Contains("TglWaza1 [ ] 碎骨咬", max);
	}

	// Job 3: summon into the empty slot from the catalogue, team 1 offered; a summon over the CP held is refused.
	[Fact]
	public void SummonSpendsCpFillsTheSlotAndOffersTeam1() {
		Start();
		Run("ok");
		Run("ok");
		int cp = Save.Capital;
		Run("click Canvas/TabUnit/Btn2");
		Assert.Contains("[cell 0, selected] 幼龙 | CP  200", Run("show PopupZknTableView/Panel/Table"));
		Assert.Contains("幼龙需要消耗 ⏎ 200CP", Run("click PopupZknTableView/Btns/Btn"));
		Assert.Contains("确认 / 将召唤到的队员放入队伍1中 [OK]", Run("ok"));
		Assert.Equal(cp - 200, Save.Capital);
		Assert.Equal(20, Save.pals[0].kind);
		Assert.Contains("准备OK", Run("ok"));
		Assert.True(Save.pals[0].IsDeck(0));
		Assert.Contains("[cell 0, selected] 幼龙 | LV 1 | 队伍1", Run("show Canvas/TabUnit/UnitTable"));

		// later summons ask for team 1 (declined here); a summon over the CP held is refused
		Run("ok");
		Save.Capital = 250;
		Know(3);
		Run("cell Canvas/TabUnit/UnitTable 1");
		Run("click Canvas/TabUnit/Btn2");
		Run("click PopupZknTableView/Btns/Btn");                    // 灰狼 150, first by CP
		Assert.Contains("是否要将召唤到的队员放入队伍1中？ [不] [是的]", Run("ok"));
		Run("cancel");
		Run("ok");                                                  // the tutorial's 准备OK until the first win
		Assert.Equal(100, Save.Capital);
		Assert.False(Save.pals[1].IsDeck(0));
		Run("cell Canvas/TabUnit/UnitTable 2");
		Run("click Canvas/TabUnit/Btn2");
		Run("cell PopupZknTableView/Panel/Table 1");
		Run("click PopupZknTableView/Btns/Btn");                    // 幼龙 200
		Assert.Contains("已不能召唤 / CP不足", Run("ok"));
		Assert.Null(Save.pals[2]);
		Assert.Equal(100, Save.Capital);
	}

	// Job 4: release refunds by level and leaves every team; the last unit is kept under 1000 CP.
	[Fact]
	public void ReleaseRefundsLeavesTeamsAndKeepsTheLast() {
		SavePlayer(() => {
			Save.IncDeck();
			Pal(0, 20, 1, 0); Pal(1, 0, 2, 0, 1);
			Save.Capital = 800;
		});
		Start();
		Units();
		Run("cell Canvas/TabUnit/UnitTable 1");
		Assert.Contains("小鬼舍弃 。您确定吗？※LV2可返还cp为40%既48", Run("click Canvas/TabUnit/Btn"));
		Run("ok");
		Assert.Equal(848, Save.Capital);
		Assert.Null(Save.pals[1]);
		Assert.Equal(1, Save.GetSuuOfDeck(0));
		Assert.Equal(0, Save.GetSuuOfDeck(1));
		Assert.Contains("[cell 1, selected] 空位 | 可以召唤", Run("show Canvas/TabUnit/UnitTable"));

		Run("cell Canvas/TabUnit/UnitTable 0");
		Assert.Contains("※LV1可返还cp为30%既60 ", Run("click Canvas/TabUnit/Btn"));
		Assert.Contains("无法舍弃！", Run("ok"));                      // 848 + 60 < 1000
		Assert.NotNull(Save.pals[0]);
		Assert.Equal(848, Save.Capital);
	}

	// Job 5: a row per team, join and leave, a full team refuses.
	[Fact]
	public void TeamsJoinLeaveAndAFullOneRefuses() {
		SavePlayer(() => {
			Save.IncDeck();
			for (int i = 0; i < 10; i++) Pal(i, i, 1);
			for (int i = 0; i < 8; i++) Save.DeckOn(0, i);
			Save.SuuStock = 10;
		});
		Start();
		Units();
		Run("cell Canvas/TabUnit/UnitTable 8");
		Run("toggle Canvas/TabUnit/MenuDeck/Row(Clone)#0/Tgl");
		Assert.True(Save.pals[8].IsDeck(0));
		Run("cell Canvas/TabUnit/UnitTable 9");
		string rows = Run("show Canvas/TabUnit/MenuDeck");
		Assert.Contains("Row(Clone)#0/Tgl [ ] 满员 (off)", rows);
		Assert.Contains("Row(Clone)#0/Txt: 队伍1 (9/9)", rows);
		Assert.Contains("Row(Clone)#1/Tgl [ ] 加入", rows);
		Assert.Contains("not clickable", Run("toggle Canvas/TabUnit/MenuDeck/Row(Clone)#0/Tgl"));
		Run("toggle Canvas/TabUnit/MenuDeck/Row(Clone)#1/Tgl");
		Assert.True(Save.pals[9].IsDeck(1));
		Assert.Contains("[cell 9, selected] 弓手 | LV 1 | 队伍2", Run("show Canvas/TabUnit/UnitTable"));
		Run("cell Canvas/TabUnit/UnitTable 0");
		Run("toggle Canvas/TabUnit/MenuDeck/Row(Clone)#0/Tgl");
		Assert.False(Save.pals[0].IsDeck(0));
		Assert.Equal(8, Save.GetSuuOfDeck(0));
	}

	// Job 6: a rewarded ad adds a slot, up to the slots the stages allowed.
	[Fact]
	public void AddSlotByAdUpToTheCap() {
		SavePlayer(() => {
			Pal(0, 20, 1, 0);
			Save.SuuStockCanAdd = 2; Save.SuuStockAdded = 1;
		});
		Start();
		Assert.Contains("[cell 3] 增加空位 | 剩余1个", Units());
		Run("cell Canvas/TabUnit/UnitTable 3");
		Assert.Contains("增加空位 / 观看完免费动画", Run("click Canvas/TabUnit/Btn2"));
		string ad = Run("ok") + Run("wait 3");
		Assert.Contains("AdMob: showing rewarded ad", ad);
		Assert.Contains("恭喜您！ / 队员空位增加一个", ad);
		Assert.Equal(4, Save.SuuStock);
		Assert.Equal(2, Save.SuuStockAdded);
		string list = Run("show Canvas/TabUnit/UnitTable");
		Assert.Contains("[cell 3, selected] 空位 | 可以召唤", list);
		Assert.DoesNotContain("增加空位", list);
	}

	// Time passing for the ad and backup gaps: CampUnit's recorded times moved back.
	static void Pass(long seconds) {
		foreach (var name in new[] { "_tmLastInters", "_tmLastBackup" }) {
			var f = typeof(CampUnit).GetField(name, BindingFlags.NonPublic | BindingFlags.Static);
			f.SetValue(null, (long)f.GetValue(null) - seconds);
		}
	}

	// Job 1's timed parts: the survey at start; the interstitial only after its growing gap; the cloud-save prompt
	// after 20 minutes instead of the ad, put off for good by "later" then "don't ask".
	[Fact]
	public void SurveyThenAdsAfterTheirGapThenTheBackupPrompt() {
		SavePlayer(() => {
			Save.flgs[1] = Save.flgs[15] = false;
			for (int i = 0; i < 9; i++) Pal(i, i, 1, 0);
			Save.SuuStock = 9;
		});
		Assert.Contains("问卷调查", Start());
		Run("cancel");
		Run("cancel");
		Run("ok");
		Assert.True(Save.flgs[1]);
		Func<string> toBattleAndBack = () => {
			Run("toggle Canvas/Tabs/TglBtl");
			Run("click TabBtl/Stages/Btn");
			Run("click BtnBottom");
			return Run("ok") + Run("wait 3");
		};
		Assert.DoesNotContain("AdMob", toBattleAndBack());
		Pass(300);
		Assert.Contains("AdMob: showing interstitial ad", toBattleAndBack());
		Pass(320);
		Assert.DoesNotContain("AdMob", toBattleAndBack());           // the gap is now 600 s from the last ad
		Pass(580);
		string back = toBattleAndBack();
		Assert.Contains("确认保存到云端", back);
		Assert.DoesNotContain("AdMob", back);
		Assert.Contains("之后是否再确认这个信息？", Run("cancel"));
		Run("cancel");
		Assert.True(Save.flgs[15]);
		Assert.Contains("AdMob: showing interstitial ad", toBattleAndBack());
		// an interstitial that cannot be shown, a rewarded ad still playing, leaves the camp usable
		Pass(900);
		Run("toggle Canvas/Tabs/TglBtl");
		Run("click TabBtl/Stages/Btn");
		Run("click BtnBottom");
		AdMobManager.DisplayReward(null);
		Assert.DoesNotContain("showing interstitial", Run("ok") + Run("wait 3"));
		Assert.DoesNotContain("behind Loading", Run("toggle Canvas/Tabs/TglUnit"));
	}
}
