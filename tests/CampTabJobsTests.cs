/*
 * Drives the camp scene through the host's text commands and checks both the printed UI and the
 * static Save state: the battle and challenge tabs, the encyclopedia and research, items, titles,
 * options, links and quitting, deleting all data, and the save files. Each test builds a profile
 * with Prepare, which hands SavePlayer a kind-20 unit in team 1 plus an optional edit of Save,
 * then opens the camp with Start. Restart relaunches on the same data folder, so the values it
 * checks are the ones read back from the save files. Show, Has, Cells and Firsts parse the shown
 * text, and Saved names the save files present.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The camp's tabs, settings, deleting all, links and quitting, and the save, through the host's Camp scene.
public class CampTabJobsTests : GameTest {

	// A saved player with a dragon of level lv in team 1.
	void Prepare(Action set = null, int lv = 1) => SavePlayer(() => { Pal(0, 20, lv, 0); set?.Invoke(); });

	/// <summary>
	/// Null roots are skipped before asking each one for a Main component.
	/// </summary>
	static bool InBattle => EngineHost.SceneRoots.Any(r => r != null && r.GetComponent<Main>() != null);
	/// <summary>
	/// The command runs first, so the shown text already reflects what it did.
	/// </summary>
	string Show(string cmd, string path) => Run(cmd) + Run("show " + path);
	/// <summary>
	/// Each part only has to appear somewhere; their order is not checked.
	/// </summary>
	static void Has(string shown, params string[] parts) { foreach (var p in parts) Assert.Contains(p, shown); }
	/// <summary>
	/// Only lines holding "[cell" count as table rows, in the order they are printed.
	/// </summary>
	static string[] Cells(string shown) => shown.Split('\n').Where(l => l.Contains("[cell")).ToArray();
	// the first text of each row
	static string Firsts(string shown) => string.Join(",", Cells(shown).Select(l => l.Split("] ")[1].Split(" | ")[0]));

	[Fact]
	public void BattleTabShowsAreasStagesAndRewardsAndStartsAtThePickedLevel() {
		// Team 1 is emptied by DeckOff(0) so the start can be refused later, and areas 1 and 2 are
		// opened with some stages won to give a maxed row, a selected row at LV 1 and a locked
		// "???" row.
		Prepare(() => {
			Save.DeckOff(0);
			Save.activeAreas[1] = Save.activeAreas[2] = true;
			Save.areas[0][0].suuWin = 4;
			Save.areas[0][1].suuWin = 1;
			for (int i = 0; i < 3; i++) Save.areas[1][i].suuWin = 1;
		});
		Start();
		Has(Show("toggle TglBtl", "TabBtl"), "[x] 练习场", "[ ] 洞窟\n", "[ ] 草原 [New!]", "#3 [ ] ？？？ (off)",
			"[cell 0] 关卡1 | LV MAX | ★", "[cell 2, selected] 关卡3 | LV 1", "[cell 3] ???");
		Has(Show("cell StgTable 3", "Stages/Btn"), "is not shown");
		Has(Show("cell StgTable 1", "Stages/InfStgs"), "TxtVal: 50", "TxtHead: 队员空位1个", "TxtVal: 完成");
		Has(Show("cell StgTable 0", "Stages/MenuLv"), "[x] LV MAX");
		// every stage of the cave won: its survival row is last
		Has(Show("toggle 洞窟", "StgTable"), "[cell 3, selected] 化险为夷 | 最高记录 | 无");
		// four wins on the cave's first stage open its survival row too, with its third stage still locked
		Save.areas[1][0].suuWin = 4;
		// MakeSuuStgClr is called after editing suuWin directly, before the tab is drawn again.
		Save.areas[1][1].suuWin = Save.areas[1][2].suuWin = 0;
		Save.MakeSuuStgClr();
		// Toggling the other area and back redraws the cave's table with the edited wins.
		Run("toggle 练习场");
		Has(Show("toggle 洞窟", "StgTable"), "[cell 2, selected] ???");
		Has(Show("cell StgTable 3", "Stages"), "TxtVal: 无", "Stages/Btn [button] 战斗开始");
		Run("toggle 练习场");
		Run("cell StgTable 0");
		Run("toggle LV 2");
		// The start is refused while team 1 is empty; DeckOn(0, 0) puts the unit back so the next
		// click enters the battle.
		Has(Run("click Stages/Btn"), "== alert: NG / 请先将队员放入甲板 [OK]");
		Run("ok");
		Assert.False(InBattle);
		Save.DeckOn(0, 0);
		Run("click Stages/Btn");
		Assert.True(InBattle);
		// Area 0, stage 0 and level 2 come from the cell and the LV toggle picked above.
		Assert.Equal((0, 0, 2), (Main._area, Main._noStg, Main._lv));
		Has(Run("show InfArea"), "关卡1 / 4　LV 2");
	}

	[Fact]
	public void ChallengeTabFiltersWarnsOfTheLvCapAndReplaysAWonOne() {
		// Four challenges out; 2 and 3 played and won, 3 replayed.
		Prepare(() => {
			// challenges 1, 2 out and new, 3 (Lv cap) won once, 4 won and out again
			for (int q = 0; q < 4; q++) Save.HasseiQuest(q);
			foreach (int q in new[] { 2, 3 }) { Save.PlayQuest(q); Save.WinQuest(q); }
			Save.ReplayQuest(3);
			// With qno at -1 no challenge is running, so the camp does not resume one on start.
			Save.qno = -1;
		});
		Start();
		Has(Show("toggle TglBtl", "TabBtl/Tabs"), "挑战 [New!]");
		Run("toggle TabBtl/Tabs/TglQuest");
		// Toggles a filter and returns the first text of each shown row, for example "No.1,No.2".
		string Rows(string filter) => Firsts(Show("toggle " + filter, "QuestTable"));
		Assert.Equal("No.1,No.2", Rows("New!"));
		Assert.Equal("No.1,No.2", Rows("未完成"));
		Assert.Equal("No.3", Rows("完成"));
		Assert.Equal("No.4", Rows("重新开始"));
		Assert.Equal("No.1,No.2,No.3,No.4", Rows("全部"));
		// Cell 2 is the third row, No.3, because cells count from zero.
		Has(Show("cell QuestTable 2", "TabBtl/Quest"), "No.3 | 新兵试炼 | 通关！", "合计Lv8 以下",
			"InfStg0/TxtVal: 1", "InfStg1/TxtVal: 200", "Quest/Btn [button] 重来");

		Has(Run("click TabBtl/Quest/Btn"), "== alert: 确认 / 这个任务中参加的队员不会获得经验值，请问确认吗 [不] [是的]");
		Run("cancel");
		Assert.False(InBattle);
		Run("click TabBtl/Quest/Btn");
		Run("ok");
		Assert.True(InBattle);
		// The -3 stage number is the one a challenge is entered with, and qno holds the zero-based
		// challenge index.
		Assert.Equal((-3, 2), (Main._noStg, Save.qno));
		Save.Quest q2 = Save.quests[2];
		Assert.Equal((Save.QSTS.start, 2, 2, 1), (q2.sts, q2.suuHassei, q2.suu, q2.suuClr));
		Has(Run("show InfArea"), "挑战No.3");
	}

	[Fact]
	public void EncyclopediaListsFiltersSortsAndShowsADiscoveredMonster() {
		// the ice dragon's recipe (a level-4 dragon and one star sand) met; the dragon tribe's scale held
		Prepare(() => { Save.AddItm(5, 1); Save.AddItm(14, 0); Save.IncSuuReki(20, 0); Save.IncSuuReki(20, 2); Save.IncSuuReki(20, 2); }, 4);
		Start();
		string all = Show("toggle TglZkn", "TabZkn");
		Has(all, "KeitouInf/TxtHead: 全系统", "TxtSuu: 1 / 27 种", "[cell 11] 研究OK！ | ？？？？？ | No.12 | 龙系");
		// the tribes not met yet are hidden "？？？" entries that keep the dragons' toggle the fourth
		Assert.Equal(new[] { "全系统", "龙" }, all.Split('\n').Where(l => l.Contains("MenuKei/Tgls")).Select(l => l.Split("] ")[1]));

		Has(Show("cell ZknTable 8", "TabZkn"), "Sts/TxtNm: 幼龙", "TglWaza0 [ ] 利爪", "Reki0/TxtVal: 1", "Reki2/TxtVal: 2",
			"TabZkn/Btn [button] 研究");

		// Tgl(Clone)#3 is the fourth toggle, counting from zero, which is the dragons'.
		string kei = Show("toggle TabZkn/MenuKei/Tgls/Tgl(Clone)#3", "TabZkn");
		Has(kei, "TxtSuu: 1 / 4 种");
		Assert.Equal(4, Cells(kei).Length);
		// Toggling the same sort twice flips its order: No.10 first, then No.12 first.
		Has(Cells(Show("toggle 最大HP", "ZknTable"))[0], "No.10");
		Has(Cells(Show("toggle 最大HP", "ZknTable"))[0], "No.12");
		// The second toggle leaves the static _sort at -4.
		Assert.Equal(-4, CampZkn._sort);

		Assert.Equal("幼龙", Firsts(Show("toggle 可以召唤", "ZknTable")));
		Assert.Single(Cells(Show("toggle 可以研究", "ZknTable")));
		Assert.Single(Cells(Show("toggle 研究OK", "ZknTable")));
	}

	/// <summary>
	/// Needs the camp already started; selects the row at cell 11 and returns the research popup's
	/// text.
	/// </summary>
	string OpenResearch() {
		Run("toggle TglZkn");
		Run("cell ZknTable 11");
		return Show("click TabZkn/Btn", "PopupKenkyuu");
	}

	[Fact]
	public void ResearchSpendsTheMaterialsAndDiscoversTheMonster() {
		// Item 5 is added with a count of 0, so the recipe is short of material and research stays
		// off.
		Prepare(() => { Save.AddItm(14, 0); Save.AddItm(5, 0); }, 4);
		Has(Start() + OpenResearch(), "[cell 0, selected] 幼龙 | No.9", "持有量：0 | 星之砂", "BtnGo [button, off] 不可研究");
		Run("click PopupKenkyuu/Btns/返回");
		Chara dragon = Save.pals[0];
		// Emptying slot 0 shows the needed unit as missing; the dragon is put back right after.
		Save.pals[0] = null;
		Has(OpenResearch(), "召喚必要 | 幼龙", "BtnGo [button, off] 不可研究");
		Run("click PopupKenkyuu/Btns/返回");
		Save.pals[0] = dragon;
		Save.AddItm(5, 1);

		Has(Show("toggle TglItm", "TabItm"), "星之砂 | 1 个持有");
		Has(OpenResearch(), "TableMoto0/Content/Cell(Clone) [cell 0, selected] 幼龙 | No.9",
			"TableMoto1/Content/Cell(Clone) [cell 0, selected] 持有量：1 | 星之砂", "BtnGo [button] 开始研究");
		Has(Run("click 开始研究"), "※消耗１个道具 [否] [是]");
		Has(Run("ok"), "== alert: 研究成功！ / 冰霜龙现在可进行召唤了 [OK]");
		// After research, monster 7 is summonable, the dragon is back at level 1 and the star sand
		// count is 0.
		Assert.Equal((1, 1, 0), (Save.GetRekiChr(7).asrt, Save.pals[0].lv, Save.SuuItm0(5)));
		Has(Show("ok", "PopupKenkyuu"), "CellResult [cell 0] 无需研究 | 冰霜龙", "Lv不足 | 幼龙", "BtnGo [button, off] 不可研究");

		Has(Show("click PopupKenkyuu/Btns/返回", "ZknTable"), "[cell 11] 冰霜龙 | No.12");
		Has(Show("toggle TglUnit", "UnitTable"), "[cell 0, selected] 幼龙 | LV 1");
		Run("cell UnitTable 1");
		Has(Show("click TabUnit/Btn2", "PopupZknTableView"), "[cell 1] 冰霜龙 | CP  330");
		Run("click PopupZknTableView/Btns/BtnOk");
		Has(Show("toggle TglItm", "TabItm"), "星之砂 | 0 个持有");
	}

	[Fact]
	public void ItemsListShowsHeldCountsAndUndiscoveredOnesBlack() {
		Prepare(() => { Save.AddItm(5, 3); Save.AddItm(14, 0); });
		Start();
		string[] rows = Cells(Show("toggle TglItm", "TabItm"));
		Assert.Equal(12, rows.Length);
		Has(rows[0], "No.1 | 未发现");
		Has(rows[2], "No.3 | 龙之鳞 | 0 个持有");
		Has(rows[10], "No.11 | 星之砂 | 3 个持有");
		// The cell's private img field is read by reflection; ordering by DataIndex lines colours
		// up with rows, so index 0 is item No.1.
		var img = typeof(ItmTableViewCell).GetField("img", BindingFlags.NonPublic | BindingFlags.Instance);
		var cols = EngineHost.SceneRoots.SelectMany(r => r.GetComponentsInChildren<ItmTableViewCell>()).OrderBy(c => c.DataIndex)
			.Select(c => ((Image)img.GetValue(c)).color).ToArray();
		Assert.Equal((Color.black, Color.white, Color.white), (cols[0], cols[2], cols[10]));
	}

	[Fact]
	public void TitlesShowTheEarnedCountByCategoryAndTheirDescriptions() {
		Prepare(() => {
			for (int i = 0; i < 4; i++) Save.areas[0][i].suuWin = 4;
			// Challenges are issued in setup so their prompt does not open over the titles tab.
			for (int q = 0; q < 3; q++) Save.HasseiQuest(q);    // their prompt already seen
		});
		Start();
		string sg = Show("toggle TglSg", "TabSg");
		Has(sg, "InfHead/TxtHead: 4 / 220", "InfHead/TxtVal: 1%", "[cell 0, selected] No.1 | 练习生", "TxtEx: 练习场区域所有关卡的Lv1 通关",
			"[cell 4] No.5 | ？？？？？");
		Has(Show("cell SgTable 4", "TabSg/TxtEx"), "TxtEx: 该称号暂时未获得");
		sg = Show("toggle TabSg/MenuSg/Tgls/Tgl(Clone)#2", "SgTable");
		Assert.Equal(11, Cells(sg).Length);
		Has(sg, "[cell 0] No.50 | ？？？？？");
		Has(Show("toggle 只显示已获得", "SgTable"), "is not shown");
		Assert.Equal("No.1,No.2,No.3,No.4", Firsts(Show("toggle 全部", "SgTable")));
	}

	[Fact]
	public void SettingsAreKeptAcrossARestartAndEndAndSupportShowOnlyOnAndroid() {
		Prepare();
		Start();
		string opt = Show("click BtnOption", "Option");
		Has(opt, "SlideBgm [slider 0.5]");
		// On the default platform the end and support buttons are not shown.
		Assert.DoesNotContain("BtnEnd", opt);
		Assert.DoesNotContain("BtnSupport", opt);
		Run("slide Option/SlideBgm 0.2");
		Run("slide Option/SlideSe 0.3");
		Run("slide Option/SlideSpd 0.9");
		Run("toggle Option/TglAnm");
		Assert.Equal((0.2f, 0.3f, 0.9f, false), (Save.VolBgm, Save.VolSe, Save.SpdBtl, Save.AriAnmWaza));

		// The sliders and toggle are read back after the restart, and the Sounds log shows the
		// camp music playing at the saved 0.2.
		Restart("Android");
		Assert.Contains("play bgm_camp 0.2", EngineHost.Sounds);
		Has(Show("click BtnOption", "Option"), "SlideBgm [slider 0.2]", "SlideSe [slider 0.3]", "SlideSpd [slider 0.9]",
			"TglAnm [ ] 技能动画", "BtnEnd [button] 结束游戏", "BtnSupport [button] 客服支援");
		Assert.Contains("oneshot se_on 0.3", EngineHost.Sounds);
	}

	[Fact]
	public void LinksOpenTheirAddressesAndAndroidAsksBeforeQuitting() {
		Prepare(() => {
			// Nine met monsters and six units make the survey prompt open on start.
			Save.flgs[1] = false;    // the survey is due: more than 5 units and 8 monsters met
			for (int k = 0; k < 9; k++) Save.SetRekiChr(k, new Save.RekiChara(1));
			for (int p = 1; p < 6; p++) { Save.pals[p] = new Chara(); Save.pals[p].Init(p, 1, 0, -1, -1, 0); }
		});
		Has(Start("Android"), "== alert: 问卷调查");
		Has(Run("ok"), "[之后再说] [会评论]");
		Has(Run("ok"), "** Application.OpenURL " + Data.URL_MARKET);
		Run("click BtnOption");
		Has(Run("click Option/BtnSupport"), "** Application.OpenURL " + Data.URL_SUPPORT);
		Has(Run("click Option/BtnEnd"), "== alert: 确认 / 要退出游戏吗？ [否] [是]");
		Run("cancel");
		// Cancelling leaves no quit requested; a first Escape opens the same dialog and a second
		// one closes it.
		Assert.False(_game.QuitRequested);
		Has(Run("key Escape"), "== alert: 确认 / 要退出游戏吗？ [否] [是]");
		Assert.DoesNotContain("== alert", Run("key Escape"));
		Has(Run("ok"), "** Application.Quit");
	}

	[Fact]
	public void DeletingAllDataStartsANewProfile() {
		Prepare(() => { Save.activeAreas[1] = true; Save.AddItm(5, 3); });
		Start();
		Run("click BtnOption");
		Has(Run("click Option/BtnAllDelete"), "== alert: 从最初开始 / 至今为止的数据将被删除，请问确认吗 [不] [是的]");
		Run("cancel");
		Assert.NotNull(Save.pals[0]);
		Run("click Option/BtnAllDelete");
		Has(Run("ok"), "== alert: 欢迎 / 欢迎来到召唤士们的战场！ [OK]");
		Assert.Equal((null, false, -1), (Save.pals[0], Save.activeAreas[1], Save.SuuItm0(5)));
		Has(Run("show UnitTable"), "[cell 0, selected] 空位 | 可以召唤");
		// A unit put into memory must be gone after the restart, so the empty slot is shown to
		// come from the file.
		Save.pals[0] = new Chara();    // read back from the file, not kept from memory
		Has(Restart(), "== alert: 欢迎");
		Assert.Null(Save.pals[0]);
	}

	/// <summary>
	/// Only files count, so a directory named "bin1" never shows up here.
	/// </summary>
	string Saved() => string.Join(",", Directory.GetFiles(_dir, "bin*").Select(Path.GetFileName));

	[Fact]
	public void EachChangeIsSavedInTheOtherFileAndAFailedSaveIsReportedOnce() {
		Prepare();
		Start();
		// The first save goes to bin1; the next change is written to "bin" and sets sf_svd to 0.
		Assert.Equal("bin1", Saved());
		Run("click MenuDeck/Row/Tgl");    // out of team 1
		Assert.Equal(("bin", 0), (Saved(), PlayerPrefs.GetInt("sf_svd")));
		Save.DeckOn(0, 0);
		// DeckOn only changes memory, so the restart reads the empty team from the file.
		Restart();
		Assert.Equal(0, Save.GetSuuOfDeck(0));

		// A directory named bin1 makes the next save to that name fail, leaving "bin" as the
		// latest file.
		Directory.CreateDirectory(Path.Combine(_dir, "bin1"));    // the next save can't be written
		Has(Run("click MenuDeck/Row/Tgl"), "== alert: 保存错误 / 无法保存 ⏎ 请确认手机是否有足够内存");
		Assert.Equal(("bin", 0), (Saved(), PlayerPrefs.GetInt("sf_svd")));
		Run("cancel");
		// Once cancelled, the error is not shown again while waiting.
		Assert.DoesNotContain("alert", Run("wait 2"));
		Run("click MenuDeck/Row/Tgl");
		Has(Run("ok"), "** Application.OpenURL mailto:" + Data.MAIL_SUPPORT);
		Save.DeckOn(0, 0);
		// The restart reads the last save that was written, where team 1 is empty.
		Restart();
		Assert.Equal(0, Save.GetSuuOfDeck(0));    // the last save written
	}

	[Fact]
	public void TheBattleSpeedSetShortensTheBattle() {
		Prepare();
		Start();
		Run("click BtnOption");
		// A speed of 1 lets the battle end within the two-second wait.
		Run("slide Option/SlideSpd 1");
		Run("click Option/BtnClose");
		Run("toggle TglBtl");
		Run("click Stages/Btn");
		Run("toggle TglAuto");
		// at the default speed this fight takes about ten seconds
		Has(Run("click BtnTop") + Run("wait 2"), "== alert: 胜利！");
	}
}
