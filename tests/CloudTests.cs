using System;
using System.IO;
using Xunit;

// Cloud save and load by ID (settings → 云端保存 → PopupNetSave → Camp.NetSave/NetLoad → the server stand-in), and the
// ranking (settings → 排行榜 → Camp.RestoreAll → the leaderboards).
public class CloudTests : GameTest {
	readonly CloudSaveServer _cloud = new CloudSaveServer();
	readonly string _dir2 = Path.Combine(Path.GetTempPath(), "host-test-" + Guid.NewGuid().ToString("N"));

	// Each run reaches this test's server (--server), kept between runs.
	public CloudTests() { _server = _cloud.Url; }

	void OpenNetSave() {
		Run("click Canvas/BtnOption");
		Run("click Canvas/Option/BtnNetSave");
	}

	string Load(string id) {
		Run("type PopupNetSave/Panel/InputID " + id);
		Run("click PopupNetSave/Panel/BtnLoad");
		return Run("ok");
	}

	[Fact]
	public void ASaveUploadedFromOneFolderLoadsByItsShownIdIntoAFreshOne() {
		Start();
		Run("ok");
		Run("ok");
		Run("toggle Canvas/Tabs/TglUnit");                      // (the tab shown last is kept across the process's runs)
		Run("click Canvas/TabUnit/Btn2");                       // a dragon into the empty slot, team 1
		Run("click PopupZknTableView/Btns/Btn");
		Run("ok");
		Run("ok");
		Run("ok");
		OpenNetSave();
		string id = Save.GetStrPswd();
		Assert.Contains("TxtID: ID:" + id, Run("show PopupNetSave"));
		Run("click PopupNetSave/Panel/BtnSave");
		Assert.Contains("== alert: 保存成功 / 已保存到云端 ⏎ 读取时请输入以下ID ⏎ " + id + " [OK]", Run("ok"));
		string mine = Profile();

		// a second run on a new folder: a new player, who loads that ID
		Restart(dir: _dir2);
		Run("ok");
		Run("ok");
		Assert.NotEqual(mine, Profile());
		OpenNetSave();
		Assert.Contains("== alert: 读取成功 / 已读取云端的存档 [OK]", Load(id));
		Run("ok");                                              // the camp starts again on the loaded profile
		Assert.Equal(mine, Profile());
		Assert.Contains("幼龙 | LV 1 | 队伍1", Run("show Canvas/TabUnit/UnitTable"));

		// kept as this folder's own save: a third run reads it back
		Restart(dir: _dir2);
		Assert.Equal(mine, Profile());
		Assert.Equal(id, Save.GetStrPswd());

		// a battle in an area the uploaded save has still locked, then that save loaded again: the camp opens on the
		// training ground
		Run("ok");
		Save.activeAreas[1] = true;
		Run("toggle Canvas/Tabs/TglBtl");
		Run("toggle 洞窟");
		Run("click TabBtl/Stages/Btn");
		Run("click BtnBottom");
		Run("ok");
		Run("ok");                                              // back in the camp: 准备OK
		OpenNetSave();
		Load(id);
		Run("ok");
		Assert.Contains("[x] 练习场", Run("show TabBtl/Stages/MenuArea"));
	}

	[Fact]
	public void AWrongIdIsRefusedAndAnUnreachableServerTellsWhy() {
		Start();
		Run("ok");
		Run("ok");
		string mine = Profile();
		OpenNetSave();
		Assert.Contains("== alert: 读取失败 / ID不正确 ⏎ 请确认后再输入 [OK]", Load("abc"));
		Run("ok");
		Assert.Contains("== alert: 读取失败 / ID不正确 ⏎ 请确认后再输入 [OK]", Load(Save.GetStrPswd().Substring(0, 9) + "!!!!!!!!!!!"));
		Run("ok");
		// well-formed but never uploaded (this player's own ID, not saved yet)
		Assert.Contains("== alert: 读取失败 / 没有这个ID的存档 [OK]", Load(Save.GetStrPswd()));
		Run("ok");
		Assert.Equal(mine, Profile());

		_cloud.Dispose();
		Run("click PopupNetSave/Panel/BtnSave");
		Assert.Contains("== alert: 保存失败 / 请确认信号状况之后，再试一次", Run("ok"));
		Run("ok");
		Assert.Contains("== alert: 读取失败 / 请确认信号状况之后，再试一次", Load(Save.GetStrPswd()));
		Assert.Equal(mine, Profile());
	}

	[Fact]
	public void TheRankingSendsThePendingRecordsClearsTheirFlagsAndDropsTheBadge() {
		Start();
		Run("ok");
		Run("ok");
		Save.survs[3] = 7;                                      // a new survival record in area 3, waiting
		Save.flgs[2 + 3] = true;
		Save.survs[0] = 4;                                      // area 0's record, already sent
		Save.flgs[17] = true;                                   // a new best CP, waiting
		Save.SaveDt();
		Run("click Canvas/BtnOption");
		Assert.Contains("排行榜 [New!]", Run("show Canvas/Option/BtnRanking"));

		string shown = Run("click Canvas/Option/BtnRanking");
		Assert.Contains("Leaderboard: " + Data.IDS_LB_SURV[3] + " 7\n", shown);
		Assert.Contains("Leaderboard: " + Camp.ID_LB_CP + " " + Save.MaxCapital + "\n", shown);
		Assert.DoesNotContain("Leaderboard: " + Data.IDS_LB_SURV[0] + " 4\n", shown);
		Assert.False(Save.flgs[5]);
		Assert.False(Save.flgs[17]);
		Assert.DoesNotContain("New!", Run("show Canvas/Option/BtnRanking"));
		Run("click Canvas/Option/BtnClose");
		Assert.DoesNotContain("New!", Run("show Canvas/BtnOption"));

		// the cleared flags were saved
		Restart();
		Assert.False(Save.flgs[5]);
		Assert.False(Save.flgs[17]);
		Assert.Equal(7, Save.survs[3]);
	}

	public override void Dispose() {
		base.Dispose();
		_cloud.Dispose();
		try { Directory.Delete(_dir2, true); } catch (IOException) { }
	}
}
