/*
 * Holds one creature's level, experience, hp/cp, grid position and sickness timers, plus links to
 * its Monster sprite and MiniSts gauge. Every stat is computed on demand from the Data.ChrInf
 * fetched in Init and scaled by level and hosei through GetSts, so Init must run before any stat,
 * hp or cp method. InitBtl then puts it on the field and sets its side, and the sickness methods
 * keep per-index turn counters in step with the Monster's tint. The static Sort and SortZkn order
 * owned characters or raw ChrInf lists by signed sort codes.
 */
using UnityEngine;
using System;

public class Chara {
	public const int MAX_LV = 4;
	public int kind;
	public int lv;
	public int ex;

	/// <summary>
	/// One flag per entry of Save.decks, true when this character's palette index appears in that
	/// deck; stays null until SetDecks runs.
	/// </summary>
	bool[] decks;
	Data.ChrInf inf;
	bool battling;
	/// <summary>
	/// Remaining turns per sickness index; zero means not afflicted.
	/// </summary>
	int[] sicks = new int[Data.SICK_SUU];
	/// <summary>
	/// The character that inflicted each sickness, stored alongside the turn counter of the same
	/// index.
	/// </summary>
	Chara[] _sickAites = new Chara[Data.SICK_SUU];

	// battle mode
	int group;
	/// <summary>
	/// Bonus count folded into every stat by GetSts and shown as "+n" in logs.
	/// </summary>
	public int hosei;
	public int hp;
	public int cp;
	public int masX;
	public int masY;
	public int zanTime;
	public Monster mons;
	public MiniSts mini;

	public int ixPal;
	public Vector3 posMonsNext;

	public static string StrLv(int lv) {
		if (lv < MAX_LV) return string.Empty + lv;
		return "MAX";
	}

	/// <summary>
	/// At or past MAX_LV the surplus becomes a suffix, e.g. lv 6 gives "MAX+2"; the local hosei
	/// here is taken from lv, not from the field.
	/// </summary>
	public string StrLv() {
		if (lv < MAX_LV) return string.Empty + lv;
		string ret = "MAX";
		int hosei = lv - MAX_LV;
		if (hosei > 0) ret += "+" + hosei;
		return ret;
	}

	public void SetDecks(int ixPal) {
		// Each outer index mirrors a deck, and the inner break stops at the first slot holding
		// ixPal.
		decks = new bool[Save.decks.Length];
		for (int no = 0; no < decks.Length; no++) {
			for (int i = 0; i < Save.decks[no].Length; i++) {
				if (Save.decks[no][i] == ixPal) {
					decks[no] = true;
					break;
				}
			}
		}
	}

	public bool IsDeck(int no) {
		if (decks == null) {
			Debug.Log("Chara#IsDeck SetDecks没有被执行");
			return false;
		}
		return decks[no];
	}

	/// <summary>
	/// Requires SetDecks first, since decks.Length is read directly before the null check in
	/// IsDeck(int) can run.
	/// </summary>
	public bool IsDeck() {
		for (int no = 0; no < decks.Length; no++) {
			if (this.IsDeck(no)) return true;
		}
		return false;
	}

	public void logBtl(string tag) {
		Debug.Log(tag + " Chara#logBtl " + inf.nm + " ene=" + IsEne() + " (" + masX + ", " + masY + ") hp=" + hp + " cp=" + cp);
	}

	public void ReposMini() {
		this.ReposMini(mons.X, mons.Y);
	}

	public void ReposMini(Vector3 pos) {
		this.ReposMini(pos.x, pos.y);
	}

	/// <summary>
	/// Converts camera coordinates to UI space through Data.camera2uiX/Y so the gauge follows the
	/// monster.
	/// </summary>
	public void ReposMini(float x, float y) {
		mini.transform.position = new Vector2(Data.camera2uiX(x), Data.camera2uiY(y));
	}

	public void ViewMini() {
		mini.SetLv(this.StrLv(), this.hosei);
		// Float division yields a fill ratio, e.g. 30 hp of 60 gives 0.5.
		mini.SetHp((float)hp / getStsMhp());
	}

	public Chara SickAite(int ix) { return _sickAites[ix]; }
	public int SickTurn(int ix) { return sicks[ix]; }

	public void SickStart(Data.SICK sick, Chara aite) {
		int ix = (int)sick;
		// One extra turn is added so that after SICK_TURN[ix] + 1 calls to SickUpdate the counter
		// reaches zero; with 3 turns, the fourth call returns true.
		sicks[ix] = Data.SICK_TURN[ix] + 1;
		_sickAites[ix] = aite;
		mons.SetColSick(ix, Data.SICK_COL[ix]);
	}

	public void SickStop(Data.SICK sick) {
		int ix = (int)sick;
		sicks[ix] = 0;
		mons.DelColSick(ix);
	}

	public bool IsSick(Data.SICK sick) {
		int ix = (int)sick;
		return (sicks[ix] > 0);
	}

	// 毒状態とか
	public bool SickKaijo(Data.SICK sick) {
		if (IsSick(sick)) {
			SickStop(sick);
			return true;
		}
		return false;
	}

	// ターンが経過したのを示す
	public bool SickUpdate(int ix) {
		if (sicks[ix] > 0) {
			sicks[ix]--;
			// Returns true only on the call that brings the counter to zero; the Monster tint is
			// not removed here, which SickStop does.
			return (sicks[ix] == 0);
		}
		return false;
	}

	public void Init(int kind, int lv, int ex, int hp = -1, int cp = -1, int hosei = 0) {
		// inf, lv and hosei must be set before InitHp and InitCp, because both read them through
		// GetSts.
		inf = Data.getChrInf(kind);
		battling = false;
		this.kind = kind;
		this.lv = lv;
		this.ex = ex;
		this.hosei = hosei;

		// A negative hp or cp (the -1 default) means start full on hp and at a quarter of max cp.
		if (hp >= 0) this.hp = hp;
		else InitHp();
		if (cp >= 0) this.cp = cp;
		else InitCp();
	}

	public void InitBtl(int group, int masX, int masY) {
		battling = true;
		this.group = group;
		this.masX = masX;
		this.masY = masY;
		// Group 0 is the own side (see IsEne); only enemies are refilled here, while own
		// characters keep the hp and cp they already carry.
		if (group != 0) {
			InitHp();
			InitCp();
		}
	}
	
	public void InitZanTime(int MAX_SPD) {
		int spd = this.getStsSpd();
		// Faster characters wait less: with MAX_SPD 10, spd 10 gives 1 and spd 4 gives 7.
		zanTime = MAX_SPD - spd + 1;
	}

	public void incCp() {
		// Stops at the cap instead of clamping, so cp never passes max one step at a time.
		if (cp >= getStsMcp()) return;
		cp++;
	}
	
	public void addCp(int val) {
		int mmp = getStsMcp();
		cp += val;
		// Only the upper bound is enforced; a negative val can leave cp below zero.
		if (cp > mmp) cp = mmp;
	}
	
	public void InitCp() {
		// Shift by two is integer quarter of max, e.g. max 22 gives 5.
		cp = getStsMcp() >> 2;
	}

	public void addHp(int val) {
		int mhp = getStsMhp();
		hp += val;
		// Clamped to the range 0..max hp.
		if (hp > mhp) hp = mhp;
		else if (hp < 0) hp = 0;
	}

	public void AnimHp(int from, int to, float delay, float time) {
		float mhp = this.getStsMhp();
		// Divides by a float max so absolute hp becomes gauge fractions, e.g. 30 to 15 of 60
		// animates 0.5 to 0.25.
		mini.AnimHp(from/mhp, to/mhp, delay, time);
	}
	
	public void InitHp() {
		hp = getStsMhp();
	}

	// Prevented int / int -> float accuracy problems
	private int GetSts(int val, int lv) {
		// Each hosei point adds val+1 first, then level scales the boosted value: val 10, hosei 1,
		// lv 2 gives 21 + 21*1/3 = 28; with hosei 0 and lv 4 it gives 10 + 10 = 20.
		if (hosei > 0) val += (val+1) * hosei;
		return val + Mathf.FloorToInt(val * (lv-1)/3);
	}

	public int getStsMhp() { return GetSts(inf.mhp, lv); }
	public int getStsMcp() { return GetSts(inf.mmp, lv); }

	public int getStsAtk(bool flgMoto = false) {
		int ret = GetSts(inf.atk, lv);
		return ret;
	}

	public int getStsDef(bool flgMoto = false) {
		int ret = GetSts(inf.def, lv);
		// The yami sickness zeroes defense unless flgMoto asks for the unmodified value.
		if (flgMoto == false && IsSick(Data.SICK.yami)) return 0;
		return ret;
	}

	public int getStsSpd(bool flgMoto = false) {
		int ret = GetSts(inf.spd, lv);
		// The plnt sickness halves speed with a right shift unless flgMoto is set.
		if (flgMoto == false && IsSick(Data.SICK.plnt)) ret >>= 1;
		return ret;
	}

	public Data.ZOKU getStsZoku() { return inf.zoku; }
	public int getStsCost() { return inf.cost; }
	public string getStsNm() { return inf.nm; }
	public string getStsNmWithColor() { return GetStrWithColor(getStsNm(), IsEne()); }
	public static string GetStrWithColor(string str, bool isEne) {
		string col = isEne ? "red" : "cyan";
		return "<color=" + col + ">" + str + "</color>";
	}
	public bool isEnabled() { return hp > 0 && battling; }
	public bool Battling { set { battling = value; } }
	public bool IsEne() { return group != 0; }
	public int GetWaza(int ix) { return inf.waza[ix]; }

	public int GetMaxCp() {
		int ret = 0;
		// Scans the four technique slots; a negative index marks an empty slot, and the result is
		// 0 when all are empty.
		for (int i = 0; i < 4; i++) {
			int ixWaza = GetWaza(i);
			if (ixWaza < 0) continue;
			Data.WazaInf waza = Data.getWazaInf(ixWaza);
			if (waza.mp > ret) ret = waza.mp;
		}
		return ret;
	}

	public int GetExpNext() {
		if (lv >= MAX_LV) return -1;
		// Experience needed scales with level, e.g. lv 2 needs 200; -1 signals no further level.
		return 100 * lv;
	}

	// sort Decksから参照されるのでpublic
	public static void Sort(Chara[] pals, int sort) {
		// Positive codes sort ascending and their negatives descending: 1 kind, 2 lv, 3 cost, 4
		// zoku, 5 max hp, 6 max cp, 7 atk, 8 def, 9 spd; other codes leave the array untouched.
		switch (sort) {
		case 1:
			Array.Sort(pals, CompareKind);
			break;
		case -1:
			Array.Sort(pals, CompareKindR);
			break;
		case 2:
			Array.Sort(pals, CompareLv);
			break;
		case -2:
			Array.Sort(pals, CompareLvR);
			break;
		case 3:
			Array.Sort(pals, CompareCost);
			break;
		case -3:
			Array.Sort(pals, CompareCostR);
			break;
		case 4:
			Array.Sort(pals, CompareZoku);
			break;
		case -4:
			Array.Sort(pals, CompareZokuR);
			break;
		case 5:
			Array.Sort(pals, CompareMhp);
			break;
		case -5:
			Array.Sort(pals, CompareMhpR);
			break;
		case 6:
			Array.Sort(pals, CompareMcp);
			break;
		case -6:
			Array.Sort(pals, CompareMcpR);
			break;
		case 7:
			Array.Sort(pals, CompareAtk);
			break;
		case -7:
			Array.Sort(pals, CompareAtkR);
			break;
		case 8:
			Array.Sort(pals, CompareDef);
			break;
		case -8:
			Array.Sort(pals, CompareDefR);
			break;
		case 9:
			Array.Sort(pals, CompareSpd);
			break;
		case -9:
			Array.Sort(pals, CompareSpdR);
			break;
		default:
			break;
		}
	}

	private static int CompareKind(Chara a, Chara b) { return CompareNum(a, b, c => c.kind); }
	private static int CompareKindR(Chara a, Chara b) { return CompareNum(a, b, c => c.kind, true); }
	private static int CompareLv(Chara a, Chara b) { return CompareNum(a, b, c => c.lv); }
	private static int CompareLvR(Chara a, Chara b) { return CompareNum(a, b, c => c.lv, true); }
	private static int CompareCost(Chara a, Chara b) { return CompareNum(a, b, c => c.getStsCost()); }
	private static int CompareCostR(Chara a, Chara b) { return CompareNum(a, b, c => c.getStsCost(), true); }
	private static int CompareZoku(Chara a, Chara b) { return CompareNum(a, b, c => (int)c.getStsZoku()); }
	private static int CompareZokuR(Chara a, Chara b) { return CompareNum(a, b, c => (int)c.getStsZoku(), true); }
	private static int CompareMhp(Chara a, Chara b) { return CompareNum(a, b, c => c.getStsMhp()); }
	private static int CompareMhpR(Chara a, Chara b) { return CompareNum(a, b, c => c.getStsMhp(), true); }
	private static int CompareMcp(Chara a, Chara b) { return CompareNum(a, b, c => c.getStsMcp()); }
	private static int CompareMcpR(Chara a, Chara b) { return CompareNum(a, b, c => c.getStsMcp(), true); }
	private static int CompareAtk(Chara a, Chara b) { return CompareNum(a, b, c => c.getStsAtk()); }
	private static int CompareAtkR(Chara a, Chara b) { return CompareNum(a, b, c => c.getStsAtk(), true); }
	private static int CompareDef(Chara a, Chara b) { return CompareNum(a, b, c => c.getStsDef()); }
	private static int CompareDefR(Chara a, Chara b) { return CompareNum(a, b, c => c.getStsDef(), true); }
	private static int CompareSpd(Chara a, Chara b) { return CompareNum(a, b, c => c.getStsSpd()); }
	private static int CompareSpdR(Chara a, Chara b) { return CompareNum(a, b, c => c.getStsSpd(), true); }

	private static int CompareNum(Chara a, Chara b, Func<Chara, int> num, bool rev = false) {
		if (a == null) return 1;
		if (b == null) return -1;
		// Nulls go after non-null entries; rev swaps the operands, so a=3, b=5 gives -2 (a first)
		// normally and 2 (b first) reversed.
		return rev ? num(b) - num(a) : num(a) - num(b);
	}

	//////////////////////////////////////////////////////////////////
	// 図鑑

	public static void SortZkn(System.Collections.Generic.List<Data.ChrInf> infs, int sort) {
		// Same scheme as Sort but without level: 1 srt, 2 cost, 3 zoku, 4 max hp, 5 max cp, 6 atk,
		// 7 def, 8 spd.
		switch (sort) {
		case 1:
			infs.Sort(CompareZknKind);
			break;
		case -1:
			infs.Sort(CompareZknKindR);
			break;
		case 2:
			infs.Sort(CompareZknCost);
			break;
		case -2:
			infs.Sort(CompareZknCostR);
			break;
		case 3:
			infs.Sort(CompareZknZoku);
			break;
		case -3:
			infs.Sort(CompareZknZokuR);
			break;
		case 4:
			infs.Sort(CompareZknMhp);
			break;
		case -4:
			infs.Sort(CompareZknMhpR);
			break;
		case 5:
			infs.Sort(CompareZknMcp);
			break;
		case -5:
			infs.Sort(CompareZknMcpR);
			break;
		case 6:
			infs.Sort(CompareZknAtk);
			break;
		case -6:
			infs.Sort(CompareZknAtkR);
			break;
		case 7:
			infs.Sort(CompareZknDef);
			break;
		case -7:
			infs.Sort(CompareZknDefR);
			break;
		case 8:
			infs.Sort(CompareZknSpd);
			break;
		case -8:
			infs.Sort(CompareZknSpdR);
			break;
		default:
			break;
		}
	}

	private static int CompareZknKind(Data.ChrInf a, Data.ChrInf b) { return CompareZkn(a, b, c => c.srt); }
	private static int CompareZknKindR(Data.ChrInf a, Data.ChrInf b) { return CompareZkn(a, b, c => c.srt, true); }
	private static int CompareZknCost(Data.ChrInf a, Data.ChrInf b) { return CompareZkn(a, b, c => c.cost); }
	private static int CompareZknCostR(Data.ChrInf a, Data.ChrInf b) { return CompareZkn(a, b, c => c.cost, true); }
	private static int CompareZknZoku(Data.ChrInf a, Data.ChrInf b) { return CompareZkn(a, b, c => (int)c.zoku); }
	private static int CompareZknZokuR(Data.ChrInf a, Data.ChrInf b) { return CompareZkn(a, b, c => (int)c.zoku, true); }
	private static int CompareZknMhp(Data.ChrInf a, Data.ChrInf b) { return CompareZkn(a, b, c => c.mhp); }
	private static int CompareZknMhpR(Data.ChrInf a, Data.ChrInf b) { return CompareZkn(a, b, c => c.mhp, true); }
	private static int CompareZknMcp(Data.ChrInf a, Data.ChrInf b) { return CompareZkn(a, b, c => c.mmp); }
	private static int CompareZknMcpR(Data.ChrInf a, Data.ChrInf b) { return CompareZkn(a, b, c => c.mmp, true); }
	private static int CompareZknAtk(Data.ChrInf a, Data.ChrInf b) { return CompareZkn(a, b, c => c.atk); }
	private static int CompareZknAtkR(Data.ChrInf a, Data.ChrInf b) { return CompareZkn(a, b, c => c.atk, true); }
	private static int CompareZknDef(Data.ChrInf a, Data.ChrInf b) { return CompareZkn(a, b, c => c.def); }
	private static int CompareZknDefR(Data.ChrInf a, Data.ChrInf b) { return CompareZkn(a, b, c => c.def, true); }
	private static int CompareZknSpd(Data.ChrInf a, Data.ChrInf b) { return CompareZkn(a, b, c => c.spd); }
	private static int CompareZknSpdR(Data.ChrInf a, Data.ChrInf b) { return CompareZkn(a, b, c => c.spd, true); }

	private static int CompareZkn(Data.ChrInf a, Data.ChrInf b, Func<Data.ChrInf, int> num, bool rev = false) {
		if (a == null) return 1;
		if (b == null) return -1;
		return rev ? num(b) - num(a) : num(a) - num(b);
	}

	public void Log(string str = null) {
		string tag = str == null ? "Chara#Init" : str;
		string hosei = this.hosei > 0 ? "+" + this.hosei : string.Empty;
		// Prints one compact line, e.g. "lv4+1 ex0 h30/60", with computed stats that include
		// sickness effects.
		Debug.Log(tag + " " + kind + " " + getStsNm() + " lv" + lv + hosei + " ex" + ex + " h" + hp + "/" + getStsMhp() + " m" + cp + "/" + getStsMcp() + " a" + getStsAtk() + " d" + getStsDef() + " s" + getStsSpd());
	}
}
