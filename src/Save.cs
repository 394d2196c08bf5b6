/*
 * Holds the game's whole player state in static fields and moves it between memory and storage.
 * Init builds a fresh state sized from the master data in Data. BinSave writes every field in one
 * fixed binary order to one of two alternating files, to a base64 PlayerPrefs entry, or to a byte
 * array, and BinLoad reads the same order back, branching on the stored version to accept older
 * layouts. BinLoad fills arrays that Init allocates, so Init must run first. LoadDt and SaveDt
 * then rebuild two derived caches, the per-area clear counts and the _sgs flag table, which later
 * queries read. Settings and scene positions go straight to PlayerPrefs, and the remaining helpers
 * query or change characters, items, decks and quests in the shared arrays.
 */
using UnityEngine;
using System.IO;
using System;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Text;

public class Save:MonoBehaviour {
	/// <summary>
	/// Format version written at the head of each save. BinLoad rejects files below 12, accepts
	/// older layouts through version checks, and reads survItm only from files whose version is at
	/// least this value. Init also copies it into svVer, which keeps Init from running again.
	/// </summary>
	private const int SV_VER = 32;
	/// <summary>
	/// Character kinds given at Init, one per pals slot from slot 0, each with asrt set to 1 and
	/// its first counter raised. With the array empty as shown, Init creates no starting characters
	/// and the middle deck slot stays empty.
	/// </summary>
	public static int[] FIRST_CHRS = new int[]{};
	/// <summary>
	/// Kinds whose asrt is set to 1 at the end of Init without adding a character to pals.
	/// </summary>
	private static int[] FIRST_ZKNS = new int[]{20};
	/// <summary>
	/// Upper bound applied by the Capital setter; there is no matching lower clamp there.
	/// </summary>
	public const int MAX_CAPITAL = 999999999;
	public const int MIN_CAPITAL = 1000;
	private const int FIRST_CAPITAL = 150; 
	private const int FIRST_STOCK = 3;
	/// <summary>
	/// Used as the size of pals, as the cap on each item count, and as the bound a deck slot value
	/// must stay below to count as filled.
	/// </summary>
	public const int MAX_STOCK = 99;
	public const int MAX_STOCK_ADD = 5;
	/// <summary>
	/// Cap on each RekiChara counter; 9999 still fits the Int16 that BinSave writes.
	/// </summary>
	public const int MAX_SUU_REKI = 9999;
	public const int MAX_SUU_WIN = 9999;
	private const int MAX_SUU_FLG = 20;
	/// <summary>
	/// Length of the password part. BinLoad cuts a longer stored password to this length, and
	/// PswdFromStr splits its input at this position.
	/// </summary>
	private const int LEN_PSWD_ONLY = 9;
	/// <summary>
	/// PlayerPrefs key for the base64 save image, used when persistentDataPath is empty.
	/// </summary>
	private const string PK_SVDT = "svdt";
	private const float DEFO_VOL_BGM = 0.5f;
	private const float DEFO_VOL_SE = 0.5f;
	private const float DEFO_SPD_BTL = 0.5f;
	/// <summary>
	/// Labels for the four RekiChara.suus counters, in index order.
	/// </summary>
	public static string[] REKI_NM = new string[]{"召唤数", "使用次数", "打败数", "被打败数"}; 
	/// <summary>
	/// Highest value GetBtlLv returns and the number of per-level clear counts MakeSuuStgClr keeps,
	/// with index 0 holding the total.
	/// </summary>
	public const int SUU_LV_STG = 4;
	/// <summary>
	/// Non-zero once Init or BinLoad has set it. Init returns early while it is non-zero, so
	/// ClearDt zeroes it first.
	/// </summary>
	private static int svVer = 0;
	/// <summary>
	/// Set once in Init and saved; PlayerPswd and GetStrPswd append it to the password.
	/// </summary>
	private static long timeStart; 
	/// <summary>
	/// Time read from the file's second field; BinSave writes the current time there.
	/// </summary>
	private static long timeSv;
	private static string playerName;
	private static string playerPswd;
	private static int capital; 
	private static int maxCapital;
	private static int suuStock;
	private static int suuStockCanAdd;
	private static int suuStockAdded;
	public static Chara[] pals;
	/// <summary>
	/// One record per master character, indexed by kind. Its length is not stored, so BinLoad reads
	/// exactly as many records as Init allocated.
	/// </summary>
	private static RekiChara[] rekiChrs; 
	/// <summary>
	/// Item counts indexed by IxItm. A value of -1 means never obtained (SumiItm false) and 0 means
	/// obtained but none left. Counts are saved as single bytes.
	/// </summary>
	private static int[] itms; 
	public static int[] vals;
	public static bool[] flgs;
	/// <summary>
	/// Each deck holds pals indexes, with 255 marking an empty slot; Init and IncDeck make nine
	/// slots per deck.
	/// </summary>
	public static int[][] decks;
	/// <summary>
	/// Parallel to areas, one entry per area.
	/// </summary>
	public static bool[] activeAreas;
	/// <summary>
	/// Win and lose counts per stage of each area, saved as Int16.
	/// </summary>
	public static Area[][] areas;
	/// <summary>
	/// Set to -1 by Init. It is saved as a byte, so BinLoad turns values above 127 back into
	/// negatives.
	/// </summary>
	public static int survArea; 
	public static int survNow;
	public static int survItm;
	/// <summary>
	/// survs and survSumis hold one int per area. Both are saved in full and read back for the
	/// stored area count.
	/// </summary>
	public static int[] survs;
	public static int[] survSumis;
	public static List<Quest> quests;
	public static int qno; //当前发生的任务
	public static int qround; //当前发生的任务回合
	private static bool _flgSound = true;
	private static bool _flgAuto = false;
	private static bool _flgOpenBtlSts = true;
	private static bool _flgOpenBtlWaza = true;
	/// <summary>
	/// Stored as a byte in each Quest. A new Quest starts with rest, the first member.
	/// </summary>
	public enum QSTS{rest,start,win,none}
	/// <summary>
	/// Pair of indexes chosen by YuusenKenkyuu, replaced on each call.
	/// </summary>
	private static int[] _kenkyuus;
	/// <summary>
	/// _suuStgClr and _sgs are derived from areas, survs and rekiChrs by MakeSuuStgClr and MakeSgs.
	/// They are not saved; LoadDt and SaveDt rebuild them.
	/// </summary>
	private static int[][] _suuStgClr;
	private static bool[] _sgs;
	public static bool NeedRepaintItm;

	/// <summary>
	/// Returns a copy of the struct, but its suus array is shared with the stored record. Counter
	/// changes therefore stick, while an asrt change needs SetRekiChr.
	/// </summary>
	public static RekiChara GetRekiChr(int kind) {
		return rekiChrs[kind];
	}

	public static void SetRekiChr(int kind, RekiChara val) {
		rekiChrs[kind] = val;
	}
	/// <summary>
	/// Raises one counter in place through the shared array. It returns false and leaves the
	/// counter unchanged once it has reached MAX_SUU_REKI.
	/// </summary>
	public static bool IncSuuReki(int kind, int ixSuu) {
		RekiChara reki = GetRekiChr(kind);
		int suu = reki.suus[ixSuu];
		if (suu < MAX_SUU_REKI) {
			suu++;
				reki.suus[ixSuu] = suu;
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// True if at least one character with non-zero srt in the given keitou has a non-zero asrt;
	/// kei is compared with the integer value of Keitou.
	/// </summary>
	public static bool OkKeitou(int kei) {
		int suu = Data.getSuuChr();
		for(int i=0; i<suu; i++) {
			Data.ChrInf inf = Data.getChrInf0(i);
			if (inf.srt == 0) {
				continue;	
			}
			if (kei != (int) inf.Keitou) {
				continue;	
			}
			if (GetRekiChr(inf.ixPal).asrt == 0) {
				continue;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Setting clamps the value to MAX_CAPITAL. When the result passes the recorded maximum, it
	/// raises maxCapital and sets flgs[17]. During BinLoad this setter runs before the stored
	/// maximum and flags are read. Both are then overwritten when the file holds them, the flag
	/// only if more than 17 flags are stored.
	/// </summary>
	public static int Capital {
		set {
			capital = Mathf.Min(value, MAX_CAPITAL);
			if (capital > MaxCapital) {
				maxCapital = capital;
				Save.flgs [17] = true;
			}
		}
		get {
			return capital;
		}
	}

	public static int MaxCapital {
		set {
			maxCapital = value;
		}
		get {
			return maxCapital;
		}
	}

	public static int SuuStock {
		set {
			suuStock = value;
		}
		get {
			return suuStock;
		}
	}

	public static int SuuStockCanAdd {
		set {
			suuStockCanAdd = value;
		}
		get {
			return suuStockCanAdd;
		}
	}

	public static int SuuStockAdded {
		set {
			suuStockAdded = value;
		}
		get {
			return suuStockAdded;
		}
	}

	/// <summary>
	/// Password followed by the start time in decimal. PswdFromStr rebuilds the same form from the
	/// string that GetStrPswd makes.
	/// </summary>
	public static string PlayerPswd {
		get {
			return playerPswd + timeStart;
		}
	}

	/// <summary>
	/// Appends the eight bytes of timeStart, lowest byte first, as base64 with padding removed.
	/// Eight bytes give twelve base64 characters ending in one '=', so the suffix is eleven
	/// characters and a nine-character password yields twenty.
	/// </summary>
	public static string GetStrPswd() {
		byte[] bary = new byte[8];
		for(int c=0; c<bary.Length; c++) {
			bary[c] = (byte) ((timeStart >> (c << 3)) & 0xff);
		}
		string sts = Convert.ToBase64String(bary); 
		sts = sts.Replace("=", string.Empty);
		return playerPswd + sts;
	}
	
	/// <summary>
	/// Reverses GetStrPswd. The first nine characters are the password and the rest is base64 with
	/// its padding restored. Example: an eleven-character suffix has length mod 4 of 3, so
	/// "====".Substring(3) adds one '='. Input shorter than ten characters, input not decoding to
	/// exactly eight bytes, or input whose decode throws gives null.
	/// </summary>
	public static string PswdFromStr(string str) {
		if (str.Length < 10) {
			return null;
		}
		string pw = str.Substring(0,LEN_PSWD_ONLY);
		string sts = str.Substring(LEN_PSWD_ONLY);
		int x = sts.Length % 4;
		if (x > 0) {
			sts += "====".Substring(x);
		}
		try {
			byte[] bary = Convert.FromBase64String(sts);
			if (bary.Length != 8) {
				return null;
			}
			long n = 0;
			long c = 1;
			// Rebuilds the value lowest byte first, matching the shift order in GetStrPswd.
			for(int ix=0; ix<bary.Length; ix++) {
				n += bary[ix] * c;
				c *= 256;
			}
			return pw + n;
		} catch(Exception e) {
			print (e.Message);
			return null;			
		}
	}

	/// <summary>
	/// Formats a streak count; zero or below gives a fixed word instead of a number.
	/// </summary>
	public static string StrRen(int suu) {
		if (suu <= 0) {
			return "无";
		} else if (suu == 1) {
			return "1连胜";
		} else {
			return suu + "连胜";
		}
	}

	/// <summary>
	/// MakeSuuStgClr must run before MakeSgs, because MakeSgs reads the per-level clear counts it
	/// produces.
	/// </summary>
	public static void LoadDt() {
		BinLoad();
		MakeSuuStgClr();
		MakeSgs();
	}

	/// <summary>
	/// BinSave records errors for MsgIfErr instead of throwing, so the caches are rebuilt even
	/// after a failed save.
	/// </summary>
	public static void SaveDt() {
		BinSave();
		MakeSuuStgClr();
		MakeSgs();
	}

	/// <summary>
	/// Zeroing svVer lifts Init's guard so all state is rebuilt from scratch; nothing stored is
	/// removed here.
	/// </summary>
	public static void ClearDt() {
		svVer = 0;
		Init();
	}

	/// <summary>
	/// Shows at most one pending error per call, checking save errors, then load errors, then other
	/// errors, as recorded by SetErrSv, SetErrLd and SetErrAny. The shown entry is cleared and
	/// flushed before returning true, so the next call moves on to the next kind. The report
	/// delegate captures msg, so the text outlives the reset of the stored key.
	/// </summary>
	public static bool MsgIfErr() {
		string msg;
		if (PlayerPrefs.GetInt("sf_sverr") == 1) {
			msg = PlayerPrefs.GetString("sf_svmsg");
			AlertViewController.Show("保存错误", 
		                          "无法保存\n请确认手机是否有足够内存\n" + msg,
		                          new AlertViewOptions {
											cancelButtonTitle = "无视并继续",
											okButtonTitle     = "报告",
											okButtonDelegate  = delegate {
												Util.goMail("召唤场 Ver." + Util.VER + "　报告存档错误", msg);
											},
							  });
			PlayerPrefs.SetInt("sf_sverr", 0);
			PlayerPrefs.SetString("sf_svmsg", string.Empty);
			PlayerPrefs.Save();
			return true;
		} else if (PlayerPrefs.GetInt("sf_lderr") == 1) {
			msg = PlayerPrefs.GetString("sf_ldmsg");
			AlertViewController.Show("读档错误", "无法读取存档" + msg,
				                      new AlertViewOptions { 
											cancelButtonTitle = "无视并继续", 
											okButtonTitle = "报告",
											okButtonDelegate = delegate {
												Util.goMail("召唤场 Ver." + Util.VER + "　报告读档错误", msg);
												// Only the load-error report ends the application
												// after opening the mail.
												Application.Quit();
											}});
			PlayerPrefs.SetInt("sf_lderr", 0);
			PlayerPrefs.SetString("sf_ldmsg", string.Empty);
			PlayerPrefs.Save();
			return true;
		} else if (PlayerPrefs.GetInt("sf_err") == 1) {
			msg = PlayerPrefs.GetString("sf_ermsg");
			AlertViewController.Show("Error", msg,
				                       new AlertViewOptions { 
											cancelButtonTitle = "关闭", 
											okButtonTitle = "报告",
											okButtonDelegate = delegate {
												Util.goMail("召唤场 Ver." + Util.VER + "　报告错误", msg);
											}});
			PlayerPrefs.SetInt("sf_err", 0);
			PlayerPrefs.SetString("sf_ermsg", string.Empty);
			PlayerPrefs.Save();
			return true;					  
		} else {
			return false;
		}		
	}

	/// <summary>
	/// These setters flush at once, so the recorded error is kept in PlayerPrefs for MsgIfErr to
	/// show later.
	/// </summary>
	private static void SetErrSv(string msg) {
		PlayerPrefs.SetString("sf_svmsg", msg);
		PlayerPrefs.SetInt("sf_sverr", 1);
		PlayerPrefs.Save();
	}

	private static void SetErrLd(string msg) {
		PlayerPrefs.SetString("sf_ldmsg", msg);
		PlayerPrefs.SetInt("sf_lderr", 1);
		PlayerPrefs.Save();
	}

	public static void SetErrAny(string msg) {
		PlayerPrefs.SetString("sf_ermsg", msg);
		PlayerPrefs.SetInt("sf_err", 1);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Name of the last complete save: "/bin1" when sf_svd is 1, "/bin" otherwise. GetNmNextSv
	/// always gives the other name.
	/// </summary>
	private static string GetNmSaved() {
		string nm = "/bin";
		if (PlayerPrefs.GetInt("sf_svd") == 1) {
			nm += "1";
		}
		return nm;
	}

	private static string GetNmNextSv() {
		string nm = "/bin";
		if (PlayerPrefs.GetInt("sf_svd") != 1) {
			nm += "1";
		}
		return nm;
	}

	/// <summary>
	/// Flips sf_svd so the file just written becomes the one GetNmSaved returns.
	/// </summary>
	private static void NextNmSaved() {
		if (PlayerPrefs.GetInt("sf_svd") != 1) {
			PlayerPrefs.SetInt("sf_svd", 1);
		} else {
			PlayerPrefs.SetInt("sf_svd", 0);
		}
		PlayerPrefs.Save ();
	}

	/// <summary>
	/// Writes every saved field in one fixed order that BinLoad reads back field by field, so any
	/// addition here needs a matching read there, guarded by a version check. With onlyGet the
	/// image is returned as bytes. With an empty persistentDataPath it goes to PlayerPrefs as
	/// base64; otherwise it goes to the next alternating file. Errors are recorded through SetErrSv
	/// and return null, as do both stored paths.
	/// </summary>
	public static byte[] BinSave(bool onlyGet=false) {
		FileStream fs = null;
		MemoryStream ms = null;
		BinaryWriter bw = null;
		try {
			Debug.Log("Save#BinSave "
			          + " onlyGet=" + onlyGet + " path=" + GetPath());
			if (onlyGet || GetPath().Length == 0) {
				ms = new MemoryStream(4000);
				bw = new BinaryWriter(ms);
			} else {
				string fpath = GetPath() + GetNmNextSv();
				fs = new FileStream(fpath, FileMode.Create, FileAccess.Write);
				bw = new BinaryWriter(fs);
			}
			// The header of version, current time, svVer and timeStart comes in the order BinLoad
			// reads it.
			bw.Write(SV_VER);
			bw.Write(Util.GetNowTime()); 
			bw.Write(svVer);  //保存回数
			bw.Write(timeStart); //设置存档的时间 ※通过时间简单地确定过去欺骗并且不能换到其它装置
			bw.Write(playerName);
			bw.Write(playerPswd);
			bw.Write(Capital);
			bw.Write(MaxCapital);
			bw.Write(SuuStock);
			bw.Write(SuuStockCanAdd);
			bw.Write(SuuStockAdded);
			// Values are narrowed, asrt to a byte and each counter to Int16, so they must stay
			// within those ranges.
			for(int vi=0; vi<rekiChrs.Length; vi++) {
				RekiChara val = rekiChrs[vi];
				bw.Write((byte) val.asrt);
				int l = val.suus.Length;
				for(int ix=0; ix<l; ix++) {
					bw.Write((Int16) val.suus[ix]);
				}
			}
			for(int p=0; p<pals.Length; p++) {
				Chara pal = pals[p];
				if (pal == null) {
					// 255 marks an empty pals slot, so a stored kind must stay below 255.
					bw.Write((byte)(255));
					continue;
				}
				bw.Write((byte) pal.kind);
				bw.Write((byte) pal.lv);
				bw.Write((Int16) pal.ex);
				bw.Write((byte) pal.hp);
				bw.Write((byte) pal.cp);
			}
			// Item, vals and flgs counts are written first so BinLoad can size or bound its reads.
			// Items go out as bytes, so -1 is stored as 255.
			bw.Write(itms.Length);
			for(int i=0; i<itms.Length; i++) {
				bw.Write((byte)itms[i]);
			}
			bw.Write(vals.Length);
			for(int i=0; i<vals.Length; i++) {
				bw.Write((Int16)vals[i]);
			}	
			bw.Write(flgs.Length);
			for (int i=0; i<flgs.Length; i++) {
				bw.Write(flgs[i]);
			}
			
			// Each deck's length is one byte; empty slots keep the value 255.
			bw.Write(decks.Length);
			for (int d=0; d<decks.Length; d++) {
				bw.Write((byte) decks[d].Length);
				for(int ix=0; ix<decks[d].Length; ix++) {
					bw.Write((byte) decks[d][ix]);
				}
			}
			// Each area gets its active flag and a byte stage count ahead of its stage records.
			bw.Write (areas.Length);
			for (int ai = 0; ai<areas.Length; ai++) {
				bw.Write (activeAreas[ai]);
				bw.Write ((byte)areas[ai].Length);
				for (int ix=0; ix<areas[ai].Length; ix++) {
					Area area = areas[ai][ix];
					bw.Write ((Int16)area.suuWin);
					bw.Write ((Int16)area.suuLose);
				}
			}
			// As a byte, the -1 set by Init is stored as 255; BinLoad maps it back.
			bw.Write((byte)survArea);
			bw.Write(survNow);
			bw.Write ((byte) survItm);
			// survs and survSumis carry no count of their own; BinLoad uses the area count written
			// above.
			for (int di = 0; di<survs.Length; di++) {
				bw.Write (survs[di]);	
			}
			for (int di = 0; di<survSumis.Length; di++) {
				bw.Write (survSumis[di]);	
			}
			bw.Write((Int16)qno);
			bw.Write ((byte) qround);
			int ql = quests.Count; 
			bw.Write ((Int16) ql);
			for (int di=0; di<ql; di++) {
				Quest q = quests[di];
				bw.Write(q.id);
				bw.Write(q.isNet);
				bw.Write((byte) q.sts);
				bw.Write(q.dt);
				bw.Write((Int16) q.suuHassei);
				bw.Write((Int16) q.suu);
				bw.Write((Int16) q.suuClr);
			}
			if (ms != null) {
				Debug.Log("len=" + ms.Length + " " + ms);
					Debug.Log ("ary=" + ms.ToArray().Length);
					if(onlyGet) {
						return (ms.ToArray());
					} else {
						// The base64 string is stored without calling PlayerPrefs.Save here.
						string b64 = Convert.ToBase64String(ms.ToArray());
						Debug.Log ("Save#BinSave len=" + b64.Length);
						PlayerPrefs.SetString(PK_SVDT, b64);
					}
			} else {
				// Two files alternate. The new image goes to the name not currently marked as
				// saved, and sf_svd is flipped and the older file deleted only after all fields
				// were written and flushed. A failure part-way therefore leaves the previous save
				// as the one BinLoad opens.
				bw.Flush();
				string savedBin = GetNmSaved();
				NextNmSaved();
				try {
					File.Delete(GetPath() + savedBin);
				} catch(System.Exception ) {}
			}
		} catch (System.Exception e) {
			SetErrSv(GetPath() + " "+ e.Message); 
			Debug.Log("Save#BinSave " + e.Message);
			return null;
		} finally {
			if (bw != null) {
				try {
					bw.Close();
				} catch(System.Exception ) {}
			}
			if (fs != null) {
				try {
					fs.Close();
				} catch(System.Exception ) {}
			}
			if (ms != null) {
				try {
					ms.Close();
				} catch(System.Exception ) {}
			}
		}
		return null;
	}

	private static string GetPath() {
		return Application.persistentDataPath;
	}

	/// <summary>
	/// Reads the layout BinSave writes into arrays Init has already allocated; rekiChrs, pals,
	/// vals, flgs, areas and the surv arrays keep their current sizes. A given bin is read
	/// directly; otherwise the base64 PlayerPrefs entry or the file named by GetNmSaved is used.
	/// Without saved data or with a version below 12, it returns with state unchanged. Errors go to
	/// SetErrLd with progress value l, and fields read so far stay.
	/// </summary>
	public static void BinLoad(byte[] bin = null) {
		// Progress marker in the load error text: 0 before vals, 100 from vals on, 200 to 250 in
		// the quest section, 900 in the final adjustments.
		int l = 0;
		FileStream fs = null;
		MemoryStream ms = null;
		BinaryReader br = null;
		string savedBin=GetPath();
	
		if (bin != null || savedBin.Length == 0) {
			Debug.Log ("Save#BinLoad " 
				+ " PK_SVDT=" + PlayerPrefs.HasKey(PK_SVDT));
			if (bin == null && ! PlayerPrefs.HasKey(PK_SVDT)) {
				return;
			}
			byte[] bstr= 
				bin!=null? bin : Convert.FromBase64String(PlayerPrefs.GetString(PK_SVDT));
			ms = new MemoryStream(bstr);
			br = new BinaryReader(ms);
		} else {
			savedBin = GetPath() + GetNmSaved();
			if (! File.Exists(savedBin)) {
				return;
			}
			fs = new FileStream(savedBin, FileMode.Open, FileAccess.Read);
			br = new BinaryReader(fs);
		}
		try {
			int ver = br.ReadInt32();
			Debug.Log("Save#BinLoad ver=" + ver + " VER=" + SV_VER);
			if (ver < 12) {
				return;
			}
			timeSv = br.ReadInt64();
			Debug.Log ("Save#BinLoad timeSv=" + timeSv);
			svVer = br.ReadInt32();
			timeStart = br.ReadInt64();
			playerName = br.ReadString();
			playerPswd = br.ReadString();
			// The cut keeps the stored password at LEN_PSWD_ONLY so the split in PswdFromStr lines
			// up.
			if (playerPswd.Length > LEN_PSWD_ONLY) {
				playerPswd = playerPswd.Substring(0,LEN_PSWD_ONLY);
			}
			Capital = br.ReadInt32(); 
			// Versions below 28 lack the maximum, so it starts equal to the loaded capital.
			// Versions below 27 lack both stock counters, which are set to 0.
			if (ver < 28) {
				MaxCapital = Capital;
			} else {
				MaxCapital = br.ReadInt32();
			}
			SuuStock = br.ReadInt32();
			if (ver < 27) {
				SuuStockCanAdd = 0;
				SuuStockAdded = 0;
			} else {
				SuuStockCanAdd = br.ReadInt32();
				SuuStockAdded = br.ReadInt32();
			}
			Debug.Log ("Save#BinLoad suuStock=" + SuuStock
				+ " can=" + SuuStockCanAdd
				+ " added=" + SuuStockAdded
			);
			int len;
			// Writing asrt into the local copy needs SetRekiChr; the counters are filled through
			// the shared array.
			for (int v=0; v<rekiChrs.Length; v++) {
				RekiChara val = rekiChrs[v];
				val.asrt = br.ReadByte();
				SetRekiChr(v, val);
				len = val.suus.Length;
				for(int ix=0; ix<len; ix++) {
					val.suus[ix] = br.ReadInt16();
				}
			}
			for (int p=0; p<pals.Length; p++) {
				Chara pal = null;
				int kind = br.ReadByte();
				if (kind == 255) {
					pals[p] = null;
					continue;
				}
				pal = new Chara();
				// Older layouts lack fields, which are passed as -1. Before 14 the third value was
				// a byte; before 19 there was no fourth byte; before 21 there was no fifth. C#
				// evaluates arguments left to right, so the reads follow the stored order.
				if (ver < 14) {
					pal.Init(kind, br.ReadByte(), br.ReadByte(), -1, -1, 0);
				} else if (ver < 19) {
					pal.Init(kind, br.ReadByte(), br.ReadInt16(), -1, -1, 0);
				} else if (ver < 21) {
					pal.Init(kind, br.ReadByte(), br.ReadInt16(), br.ReadByte(), -1, 0);
				} else {
					pal.Init(kind, br.ReadByte(), br.ReadInt16(), br.ReadByte(), 
					         br.ReadByte(), 0);
				}
				pals[p] = pal;
			}
			// The item array is resized to the stored count, unlike the fixed arrays around it.
			itms = new int [br.ReadInt32()];
			for(int i=0; i<itms.Length; i++) {
				itms[i] = Util.Byte2Int(br.ReadByte());
			}
			// Files before version 13 get one of each item with codes -1000 to -1023 whose count
			// is 0 and whose master type is 1.
			if (ver < 13) {
				for(int i=-1000; i>=-1023; i--) {
					int ix = IxItm(i);
					if (SuuItm(i) == 0 && Data.getItmInf(ix).type == 1) {
						IncItm(ix);
					}
				}
			}
			l = 100;
			len = br.ReadInt32();
			// Reads stop at the smaller of the stored count and the current array length.
			for (int i = 0; i < len && i < vals.Length; i++) {
				vals[i] = br.ReadInt16();
			}
			len = br.ReadInt32();
			for (int i = 0; i < len && i < flgs.Length; i++) {
				flgs[i] = br.ReadBoolean();
			}
			decks = new int[br.ReadInt32()][];
			for(int d=0; d<decks.Length; d++) {
				decks[d] = new int[br.ReadByte()];
				for(int dx=0; dx<decks[d].Length; dx++) {
					decks[d][dx] = br.ReadByte();
				}
			}
			int area = br.ReadInt32();
			for (int ai = 0; ai<area && ai < areas.Length; ai++) {
				activeAreas[ai] = br.ReadBoolean();
				int stg = br.ReadByte();
				for(int si=0; si<stg && si<areas[ai].Length; si++) {
					Area val = new Area();
					val.suuWin= br.ReadInt16();
					val.suuLose = br.ReadInt16();
					areas[ai][si] = val;
				}
			}
			// Survival fields exist from version 18 and survItm only from SV_VER; survs is filled
			// for the stored area count.
			if (ver >= 18) { 
				survArea = br.ReadByte();
				if (survArea > 127) {
					survArea -= 256;
				}
				survNow = br.ReadInt32();
				if (ver >= SV_VER) { 
					survItm = br.ReadByte();
				} else {
					survItm = 0;
				}
				for (int ai = 0; ai < area; ai++) {
					survs[ai] = br.ReadInt32();				
				}
			}
			if (ver >= 31) { 
				for (int ai = 0; ai < area; ai++) {
					survSumis[ai] = br.ReadInt32();				
				}
			} else {
				for (int ai = 0; ai < area; ai++) {
					survSumis[ai] = 0;				
				}
			}
			// Quests are stored only from version 26 on. The list becomes the file's quests, then
			// InitQuests adds any quest of the master data that the file lacks.
			if (ver >= 20 && ver >= 26) {
				l = 200;
				qno = br.ReadInt16();  
				if (qno > 127) {
					qno -= 256;
				}
				l = 201;
				qround = br.ReadByte();
				// If the file held 0 or less, vals[0] is set back to 3, the value Init gives it.
				if (vals[0] <= 0) {
					vals[0] = 3;
				}
				l = 202;
				Int16 qs = br.ReadInt16();
				l = 250;
				quests.Clear();
				for (int di = 0; di<qs; di++) {
					Quest q = new Quest();
					q.id = br.ReadInt32();
					q.isNet = br.ReadBoolean();
					q.sts = (QSTS) br.ReadByte();
					q.dt = br.ReadInt64();
					q.suuHassei = br.ReadInt16();
					q.suu = br.ReadInt16();
					q.suuClr = br.ReadInt16();
					quests.Add(q);
				}
				InitQuests();
			}
			// With no survival area and no quest in progress, HP and CP are reset for every held
			// character.
			if (survArea < 0 && qno < 0) {
				InitHps();
			}
			// Version-gated one-time adjustments for older files, based on stage wins and survival
			// values already loaded.
			if (ver < 29 && areas[9][5].suuWin > 0) { //＋１石
				suuStock++;
				suuStockCanAdd++;
			}
			if (ver < 30 && survs[11] > 0) { //モンハンGジオラマ
				flgs[13] = true;
			}
			l = 900;
			if (ver < 16 && areas[7][7].suuWin > 0) {
				RekiChara reki = GetRekiChr(70);
				if (reki.asrt == 0) {
					//16-01-10 体験版  ＰＶ３の全クリセーブを公開したらODIN保有してない人がいるトラブルが発生
					reki.asrt = 1;
					SetRekiChr(70, reki);
					print("リカバリ160110");
				}
			}
			if (ver < 17 && areas[5][11].suuWin > 0) {
				//16-01-19 体験版　DIO全クリセーブ公開したらつりざお取ってない人がいるトラブルが発生
				int ix = IxItm(-1007);
				if (! SumiItm0(ix)) {
					IncItm(ix);
					print("リカバリ160119");
				}
			}
			Debug.Log ("Save#BinLoad OK");
		} catch (System.Exception e) {
			SetErrLd(GetPath() + " l=" + l + " " + e.Message); 
			Debug.Log ("Save#BinLoad l=" + l + " " +  e.Message);
		} finally {
			Debug.Log ("Save#BinLoad finally " + br + " " + fs + " " + ms);
			if (br != null) {
				try {
					br.Close();
				} catch(System.Exception ) {}
			}
			if (fs != null) {
				try {
					fs.Close();
				} catch(System.Exception ) {}
			}
			if (ms != null) {
				try {
					ms.Close();
				} catch(System.Exception ) {}
			}							
		}
	}

	/// <summary>
	/// Per-kind record. Every check in this class that looks at asrt treats 0 as unmet. suus holds
	/// four counters labelled by REKI_NM. The constructor sets asrt and allocates a zeroed counter
	/// array, which a default struct lacks.
	/// </summary>
	public struct RekiChara {
		public int asrt;
		public int[] suus;
		public RekiChara(int a) { 
			asrt = a;
			suus = new int[4];
			for (int c=0; c<suus.Length; c++) {
				suus[c] = 0;
			}
		}
	}

	public struct Area {
		public int suuWin;
		public int suuLose;
	}

	/// <summary>
	/// Setting applies the change to the sound player and persists it. LoadConfig sets the field
	/// directly without touching sound.
	/// </summary>
	public static bool FlgSound {
		set {
			_flgSound = value;
			chgSound();
		}
		get {
			return _flgSound;
		}
	}

	/// <summary>
	/// Without an AppSound instance it returns before SaveConfig, so the setting is not written
	/// either.
	/// </summary>
	private static void chgSound() {
		if (AppSound.instance == null) {
			return;
		}
		if (!FlgSound) {
			AppSound.instance.PauseBgm();
			AppSound.instance.fm.Stop("SE");
		} else {
			AppSound.instance.RestartBgm();
		}
		SaveConfig();
	}

	private static void SaveConfig() {
		// Stored inverted as "mute", so a missing key, read as 0, means sound on.
		PlayerPrefs.SetInt("mute", FlgSound ? 0 : 1);
		PlayerPrefs.Save();
	}

	public static void LoadConfig() {
		_flgSound = PlayerPrefs.GetInt("mute") != 1;
	}
	/// <summary>
	/// Volume and speed settings live only in PlayerPrefs and are read on every access, with the
	/// constants as defaults.
	/// </summary>
	public static float VolBgm {
		set {
			PlayerPrefs.SetFloat("VolBgm", value);
			PlayerPrefs.Save();
		} get {
			return PlayerPrefs.GetFloat("VolBgm", DEFO_VOL_BGM);
		}
	}
	public static float VolSe {
		set {
			PlayerPrefs.SetFloat("VolSe", value);
			PlayerPrefs.Save();
		} get {
			return PlayerPrefs.GetFloat("VolSe", DEFO_VOL_SE);
		}
	}
	public static bool AriAnmWaza {
		set {
			PlayerPrefs.SetInt("AnmWaza", value? 1: 0);
			PlayerPrefs.Save();
		} get {
			return PlayerPrefs.GetInt("AnmWaza", 1) == 1;
		}
	}
	public static float SpdBtl {
		set {
			PlayerPrefs.SetFloat("SpdBtl", value);
			PlayerPrefs.Save();
		} get {
			return PlayerPrefs.GetFloat("SpdBtl", DEFO_SPD_BTL);
		}
	}

	/// <summary>
	/// Example: SpdBtl 0 gives 1.9, the default 0.5 gives 1.0, and 1 gives 0.1.
	/// </summary>
	private static float WeightBtl() {
		//0.0～1.0を1.9～0.1に変換してバトル系アニメの時間の計算に掛ける
		return 1.8f - SpdBtl * 1.8f + 0.1f;
	}

	/// <summary>
	/// Scales a duration and never returns less than 0.1.
	/// </summary>
	public static float GetWeightBtlFloat(float val) {
		val *= WeightBtl();
		if (val < 0.1f) {
			val = 0.1f;
		}
		return val;
	}

	/// <summary>
	/// Example: cnt 4 at SpdBtl 1 gives floor(0.4) = 0, which is raised to 1.
	/// </summary>
	public static int GetWeightBtlInt(int cnt) {
		cnt = (int) Mathf.Floor(cnt * WeightBtl());
		if (cnt < 1) {
			cnt = 1;
		}
		return cnt;
	}

	public static int ZknMenuTgl {
		set {
			PlayerPrefs.SetInt("ZknMenuTgl", value);
			PlayerPrefs.Save();
		} get {
			return PlayerPrefs.GetInt("ZknMenuTgl", 0);
		}
	}
	
	public static bool FlgAuto {
		set {
			_flgAuto = value;
			PlayerPrefs.SetInt("flgAuto", _flgAuto ? 1 : 0);
			PlayerPrefs.Save();
		}
		get {
			return _flgAuto;
		}
	}

	/// <summary>
	/// Stored inverted, with 0 meaning true, so a missing key (read as 0) means true;
	/// LoadGameConfig reads it back the same way.
	/// </summary>
	public static bool FlgOpenBtlSts {
		set {
			_flgOpenBtlSts = value;
			PlayerPrefs.SetInt ("flgOpenBtlSts", _flgOpenBtlSts ? 0 : 1);
			PlayerPrefs.Save();
		}
		get {
			return _flgOpenBtlSts;
		}
	}

	public static bool FlgOpenBtlWaza {
		set {
			_flgOpenBtlWaza = value;
			PlayerPrefs.SetInt ("flgOpenBtlWaza", _flgOpenBtlWaza ? 0 : 1);
			PlayerPrefs.Save();
		}
		get {
			return _flgOpenBtlWaza;
		}
	}

	/// <summary>
	/// When keys are missing, auto is off and both open flags are on.
	/// </summary>
	public static void LoadGameConfig() {
		_flgAuto = PlayerPrefs.GetInt ("flgAuto") != 0;
		_flgOpenBtlSts = PlayerPrefs.GetInt ("flgOpenBtlSts") != 1;
		_flgOpenBtlWaza = PlayerPrefs.GetInt ("flgOpenBtlWaza") != 1;
	}

	/// <summary>
	/// The lastStg key is shared with SaveSceneBattle, so each overwrites the other's value.
	/// </summary>
	public static void SaveSceneCamp() {
		PlayerPrefs.SetInt("lastArea", Main._area);
		PlayerPrefs.SetInt("lastStg", Main._noStg); 
		PlayerPrefs.SetInt("sortUnit", CampUnit._sort); 
		PlayerPrefs.SetInt("lastQuest", CampQuest._qno); 
		PlayerPrefs.Save();
	}

	public static void LoadSceneCamp() {
		Main._area = PlayerPrefs.GetInt("lastArea", 0);
		Main._noStg = PlayerPrefs.GetInt("lastStg", -1); 
		CampUnit._sort = PlayerPrefs.GetInt("sortUnit", 0); 
		CampQuest._qno = PlayerPrefs.GetInt("lastQuest", -1); 
	}

	public static void ClearSceneCamp() {
		Main._area = 0;
		Main._noStg = -1;
		CampUnit._sort = 0;
		CampQuest._qno = -1;
		SaveSceneCamp();
	}

	public static void SaveSceneBattle() {
		PlayerPrefs.SetInt("lastDeck", Main._deck);
		PlayerPrefs.SetInt("lastStg", Main._noStg); 
		PlayerPrefs.Save();
	}

	/// <summary>
	/// If the saved deck has no members, the first deck with at least one takes its place; if none
	/// has any, the saved index stays.
	/// </summary>
	public static void LoadSceneBattle() {
		Main._deck = PlayerPrefs.GetInt("lastDeck", 0);
		if (Save.GetSuuOfDeck(Main._deck) <= 0) {
			for(int no=0; no<Save.decks.Length; no++) {
				if (Save.GetSuuOfDeck(no) > 0) {
					Main._deck = no;
					break;
				}
			}
		}
	}

	public static void ClearSceneBattle() {
		Main._deck = 0; 
		SaveSceneBattle();
	}

	/// <summary>
	/// Integer division. Example: first 100 after 3 wins gives 100 / 4 = 25.
	/// </summary>
	public static int GetPrize(int first, int win) {
		return first / (win + 1);
	}

	public static int GetDbgPrize(int area, int noStg) {
		return GetPrize(100, areas[area][noStg].suuWin);
	}

	/// <summary>
	/// Wins plus one, capped at SUU_LV_STG: 0 wins give 1, 5 wins give 4.
	/// </summary>
	public static int GetBtlLv(int area, int noStg) {
		int win = areas[area][noStg].suuWin + 1;
		return Mathf.Min(win, SUU_LV_STG); 
	}

	/// <summary>
	/// Checks flgs from index 2 on, for as many entries as Data.IDS_LB_SURV has.
	/// </summary>
	public static bool NeedSendSurv() {
		for (int i=0; i<Data.IDS_LB_SURV.Length; i++) {
			if (flgs[2 + i]) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// True if some active area has never had its first stage won; areas past the end of
	/// activeAreas are skipped.
	/// </summary>
	public static bool AriNewArea() {
		for (int a=Data.AREA_NM.Length, i=0; i<a; i++) {
			if (i < activeAreas.Length && activeAreas[i] && areas[i][0].suuWin == 0) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Builds a fresh state and returns at once while svVer is non-zero. Arrays are sized from the
	/// master data, and rekiChrs must exist before the starting characters set their records.
	/// capital is set directly, bypassing the setter, so maxCapital is not raised here.
	/// </summary>
	public static void Init() { 
		if (svVer > 0) {
			return;
		}
		svVer = SV_VER;
		timeStart = Util.GetNowTime();
		playerName = GetRandomName();
		playerPswd = Util.MakePswd(LEN_PSWD_ONLY);
		capital = 925252525;
		suuStock = FIRST_STOCK;
		suuStockCanAdd = 0;
		suuStockAdded = 0;
		rekiChrs = new RekiChara[Data.getSuuChr()];
		for(int i=0; i<rekiChrs.Length; i++) {
			rekiChrs[i] = new RekiChara(0);
		}
		pals = new Chara[MAX_STOCK];
		for(int i=0; i<FIRST_CHRS.Length; i++) {
			int pl = FIRST_CHRS[i];
			rekiChrs[pl].asrt = 1;
			pals[i] = new Chara();
			pals[i].Init(pl, 1, 0, -1, -1, 0);
			IncSuuReki (pl, 0);
		}
		itms = new int[30];
		for (int i=0; i<itms.Length; i++) {
			itms[i] = -1;
		}

		vals = new int[10];
		flgs = new bool[MAX_SUU_FLG];
		decks = new int[1][];
		InitDeck(0);
		if (pals[0] != null) {
			decks[0][4] = 0; //centerだけ入れとく
		}

		int suuAreas = Data.GetSuuArea();
		activeAreas = new bool[suuAreas];
		areas = new Area [suuAreas] [];
		for (int ix=0; ix < suuAreas; ix++) {
			activeAreas [ix] = false;
			areas[ix] = new Area[Data.GetSuuStg(ix)];
		}
		activeAreas [0] = true;
		survArea = -1;
		survNow = 0;
		survItm = 0;
		survs = new int[suuAreas];
		survSumis = new int[suuAreas];
		quests = new List<Quest>();
		qno = -1;
		qround = 0;
		// vals[0] is set before InitQuests, which then adds every non-net quest of the master
		// data.
		vals[0] = 3;
		InitQuests();
		for (int i=0; i<FIRST_ZKNS.Length; i++) {
			int pl = FIRST_ZKNS[i];
			rekiChrs[pl].asrt = 1;
		}
	}
	
	/// <summary>
	/// Builds a name of 3 to 6 characters. Random.Range with ints excludes the upper bound, so the
	/// first character comes from all but the last two of FNAME and later ones from all but the
	/// last.
	/// </summary>
	private static string GetRandomName() {
		string c = string.Empty;
		int mlen = UnityEngine.Random.Range(3, 7);
		const string FNAME = "アイウエオカキクケコサシスセソタチツテトナニヌネノハヒフヘホマミムメモヤユヨワガギグゲゴザジズゼゾダヂヅデドバビブベボパピプペポン";
		int sl = FNAME.Length - 2;
		for(int i=0; i<mlen; i++) {
			c += FNAME.Substring(UnityEngine.Random.Range(0, sl), 1);
			if (i == 0) {
				sl += 1;
			}
		}
		return c;
	}

	/// <summary>
	/// Codes in _kenkyuu1: 0 or more is a unit, -1 is none, -1000 and below is an item, and other
	/// negatives are a keitou matched against Keis. With isTrue the materials must be held, and
	/// using the same unit twice needs two copies at level Chara.MAX_LV.
	/// </summary>
	public static bool KanouKenkyuu(int kind, bool isTrue=false) {
		Data.ChrInf chr = Data.getChrInf(kind);
		if (chr._kenkyuu0 == null) {
			return false;
		}
		int l = chr._kenkyuu0.Length;
		// _kenkyuu0 and _kenkyuu1 are parallel. The first pair whose two parts both pass gives
		// true.
		for(int i=0; i<l; i++) {
			int ixReki = chr._kenkyuu0[i];
			if (GetRekiChr(ixReki).asrt == 0) {
				continue;
			}
			if (isTrue && GetChrMax(ixReki) == null) {
				continue;
			}
			int aite = ixReki;
			ixReki = chr._kenkyuu1[i];
			if (ixReki >= 0) {
				if (GetRekiChr(ixReki).asrt == 0) {
					continue;
				}
				if (isTrue) {
					if (GetChrMax(ixReki, ixReki==aite? 2:1) == null) {
						continue;
					}
				}
				return true;
			} else if (ixReki == -1) {
				//効果なしは必ず出来てよい
				return true;
			} else if (ixReki <= -1000) {
				if (isTrue && SuuItm(ixReki) <= 0) {
					continue;
				}
				// An item never obtained leaves the later recipes to try.
				if (SumiItm(ixReki)) {
					return true;
				}
			} else {
				//基礎系統
				int suu = Data.getSuuChr();
				// The part is met by any other character with non-zero asrt whose Keis contains
				// the code; with isTrue, a max-level copy must also be held.
				for(int j=0; j<suu; j++) {
					Data.ChrInf inf = Data.getChrInf0(j);
					if (inf.ixPal == kind) {
						continue;	
					}
					if (GetRekiChr(inf.ixPal).asrt == 0) {
						continue;	
					}
					if (isTrue) {
						if (GetChrMax(inf.ixPal, inf.ixPal==aite? 2: 1) == null) {
							continue;
						}
					}
					for (int K=inf.Keis.Length, k=0; k<K; k++) {
						if (inf.Keis[k] == ixReki) {
							return true;
						}
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// A candidate needs non-zero srt, a keitou equal to kei unless kei is all, an asrt still 0,
	/// its keitou's item obtained at least once, and a passing KanouKenkyuu.
	/// </summary>
	public static bool IsMaybeKenkyuu(Data.ChrInf inf, Data.KEITOU kei, bool isTrue = false) {
		if (inf.srt == 0) {
			return false;
		}
		if (kei != Data.KEITOU.all && kei != inf.Keitou) { 
			return false;	
		}
		if (GetRekiChr(inf.ixPal).asrt != 0) {
			return false;
		}
		if (! SumiItm(Data.KEITOU_ITM [(int)inf.Keitou])) {
			return false;
		}
		if (! KanouKenkyuu(inf.ixPal, isTrue)) {
			return false;
		}
		return true;
	}

	public static bool AriKenkyuu(Data.KEITOU kei) {
		int l = Data.getSuuChr();
		for(int i=0; i<l; i++) {
			Data.ChrInf inf = Data.getChrInf0(i);
			// isTrue is passed, so the materials must actually be held.
			if (IsMaybeKenkyuu(inf, kei, true)) {
				return true;
			}
		}
		return false;
	}

	public static int[] Kenkyuus { get { 
			return _kenkyuus;
		}
	}

	/// <summary>
	/// Stores the material pair with the highest combined score in Kenkyuus, which is replaced on
	/// every call and stays {0, 0} if no pair scores above 0. Returns true as soon as a pair
	/// reaches 20, i.e. both scored 10.
	/// </summary>
	public static bool YuusenKenkyuu(int kind) {
		int maxVal = 0;
		_kenkyuus = new int[2];
		Data.ChrInf inf = Data.getChrInf(kind);
		if (inf._kenkyuu0 == null) {
			return false;
		}
		int i0s = inf._kenkyuu0.Length;
		for(int i0=0; i0<i0s; i0++) {
			int ixReki0 = inf._kenkyuu0[i0];
			int lv0 = GetMotoLv(kind, ixReki0);
			// Second parts come from _moto1s, not _kenkyuu1. Each is scored with the first part as
			// moto, so a repeated unit is scored on a second copy.
			int i1s = inf._moto1s[i0].Length;
			for(int i1=0; i1<i1s; i1++) {
				int ixReki1 = inf._moto1s[i0][i1];
				int lv1 = GetMotoLv(kind, ixReki1, ixReki0);
				// Example: a first part held at max level (10) and an item with count 0 (4) give
				// 14.
				int val = lv0 + lv1;
				if (val > maxVal) {
					maxVal = val;
					_kenkyuus[0] = i0;
					_kenkyuus[1] = i1;
				}
				if (val == 20) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Scores a unit as 3 if its asrt is not 1, 4 if it is but no copy counts, 5 if held below
	/// Chara.MAX_LV, and 10 at MAX_LV. When the unit is also the other part, LvMax2 skips one
	/// max-level copy, so a single max copy scores 4.
	/// </summary>
	private static int GetMotoLvUnit(int aite, int moto=-1) {
		int lv = 3;	
		if (GetRekiChr(aite).asrt == 1) {
			lv = 4;
			int ml;
			if (aite == moto) { 
				ml = LvMax2(aite);
			} else {
				ml = LvMax(aite);
			}
			if (ml == Chara.MAX_LV) { 
				lv = 10;
			} else if (ml > 0){
				lv = 5;
			}
		}
		return lv;
	}

	/// <summary>
	/// Scores a part by its code. A unit scores as in GetMotoLvUnit and -1 scores 10. An item
	/// scores 3 if never obtained, 4 at zero count and 10 if held. A keitou code takes the best
	/// unit score among other characters with non-zero asrt that list it in Keis, or 0 if there is
	/// none.
	/// </summary>
	private static int GetMotoLv(int kind, int aite, int moto=-1) {
		int lv = 0;
		if (aite >= 0) {
			lv = GetMotoLvUnit(aite, moto);
		} else if (aite == -1) {
			lv = 10;
		} else if (aite <= -1000) {
			lv = 3; //アイテム無し
			if (SuuItm(aite) == 0) {
				lv = 4; //アイテム０個
			} else if (SuuItm(aite) > 0){
				lv = 10;
			}
		} else {
			//基礎系統
			int suu = Data.getSuuChr();
			for(int j=0; j<suu; j++) {
				Data.ChrInf inf = Data.getChrInf0(j);
				if (inf.ixPal == kind) {
					continue;	
				}
				if (GetRekiChr(inf.ixPal).asrt == 0) {
					continue;	
				}
				for (int K=inf.Keis.Length, k=0; k<K; k++) {
					if (inf.Keis[k] == aite) {
						int lvUnit = GetMotoLvUnit(inf.ixPal, moto);
						if (lvUnit > lv) {
							lv = lvUnit;
						}
					}
				}
			}
		}
		return lv;
	}

	/// <summary>
	/// True once suu copies of kind are found among pals.
	/// </summary>
	public static bool HasChr(int kind, int suu=1) {
		for(int i=0; i<pals.Length; i++) {
			Chara pal = pals[i];
			if (pal == null) {
				continue;
			}
			if (pal.kind == kind) {
				suu--;
				if (suu > 0) {
					continue;
				}
				return true;
			}
		}
		return false;
	}

	public static int LvMax(int kind) {
		int max = 0;
		for(int i=0; i<pals.Length; i++) {
			Chara pal = pals[i];
			if (pal == null) {
				continue;
			}
			if (pal.kind == kind && pal.lv > max) {
				max = pal.lv;
			}
		}
		return max;
	}

	/// <summary>
	/// Like LvMax, but skips the first copy found at Chara.MAX_LV. Example: copies at MAX_LV and at
	/// 12 give 12, and two MAX_LV copies give MAX_LV.
	/// </summary>
	private static int LvMax2(int kind) {
		int max = 0;
		bool fst = false;
		for(int i=0; i<pals.Length; i++) {
			Chara pal = pals[i];
			if (pal == null) {
				continue;
			}
			if (pal.kind == kind && pal.lv == Chara.MAX_LV && fst == false) {
				fst = true;
			} else if (pal.kind == kind && pal.lv > max) {
				max = pal.lv;
			}
		}
		return max;
	}

	/// <summary>
	/// Returns the suu-th held copy at level Chara.MAX_LV, or null.
	/// </summary>
	public static Chara GetChrMax(int kind, int suu=1) {
		for(int i=0; i<pals.Length; i++) {
			Chara pal = pals[i];
			if (pal == null) {
				continue;
			}
			if (pal.kind == kind && pal.lv == Chara.MAX_LV) {
				suu--;
				if (suu > 0) {
					continue;
				}
				return pal;
			}
		}
		return null;
	}

	/// <summary>
	/// Counts kinds with non-zero srt and non-zero asrt in the given keitou; all counts every
	/// keitou.
	/// </summary>
	public static int SuuKeitou(Data.KEITOU kei) {
		int r = 0;
		int suu = Data.getSuuChr();
		for(int i=0; i<suu; i++) {
			Data.ChrInf inf = Data.getChrInf0(i);
			if (inf.srt == 0) {
				continue;
			}
			if (kei != Data.KEITOU.all && inf.Keitou != kei) {
				continue;	
			}
			if (GetRekiChr(inf.ixPal).asrt == 0) {
				continue;
			}
			r++;
		}
		return r;
	}

	public static int GetSuuChr() {
		int suu = 0;
		for (int i=0; i<pals.Length; i++) {
			Chara pal = pals[i];
			if (pal == null) {
				continue;
			}
			suu++;
		}
		return suu;
	}

	//Saveを読み込んだりして全員のＨＰを最大にしたい時
	public static void InitHps() {
		for(int chrIx=0; chrIx<pals.Length; chrIx++) {
			Chara pal = pals[chrIx];
			if (pal == null) {
				continue;
			}
			pal.InitHp();
			pal.InitCp();
		}
	}

	/// <summary>
	/// Counts slots holding a pals index below MAX_STOCK, so the empty value 255 is excluded.
	/// </summary>
	public static int GetSuuOfDeck(int no) {
		int suu= 0;
		for(int i=0; i<decks[no].Length; i++) {
			if (decks[no][i] >= 0 && decks[no][i] < MAX_STOCK) {
				suu++; 
			}
		}
		return suu;
	}
	
	//誰か一人でも入ってるかな
	public static bool AriDeckIn() {
		for(int d=0; d<decks.Length; d++) {
			for(int i=0; i<decks[d].Length; i++) {
				if (decks[d][i] >= 0 && decks[d][i] < MAX_STOCK) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Fills the first empty slot; a full deck is left unchanged.
	/// </summary>
	public static void DeckOn(int no, int ixPal) {
		for(int i=0; i<decks[no].Length; i++) {
			if (decks[no][i] == 255) {
				decks[no][i] = ixPal;
				break;
			}
		}
	}
	/// <summary>
	/// Clears only the first slot holding ixPal.
	/// </summary>
	public static void DeckOff(int no, int ixPal) {
		for(int i=0; i<decks[no].Length; i++) {
			if (decks[no][i] == ixPal) {
				decks[no][i] = 255;
				break;
			}
		}
	}
	/// <summary>
	/// Removes ixPal from every deck.
	/// </summary>
	public static void DeckOff(int ixPal) {
		for(int i=0; i<decks.Length; i++) {
			DeckOff(i, ixPal);
		}
	}

	private static void InitDeck(int no) {
		decks[no] = new int[9];		
		for(int i=0; i<decks[no].Length; i++) {
			decks[no][i] = 255;			
		}
	}
	
	/// <summary>
	/// Copies all decks into an array one longer and appends an empty nine-slot deck; returns the
	/// new deck count.
	/// </summary>
	public static int IncDeck() {
		int[][] r = new int[decks.Length+1][];
		for(int i=0; i<decks.Length; i++) {
			r[i] = new int[decks[i].Length];
			for(int j=0; j<r[i].Length; j++) {
				r[i][j] = decks[i][j]; 
			}
		}
		decks = r;
		InitDeck(r.Length-1);
		return decks.Length;
	} 

	/// <summary>
	/// Maps item codes to array indexes: -1000 gives 0 and -1007 gives 7. KeiItm does the reverse.
	/// </summary>
	public static int IxItm(int itm) {
		int ix = -(itm - -1000);
		return ix;
	}

	public static int KeiItm(int kind) {
		int itm = -1000 - kind; 
		return itm;
	}

	public static int SuuItm(int itm) {
		return SuuItm0(IxItm(itm));
	}
	
	public static int SuuItm0(int ix) {
		return itms[ix];
	}

	/// <summary>
	/// True once obtained, even with none left; only a negative count gives false.
	/// </summary>
	public static bool SumiItm(int itm) {
		return SuuItm(itm) >= 0;
	}

	public static bool SumiItm0(int ix) {
		return SuuItm0(ix) >= 0;
	}

	/// <summary>
	/// Refuses at MAX_STOCK and returns false; a never-obtained -1 becomes 1.
	/// </summary>
	public static bool IncItm(int ix) {
		int suu = itms[ix];
		if (suu >= MAX_STOCK) {
			return false;
		}			
		if (suu < 0) {
			suu = 0;
		}			
		suu ++;
		itms[ix] = suu;
		return true;
	}

	public static void DecItm(int ix) {
		int suu = itms[ix];
		suu --;
		itms[ix] = suu;
	}

	/// <summary>
	/// Treats a never-obtained item as 0, clamps at MAX_STOCK and always returns true. Example: a
	/// count of 97 plus 5 gives 99.
	/// </summary>
	public static bool AddItm(int ix, int val) {
		int suu = itms[ix];
		if (suu < 0) {
			suu = 0;
		}
		suu += val;
		if (suu > MAX_STOCK) {
			suu = MAX_STOCK;
		}			
		itms[ix] = suu;
		return true;
	}

	/// <summary>
	/// Index 0 holds the total from MakeSuuStgClr; levels 1 to SUU_LV_STG count stages won at least
	/// that many times.
	/// </summary>
	public static int SuuStgClr(int area) {
		return _suuStgClr[area][0];
	}

	public static int SuuStgClr(int area, int lv) {
		return _suuStgClr[area][lv];
	}

	/// <summary>
	/// Example: an area with stage wins 0, 2 and 6 gives 2, 2, 1 and 1 for levels 1 to 4, and 0 + 2
	/// + 4 = 6 at index 0.
	/// </summary>
	public static void MakeSuuStgClr () {
		int suuArea = Data.AREA_NM.Length;
		_suuStgClr = new int[suuArea][];
		for (int ai=0; ai<suuArea; ai++) {
			_suuStgClr[ai] = new int[SUU_LV_STG+1];
			int suuStg = Data.GetSuuStg(ai);
			for (int si=0; si<suuStg; si++) {
				Save.Area area = Save.areas[ai][si];
				for (int lv=1; lv<=SUU_LV_STG; lv++) {
					_suuStgClr[ai][lv]
					+= area.suuWin >= lv ? 1: 0;
				}
				_suuStgClr[ai][0] += area.suuWin>SUU_LV_STG? SUU_LV_STG:area.suuWin;
			}
		}
	}
	
	public struct Quest {
		public int id;
		public bool isNet;
		public QSTS sts;
		public long dt;
		public int suuHassei;
		public int suu;
		public int suuClr;
	}
	
	/// <summary>
	/// Ends any current quest and resets the list to the master quests, all at rest.
	/// </summary>
	public static void ClearQuest() {
		qno = -1;
		qround = 0;
		quests.Clear();
		InitQuests();
	}
	
	/// <summary>
	/// Position in quests of the entry with this id and net flag, or -1. Positions shift when
	/// LoseQuest removes an entry.
	/// </summary>
	private static int QuestIx(bool isNet, int qid) {
		int ix = 0;
		foreach(Quest q in quests) {
			if(q.id == qid && q.isNet == isNet) {
				return ix;
			}
			ix++;
		}
		return -1;
	}
	
	/// <summary>
	/// Quest is a struct, so the reset copy must be written back into the list.
	/// </summary>
	private static bool InitQuest(bool isNet, int qid) {
		int ix = QuestIx(isNet, qid);
		if (ix < 0) {
			return false;
		}
		Quest q = quests[ix];
		quests[ix] = InitQuest(q);
		return true;
	}
	
	public static Quest InitQuest(Quest q) {
		q.sts = QSTS.rest;
		q.suuHassei = 0;
		q.suu = 0;
		q.suuClr = 0;
		return q;
	}
	
	/// <summary>
	/// Adds each non-net quest id below Data.SuuQuest() that is not yet in the list. The reset copy
	/// from InitQuest is not used, and a new Quest already has rest status and zero counters.
	/// </summary>
	private static void InitQuests() {
		for(int i=0; i<Data.SuuQuest(); i++) {
			if (QuestIx(false, i) >= 0) {
				continue;
			}
			Quest q = new Quest ();
			q.id = i;
			q.isNet = false;
			InitQuest(q);
			quests.Add(q);
		}
	}
	
	public static bool StsQuestRest(int no) {
		return quests[no].sts == QSTS.rest;
	}
	
	public static bool StsQuestOk(int no) {
		return quests[no].sts == QSTS.start;
	}
	
	public static bool AriQuest() {
		foreach(Quest q in quests) {
			if (q.sts == QSTS.start || q.sts == QSTS.win) {
				return true;
			}
		}
		return false;
	}
	
	public static bool AriNewQuest() {
		foreach(Quest q in quests) {
			if (q.sts == QSTS.start && q.suu == 0) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Sets the status to start, stamps the time in ticks and counts an occurrence; the copy is
	/// written back because Quest is a struct.
	/// </summary>
	public static void HasseiQuest(int no) {
		Quest q = quests[no];
		q.sts = QSTS.start;
		q.dt = DateTime.Now.Ticks;
		q.suuHassei++;
		quests[no] = q;
	}
	
	public static void ReplayQuest(int no) {
		HasseiQuest(no);
	}
	
	/// <summary>
	/// Does nothing while a quest is being played (qno non-negative); a removal shifts the indexes
	/// of later entries.
	/// </summary>
	public static void LoseQuest(int no) {
		if (qno >= 0) {
			return;
		}
		quests.RemoveAt(no);
	}
	
	/// <summary>
	/// Counts a clear; the current play ends only when this quest is the current one.
	/// </summary>
	public static void WinQuest(int no) {
		Quest q = quests[no];
		q.sts = QSTS.win;
		q.suuClr++;
		quests[no] = q;
		if (no == qno) {
			EndQuest();
		}
	}
	
	/// <summary>
	/// Makes this the current quest from round 0 and counts a play, which AriNewQuest checks for.
	/// </summary>
	public static void PlayQuest(int no) {
		qno = no; 
		qround = 0;
		Quest q = quests[no];
		q.suu++;
		quests[no] = q;
	}
	
	private static void EndQuest() {
		if (qno < 0) {
			return;
		}
		qno = -1;
		qround = 0;
	}
	
	/// <summary>
	/// qno must be non-negative, as it is after PlayQuest and before EndQuest.
	/// </summary>
	public static Quest NowQuest() {
		return quests[qno];
	}
	
	public static Data.QINF QuestInf(Quest q) {
		return Data.GetQuest(q.id);
	}
	
	public static Data.QINF NowQuestInf() {
		return QuestInf(NowQuest());
	}
	
	/// <summary>
	/// Looks up the current round by the quest's master id and qround.
	/// </summary>
	public static Data.QROUND NowQuestRound() {
		int qid = NowQuestInf().id;
		return Data.GetQround(qid, qround);
	}

	/// <summary>
	/// With _sgs null, the next MakeSgs has no previous table and adds nothing to the newSgs list.
	/// </summary>
	public static void ClearNewSgs() {
		_sgs = null;
	}

	/// <summary>
	/// Rebuilds a 999-entry table. Battle entries per area and level are true when every stage is
	/// cleared at that level, and survival entries compare survs with the Data.USES thresholds.
	/// Per-keitou entries start true and are cleared by any character of that keitou that fails
	/// them. SG_BTL_ALL and SG_COMP_ALL are true only when no battle entry, or no SG_FROM_COMP
	/// entry, is false. Indexes newly true against the previous table are appended to the stored
	/// newSgs list.
	/// </summary>
	private static void MakeSgs() {
		bool[] bss = null;
		if (_sgs != null) {
			bss = new bool[_sgs.Length];
			_sgs.CopyTo(bss, 0);
		}
		int l = 999;
		_sgs = new bool[l];
		int ix;
		bool okKemuri = true;
		ix = Data.SG_FROM_BTL; 
		int suuArea = Data.AREA_NM.Length;
		for (int ai=0; ai<suuArea; ai++) {
			int suuStg = Data.GetSuuStg(ai);

			//聖域
			for (int sta=1; sta<=SUU_LV_STG; sta++) {	
				_sgs[ix] = SuuStgClr(ai, sta) == suuStg;
				if (! _sgs[ix]) {
					okKemuri = false;
				}
				ix++;
			}

			//こくおーとか
			int D = Data.DANKAI_USE_WIN;
			// Areas whose AREA2KEI is -1 use the SG_SURV_ALL block; others take block ai-1 counted
			// from SG_FROM_SURV.
			int ixui = ((Data.AREA2KEI[ai] == -1) ? Data.SG_SURV_ALL : Data.SG_FROM_SURV + (ai-1) * D);
			
			for(int ix0=0; ix0<D; ix0++) {
				int ixBtl = ixui + ix0;
				_sgs[ixBtl] = survs[ai] >= Data.USES[ix0];
			}
		}
		if (okKemuri) {
			_sgs[Data.SG_BTL_ALL] = true;
		}
		for(int i=0; i<Data.KEITOU_NAME.Length; i++) {
			//召喚
			_sgs[Data.SG_FROM_COMP+i] = true; 
			for (int dni=0; dni<Data.DANKAI_USE_WIN; dni++) {
				//使用勝利
				ix = Data.SG_FROM_USE+i*Data.DANKAI_USE_WIN+dni;
				_sgs[ix] = true;
				//ＳＴ
				ix = Data.SG_FROM_WIN+i*Data.DANKAI_USE_WIN+dni;
				_sgs[ix] = true;
			}
		}
		okKemuri = true;
		int suuChr = Data.getSuuChr();
		for (int kind=0; kind<suuChr; kind++) {
			//入手条件
			RekiChara ri = GetRekiChr(kind);
			Data.ChrInf inf = Data.getChrInf(kind);
			if (inf.srt == 0) {
				continue;
			}
			ix = Data.SG_FROM_COMP+(int)inf.Keitou;
			// SumiSg here only tells whether an earlier character has already cleared the entry.
			if (SumiSg(ix) && ri.asrt == 0) {
				_sgs[ix] = false;
				okKemuri = false;
			}
			for (int dni=0; dni<Data.DANKAI_USE_WIN; dni++) {
				//使用勝利
				ix = Data.SG_FROM_USE+(int)inf.Keitou*Data.DANKAI_USE_WIN+dni;
				if (SumiSg(ix) && ri.suus[1] < Data.USES[dni]) {
					_sgs[ix] = false;
				}
				//ＳＴ
				ix = Data.SG_FROM_WIN+(int)inf.Keitou*Data.DANKAI_USE_WIN+dni;
				if (SumiSg(ix) && ri.suus[2] < Data.USES[dni]) { 
					_sgs[ix] = false; 
				}
			}	
		}
		_sgs[Data.SG_COMP_ALL] = okKemuri;
		
		// An index is added when it is true now, was false or absent before, and is not already
		// listed. Example: a stored "5" with index 9 newly true becomes "5,9".
		if (bss != null) {
			string strNewSgs = GetStrNewSgs();
			int[] ns = GetNewSgs(strNewSgs);
			for(int i=0; i<l; i++) {
				bool ari = false;
				for(int j=0; j<ns.Length; j++) {
					if (ns[j] == i) {
						ari = true;
						break;
					}
				}
				if (ari) {
					continue;
				}
				if (SumiSg(i)) {
					if (bss.Length <= i || ! bss[i]) {
						if (strNewSgs.Length > 0) {
							strNewSgs += ",";
						}
						strNewSgs += i;
					}
				}
			}
			// SetStrNewSgs does not call PlayerPrefs.Save.
			SetStrNewSgs(strNewSgs);
		}
	}

	public static bool SumiSg(int sg) {
		return _sgs[sg];
	}

	public static int SuuSumiSg() {
		int r = 0;
		for(int i=0; i<_sgs.Length; i++) {
			if (SumiSg(i)) {
				r++;
			}
		}
		return r;
	}

	/// <summary>
	/// Parses a comma list: an empty string gives an empty array and "3,17" gives {3, 17}. A
	/// non-numeric entry makes Int32.Parse throw.
	/// </summary>
	public static int[] GetNewSgs(string strSgs) {
		if (strSgs.Length <= 0) {
			return new int[0];
		}
		string[] bs = strSgs.Split(new char[]{','});
		int[] sgs = new int[bs.Length];
		for (int i=0; i<sgs.Length; i++) {
			sgs[i] = Int32.Parse(bs[i]);
		}
		return sgs;
	}

	public static int[] GetNewSgs() {
		return GetNewSgs(GetStrNewSgs());
	}

	public static void SetNewSgs(int [] sgs) {
		string strSgs = Util.JoinInts(sgs);
		SetStrNewSgs(strSgs);
	}

	private static string GetStrNewSgs() {
		return PlayerPrefs.GetString("newSgs", string.Empty);
	}

	private static void SetStrNewSgs(string strSgs) {
		PlayerPrefs.SetString("newSgs", strSgs);
	}

}
