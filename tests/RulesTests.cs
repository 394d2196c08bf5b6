using System;
using System.IO;
using UnityEngine;
using Xunit;

// Rules the jobs rest on that need no scene, through the first commit's code.
[Collection("game")]
public class RulesTests {
	public RulesTests() { Data.Load(); }

	[Fact]
	public void TitlePositionsAndIdsRoundTripAndNameTheirBlock() {
		int n = Data.SuuSg();
		Assert.Equal(220, n);
		Assert.Equal(-1, Data.Srt2Sg(n));
		for (int i = 0; i < n; i++) Assert.Equal(i, Data.Sg2Srt(Data.Srt2Sg(i)));
		Assert.Equal(Data.SG_BTL_ALL, Data.Srt2Sg(48));
		Assert.Equal(Data.SG_COMP_ALL, Data.Srt2Sg(59));
		Assert.Equal(207, Data.Srt2Sg(67));
		Assert.Equal(-1, Data.Sg2Srt(999));
		Assert.Equal("召唤师之王", Data.SgNm(Data.SG_COMP_ALL));
		Assert.Equal(Data.AREA_NM[2] + "的霸者+2", Data.SgNm(407));
		Assert.Equal("无差别级的霸者+1", Data.SgNm(501));
		Assert.EndsWith("使者", Data.SgNm(207));
		Assert.EndsWith("杀手", Data.SgNm(307));
	}

	[Fact]
	public void TheIdShownToThePlayerGivesBackTheSaveKey() {
		Save.Init();
		string shown = Save.GetStrPswd();
		Assert.Equal(Save.PlayerPswd, Save.PswdFromStr(shown));
		Assert.Null(Save.PswdFromStr("short"));
		Assert.Null(Save.PswdFromStr(shown.Substring(0, 9) + "!!!!"));
		Assert.Null(Save.PswdFromStr(shown + "AAAA"));
	}

	[Fact]
	public void StatsGrowWithLevelAndBonusAndAilmentsBend() {
		var inf = Data.getChrInf(20);
		var c = new Chara();
		c.Init(20, 4, 0, -1, -1, 2);
		int withBonus = inf.mhp + (inf.mhp + 1) * 2;
		Assert.Equal(withBonus + withBonus * 3 / 3, c.getStsMhp());
		Assert.Equal(c.getStsMhp(), c.hp);
		Assert.Equal(c.getStsMcp() >> 2, c.cp);
		Assert.Equal("MAX", c.StrLv());
		c.lv = 6;
		Assert.Equal("MAX+2", c.StrLv());
		Assert.Equal(-1, c.GetExpNext());
		c.lv = 3;
		Assert.Equal(300, c.GetExpNext());
		c.addHp(-100000);
		Assert.Equal(0, c.hp);
		c.addHp(100000);
		Assert.Equal(c.getStsMhp(), c.hp);
	}

	[Fact]
	public void ElementsMapToAilmentsAndTheirCures() {
		foreach (Data.ZOKU z in Enum.GetValues(typeof(Data.ZOKU))) {
			Data.SICK s = Data.Zoku2Sick(z);
			Assert.Equal((int)z, (int)s);
			Assert.Equal(s, Data.Ix2Sick((int)z));
			if (s != Data.SICK.none) Assert.NotEqual(Data.SICK.none, Data.KaijoSick(s));
		}
		Assert.Equal(Data.SICK.ice, Data.KaijoSick(Data.SICK.fire));
		Assert.Equal(Data.SICK.fire, Data.KaijoSick(Data.SICK.ice));
		Assert.Equal(Data.SICK.none, Data.Ix2Sick(9));
	}
}

// The shipped master data loads, a new profile is built on it, and the binary save gives it back.
public class DataAndSaveTests : GameTest {
	[Fact]
	public void TheTablesLoadOnceAndASaveRoundTrips() {
		NewRun();
		Assert.True(Data.Load());
		Assert.False(Data.Load());
		Assert.True(Data.getSuuChr() >= 21);
		Assert.Equal(Data.KEITOU.dragon, Data.getChrInf(20).Keitou);
		Assert.NotNull(Data.getWazaInf(0));
		Assert.Equal(0, Data.getItmInf(25).type);
		for (int a = 0; a < Data.GetSuuArea(); a++) Assert.True(Data.GetSuuStg(a) >= 1);
		for (int q = 0; q < 14; q++) Assert.NotNull(Data.GetQround(q, 0));

		Save.Init();
		string made = Profile();
		byte[] bin = Save.BinSave(true);
		Save.ClearDt();
		Assert.NotEqual(made, Profile());
		Save.BinLoad(bin);
		Assert.Equal(made, Profile());
	}
}
