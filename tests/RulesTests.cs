using System;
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
