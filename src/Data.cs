/*
 * Holds the game's shared static data: UI scaling factors cached from the canvas, element and
 * status tables, title-id arithmetic, and master tables read from CSV resources for characters,
 * moves, items, stages, quests and rounds. Load must run once before any table getter, since every
 * table field starts null. It sorts the character, item and quest lists by srt, numbers the rows
 * whose srt is not 0, tallies per-system counts and the lowest cost, and builds each character's
 * reverse partner lists. The parsing helpers near the end turn CSV text into enum values and
 * negative group or item codes, and row classes call them from their write-only string properties.
 * Many arrays run parallel to an enum or to AREA_NM, so their lengths and orders must change
 * together.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Data : MonoBehaviour {

	//サーバーURL
	public static string URL_SUPPORT = "http://game.example/unity/monfro/afa/";
	public static string URL_PHP = "http://files.example/unity/monfro/php/";
	public static string URL_PHP_TEST = "http://files.example/unity/monfro/phpTest/";

	public static string URL_MARKET = "https://play.google.com/store/apps/details?id=YOUR_APP_ID";
	public static string MAIL_SUPPORT = "support@game.example";
	public static string PHP_RANK = "sendRank.php";
	public static string PHP_SAVE = "hktgAdd.php";
	public static string PHP_LOAD = "hktgGet.php";

	public const string NM_MP = "MP";

	#region スクリーン用	
	/// <summary>
	/// Filled by InitCamera; until it runs they are 0, so camera2uiX/Y and InitTableW/Y produce
	/// zeros.
	/// </summary>
	public static float W_UI, H_UI;	//キャンバスサイズ
	public static float W_UI2, H_UI2;	//キャンバスポジション
	public static float NX_UI, NY_UI;

	/// <summary>
	/// Caches the canvas RectTransform size, anchored position and scale. The scale is multiplied
	/// by 100, so one camera unit maps to 100 × localScale UI units in camera2uiX/Y. The cached
	/// values only change when this is called again.
	/// </summary>
	public static void InitCamera(Canvas canv) {
		RectTransform rect = canv.GetComponent<RectTransform>();
		W_UI = rect.sizeDelta.x;
		H_UI = rect.sizeDelta.y;
		W_UI2 = rect.anchoredPosition.x;
		H_UI2 = rect.anchoredPosition.y;
		NX_UI = 100f * rect.localScale.x;
		NY_UI = 100f * rect.localScale.y;
	}
	/// <summary>
	/// Scales and then offsets: with anchoredPosition.x 0 and localScale.x 0.01, NX_UI is 1 and 3.5
	/// maps to 3.5; with localScale.x 0.02, NX_UI is 2 and 3.5 maps to 7.
	/// </summary>
	public static float camera2uiX(float val) {
		return W_UI2 + val * NX_UI;
	}
	/// <summary>
	/// Same conversion on the y axis, using H_UI2 and NY_UI.
	/// </summary>
	public static float camera2uiY(float val) {
		return H_UI2 + val * NY_UI;
	}
	#endregion
	#region モンスター用

	/// <summary>属性</summary>
	public enum ZOKU {
		/// <summary>
		/// ZOKU values index ZOKU_NAME and ZOKU_IMG directly, so member order must match those
		/// nine-entry arrays.
		/// </summary>
		none,
		fire,
		thunder,
		ice,
		water,
		yami,
		doku,
		sei,
		plnt
	};

	/// <summary>属性名</summary>
	public static string[] ZOKU_NAME = { "没有", "火", "风", "冰", "水", "暗", "毒", "圣", "地"};
	/// <summary>属性アイコン画像</summary>
	public static string[] ZOKU_IMG = {
	string.Empty,
	"symbol01","symbol21","symbol06","item07",
	"symbol25","food19","symbol27","symbol04"
};

	/// <summary>属性アイコンスプライト</summary>
	public static Sprite ZokuSpr(ZOKU zoku) {
		// The ZOKU_IMG entry for none is empty, so none builds the bare folder path.
		// Resources.Load returns null when no sprite exists at a path, and that null is passed on
		// to the caller.
		string path = "Sprites/zoku/" + ZOKU_IMG[(int)zoku];
		Sprite spr = Resources.Load<Sprite>(path);
		return spr;
	}

	/// <summary>属性倍率（百）</summary>
	public static int getZokuPar(ZOKU from, ZOKU to) {
		// Returns a percentage adjustment, not a multiplier. The same element on both sides gives
		// -50, the listed pairs give +50, thunder against plnt gives -50, and anything else gives
		// 0. The +50 pairs form two one-way cycles, fire→ice→water→fire and sei→doku→yami→sei:
		// fire against ice is +50, but ice against fire is 0. Because equality is tested first,
		// none against none also yields -50.
		if (from == to) return -50;
		if (from == ZOKU.fire && to == ZOKU.ice) return 50;
		if (from == ZOKU.ice && to == ZOKU.water) return 50;
		if (from == ZOKU.water && to == ZOKU.fire) return 50;
		if (from == ZOKU.sei && to == ZOKU.doku) return 50;
		if (from == ZOKU.doku && to == ZOKU.yami) return 50;
		if (from == ZOKU.yami && to == ZOKU.sei) return 50;
		if (from == ZOKU.thunder && to == ZOKU.plnt) return -50;
		return 0;
	}

	/// <summary>状態</summary>
	public enum SICK {
		/// <summary>
		/// Member order matches the nine entries of each SICK_* array below, which are indexed by
		/// (int)SICK. SICK_SUU counts the members by reflection, so adding a member means growing
		/// every array in step.
		/// </summary>
		none,
		fire,
		wind,
		ice,
		water,
		yami,
		doku,
		sei,
		plnt
	};
	/// <summary>状態数</summary>
	public static int SICK_SUU = System.Enum.GetNames(typeof(SICK)).Length;
	/// <summary>状態持続ターン</summary>
	public static int[] SICK_TURN = {
	0,
	1,2,1,0,
	3,4,3,3
};
	/// <summary>状態発生確率</summary>
	public static int[] SICK_PER = {
	0,
	30,30,30,30,
	70,70,60,50
};
	/// <summary>状態色</summary>
	public static Color[] SICK_COL = {
	Color.white,
	Color.red,Color.yellow,Color.cyan,Color.blue,
	Color.black,Color.green,Color.gray,Color.magenta
};
	/// <summary>状態開始文</summary>
	public static string[] SICK_MSG_START = {
	string.Empty,
	"被火焰包围","MP无法增加","被冻住了","MP全部流失",
	"物理防御变为0","中毒了","受到的伤害减半","敏捷剩下一半"
};
	/// <summary>状態終了文</summary>
	public static string[] SICK_MSG_END = {
	string.Empty,
	"熄灭火焰","解除对MP的增加中止","解除冰冻",string.Empty,
	"物理防御恢复到原样","解毒","受到的伤害恢复到原样","敏捷恢复到原样"
};
	/// <summary>状態中文</summary>
	public static string[] SICK_MSG_UPD = {
	string.Empty,
	"被火焰包围","MP没有增加","被冻住了",string.Empty,
	"物理防御减少中","中毒了","伤害持续减少中","敏捷减少中"
};

	/// <summary>番号から状態</summary>
	public static SICK Ix2Sick(int ix) {
		// Maps 1–8 to the SICK member with that value, and everything else, including 0 and
		// negatives, to none. For 1–8 the result equals a plain cast because the enum order is the
		// same.
		switch (ix) {
		case 1: return SICK.fire;
		case 2: return SICK.wind;
		case 3: return SICK.ice;
		case 4: return SICK.water;
		case 5: return SICK.yami;
		case 6: return SICK.doku;
		case 7: return SICK.sei;
		case 8: return SICK.plnt;
		default: return SICK.none;
		}
	}
	/// <summary>属性から状態</summary>
	public static SICK Zoku2Sick(ZOKU zoku) {
		// Pairs each ZOKU with the SICK at the same position, so thunder gives wind. none, and any
		// value outside the enum, gives SICK.none.
		switch (zoku) {
		case ZOKU.fire: return SICK.fire;
		case ZOKU.thunder: return SICK.wind;
		case ZOKU.ice: return SICK.ice;
		case ZOKU.water: return SICK.water;
		case ZOKU.yami: return SICK.yami;
		case ZOKU.doku: return SICK.doku;
		case ZOKU.sei: return SICK.sei;
		case ZOKU.plnt: return SICK.plnt;
		default: return SICK.none;
		}
	}
	/// <summary>状態を解除する状態</summary>
	public static SICK KaijoSick(SICK sick) {
		// Returns the condition that clears the given one. fire and ice clear each other, as do
		// wind and plnt, and water is cleared by fire. yami, sei and doku form a cycle: sei clears
		// yami, doku clears sei and yami clears doku. none maps to none.
		switch (sick) {
		case SICK.fire: return SICK.ice;
		case SICK.wind: return SICK.plnt;
		case SICK.ice: return SICK.fire;
		case SICK.water: return SICK.fire;
		case SICK.yami: return SICK.sei;
		case SICK.doku: return SICK.yami;
		case SICK.sei: return SICK.doku;
		case SICK.plnt: return SICK.wind;
		default: return SICK.none;
		}
	}

	/// <summary>ソート名</summary>
	public static string[] NM_SORT = { "种类", "LV", "必需的CP", "属性", "最大HP", "最大MP", "攻击力", "物理防御", "敏捷"};
	/// <summary>
	/// Parsed from text by GetEffectByStr, which falls back to Attack for unrecognised values.
	/// </summary>
	public enum EFFECT {
		Attack,
		Fire,
		Ice,
		Thunder,
		Gakin,
		Down,
		Baku
	};
	/// <summary>
	/// Eight rows of nine 0/1 flags; every row has the same length.
	/// </summary>
	public static int[][] FIELDS = {
new int[]{0,1,0,0,1,0,0,1,0},
new int[]{1,1,1,0,0,0,0,0,0},
new int[]{1,1,1,0,1,0,0,1,0},
new int[]{0,1,0,1,1,1,0,1,0},
new int[]{0,1,0,0,1,0,1,1,1},
new int[]{0,0,0,1,1,1,1,1,1},
new int[]{1,1,1,1,1,1,0,0,0},
new int[]{1,0,1,1,0,1,1,0,1}
};

	/// <summary>系統</summary>
	public enum KEITOU {
		/// <summary>
		/// all is pinned to -1 so that ajin starts at 0. The real members 0–9 index KEITOU_NAME,
		/// KEITOU_RYAKU, KEITOU_ITM, the SG_NM_USE rows and the _suuKei counters, all of which are
		/// ten long.
		/// </summary>
		all = -1,
		ajin,
		kemono,
		dragon,
		human,
		devil,      //魔界
		zombi,
		umi,
		taiyou,
		seirei,
		tenkai,
	};
	/// <summary>系統名</summary>
	public static string[] KEITOU_NAME = { "亚人", "鸟兽", "龙", "人类", "魔界", "丧尸", "海洋", "太阳", "精灵", "天界" };
	/// <summary>系統略称</summary>
	public static string[] KEITOU_RYAKU = { "亚人", "鸟兽", "龙", "人类", "魔界", "丧尸", "海洋", "太阳", "精灵", "天界" };
	/// <summary>系統アイテムID</summary>
	public static int[] KEITOU_ITM = { Data.KEI_ITM_1, Data.KEI_ITM_11, Data.KEI_ITM_14, Data.KEI_ITM_18, Data.KEI_ITM_16, Data.KEI_ITM_17, Data.KEI_ITM_19, Data.KEI_ITM_22, Data.KEI_ITM_23, Data.KEI_ITM_20 };
	public static float[] CP_RETS = { 0, 0.3f, 0.4f, 0.5f, .6f };
	/// <summary>タブ背景</summary>
	public static string[] TAB_BG = { string.Empty, "mi_vaultA01_c", "shop07_a", "library02_b", "library02_b" };

	#endregion

	#region サバイバル用
	public const int SURV_CP_REN = 3;
	public const int SURV_CP_MIN = 100;
	public const int SURV_CP_ZOU = 50;
	public const int SURV_CP_MAX = 500;
	public const int MAX_SURV = 999999999;
	public static string[] AREA_NM = { "练习场", "洞窟", "草原", "森林", "斗技场", 
"龙之谷", "冥界", "魔界", "海", "火山", "太阳之地", "天界" };
	public static string[] AREA_BG = { "training01_b", "cave01","ad_plain02_a", "forest01_c", "catedlal05_b",
"ic33", "cy02", "ic13", "ad_sea13", "cave02", "DLrealm_b", "ic05" };
	/// <summary>
	/// Read from AREA_NM during static initialisation; Load reads one stage file per area name, so
	/// adding a name to AREA_NM also requires a matching stage file.
	/// </summary>
	private static int SUU_AREA = AREA_NM.Length;

	public static string[] IDS_LB_SURV = { "YOUR_LEADERBOARD_ID_0", "YOUR_LEADERBOARD_ID_1", "YOUR_LEADERBOARD_ID_2",
 "YOUR_LEADERBOARD_ID_3", "YOUR_LEADERBOARD_ID_4", "YOUR_LEADERBOARD_ID_5", "YOUR_LEADERBOARD_ID_6",
"YOUR_LEADERBOARD_ID_7", "YOUR_LEADERBOARD_ID_8", "YOUR_LEADERBOARD_ID_9", "YOUR_LEADERBOARD_ID_10", "YOUR_LEADERBOARD_ID_11" };
	/// <summary>
	/// Twelve entries, one per AREA_NM entry. Non-negative values fall within KEITOU_NAME's 0–9
	/// index range, while -1 and -2 fall outside it.
	/// </summary>
	public static int[] AREA2KEI = { -1, 0, 1, 8,
3, 2, 5, 4, 6, -2, 7, 9
};

	#endregion

	#region 称号用
	/// <summary>
	/// Title ids come in blocks: 0–47 battle, 99 battle-all, 100 plus a KEITOU index, 120
	/// complete-all, 200 and 300 plus row × 5 + tier, 400 plus (area − 1) × 5 + tier, and 500 plus
	/// an extra count.
	/// </summary>
	public const int SG_FROM_BTL = 0;
	public const int SG_BTL_ALL = 99;
	public const int SG_FROM_COMP = 100;
	public const int SG_COMP_ALL = 120;
	public const int SG_FROM_USE = 200;
	public const int SG_FROM_WIN = 300;
	public const int SG_FROM_SURV = 400;
	public const int SG_SURV_ALL = 500;

	/// <summary>
	/// Indexed directly by battle title ids 0–47, four names per area in AREA_NM order, matching
	/// SgEx's area = sg / 4. The last row of empty strings lies beyond id 47 and is never produced
	/// by Srt2Sg.
	/// </summary>
	public static string[] SG_NM_BTL = { "练习生", "脱离初学者", "练习之鬼", "练习场的主人",
    "探险队员", "探险队长", "有名的探险家", "传说中的探险家",
    "草原猎人", "草原的风", "原野跑者", "金色的草原",
    "非法狩猎者", "森林警卫队", "密林猎人", "密林的王者",
    "参加者", "常胜者", "优胜者", "进入殿堂",
    "寻龙者", "戏龙者", "猎龙者", "龙畏者", 
    "玷污死亡者", " 复活者", "死灵术士", "阎魔大王",
    "夜行者", "撕裂黑暗者", "黑暗帝王", "魔鬼同行者", 
    "偷猎者", "海贼", "海贼王", "波塞冬",
    "吃瓜群众", "消防员", "医疗队", "巨灵",
    "盗墓贼", "考古学家", "挖掘王", "被咒者", 
    "天的敌人", "神畏者",  "挑天者", "弑神者",
    string.Empty, string.Empty, string.Empty, string.Empty
};
	/// <summary>
	/// Ten rows in KEITOU order with five tiers each. SgNm reads [row][tier] for both the 200 and
	/// 300 blocks, so every row needs DANKAI_USE_WIN names.
	/// </summary>
	private static string[][] SG_NM_USE = {
    new string[]{"哥布林", "橡木","精灵","巨像","现人神"},
    new string[]{"狼", "虎","朱雀","百兽之王","神兽"},
    new string[]{"飞龙", "真龙","青龙","龙王","龙神"},
    new string[]{"盗贼", "战士","骑士","王","伟人"},
    new string[]{"恶魔", "魔战士","撒旦","魔王","魔界神"},
    new string[]{"丧尸", "食尸鬼","骸骨","冥王","哈迪斯"},
    new string[]{"龟", "人鱼","魚人","海王","海神"},
    new string[]{"木乃伊", "芭丝特","阿努比斯","法老","太阳神"},
    new string[]{"史莱姆", "植物","妖精","精灵","世界树"},
    new string[]{"天使", "圣战士","战神","天神","创造神"}
};
	/// <summary>
	/// SgEx prints USES[tier] as the required count, and the array's length fixes DANKAI_USE_WIN.
	/// </summary>
	public static int[] USES = { 1, 5, 10, 20, 30 };

	/// <summary>
	/// Block width used by Srt2Sg, SgNm and SgEx to split an offset into row = offset / 5 and tier
	/// = offset % 5. Static initialisers run in textual order, and USES sits above this line, so it
	/// is already set when this line reads it.
	/// </summary>
	public static int DANKAI_USE_WIN = USES.Length;
	public static int[] SG_SUU_CATS = { 49, 11, 50, 50, 60 };

    /// <summary>
    /// Turns a display position into a title id by walking the blocks in order. Positions 0–47 map
    /// to ids 0–47 and 48 maps to 99. Then 49–58 map to 100–109 and 59 to 120. After that come 50
    /// ids at 200–249, 50 at 300–349, 55 at 400–454 and five at 500–504. For example, position 170
    /// loses 60, then 50, then 50, leaving 10, so it returns 410. Positions from 220 upward return
    /// -1.
    /// </summary>
    public static int Srt2Sg(int ix) {
		if (ix < 48) {
			return SG_FROM_BTL + ix;
		}
		if (ix == 48) {
			return SG_BTL_ALL;
		}
		if (ix <= 49 + KEITOU_NAME.Length - 1) {
			return SG_FROM_COMP + ix - 49;
		}
		if( ix == 49 + KEITOU_NAME.Length) {
			return SG_COMP_ALL;
		}
		ix -= 49 + KEITOU_NAME.Length + 1;
        if (ix < KEITOU_NAME.Length * DANKAI_USE_WIN) {
            // r * DANKAI_USE_WIN + c rebuilds the offset, so ids inside each block are contiguous.
            int r = ix / DANKAI_USE_WIN;
            int c = ix % DANKAI_USE_WIN;
            return SG_FROM_USE + r * DANKAI_USE_WIN + c;
        }
        ix -= KEITOU_NAME.Length * DANKAI_USE_WIN;
        if (ix < KEITOU_NAME.Length * DANKAI_USE_WIN) {
            int r = ix / DANKAI_USE_WIN;
            int c = ix % DANKAI_USE_WIN;
            return SG_FROM_WIN + r * DANKAI_USE_WIN + c;
        }
        ix -= KEITOU_NAME.Length * DANKAI_USE_WIN;
		if (ix < (AREA_NM.Length - 1) * DANKAI_USE_WIN) {
			int r = ix / DANKAI_USE_WIN;
			int c = ix % DANKAI_USE_WIN;
			return SG_FROM_SURV + r * DANKAI_USE_WIN + c;
		}
		ix -= ( AREA_NM.Length - 1) * DANKAI_USE_WIN;
		if (ix < 5) {
			return SG_SURV_ALL + ix;
		}
		ix -= 5;
		return -1;
    }
	/// <summary>
	/// Inverse of Srt2Sg by linear search over every position below SuuSg(), so each call rescans
	/// all positions and writes a log line through SuuSg. Ids that Srt2Sg never produces, such as
	/// 110–119, return -1.
	/// </summary>
	public static int Sg2Srt(int sg) {
		for (int i = 0, m = SuuSg(); i < m; i++) {
			if (Srt2Sg(i) == sg)
				return i;
		}
		return -1;
    }
    public static int SuuSg() {
        // Counts positions by finding the first one, from 200 up to SUU_SG, where Srt2Sg returns
        // -1. With ten KEITOU names, five tiers and twelve areas, that count is 220. If no
        // negative result appears below SUU_SG, the starting value 200 is returned.
        int rt = SG_FROM_USE;
        for (int i = rt; i < SUU_SG; i++) {
            if (Srt2Sg(i) < 0) {
                rt = i; break;
            }
        }

        // Writes to the Unity log on every call, including each call made by Sg2Srt.
        print("Data#SuuSg " + rt);
        return rt;
    }

	/// <summary>key: SG</summary>
	public static string SgNm(int sg) {
		// Checks thresholds from the highest block down, and tests the exact ids 120 and 99 before
		// the ranges that contain them. This keeps 120 out of the KEITOU_NAME lookup and 99 out of
		// SG_NM_BTL. Survival-all ids append their excess over 500 as +n, so 503 gets +3. Negative
		// ids reach the final fallback.
		if (sg >= SG_SURV_ALL) {
			int ren = sg - SG_SURV_ALL;
			string stt = "无差别级的霸者";
			if (ren > 0)
				stt += "+" + ren;
			return stt;
		}
		if (sg >= SG_FROM_SURV) {
            // The +1 skips area 0, which has no survival titles. For id 407: area = 7/5+1 = 2 (草原)
            // and tier 2, giving "草原的霸者+2".
            int area = (sg - SG_FROM_SURV) / DANKAI_USE_WIN + 1;
            int ren = (sg - SG_FROM_SURV) % DANKAI_USE_WIN;
			string stt = AREA_NM[area] + "的霸者";
			if (ren > 0)
				stt += "+" + ren;
			return stt;
		}
		if (sg >= SG_FROM_WIN) {
			// For id 312, the offset 12 gives row 2 and tier 2, so the name is SG_NM_USE[2][2]
			// followed by the suffix.
			int r = (sg - SG_FROM_WIN) / DANKAI_USE_WIN;
			int c= (sg - SG_FROM_WIN) % DANKAI_USE_WIN;
			return SG_NM_USE[r][c] + "杀手";
		}
        if (sg >= SG_FROM_USE) {
            int r = (sg - SG_FROM_USE) / DANKAI_USE_WIN;
            int c = (sg - SG_FROM_USE) % DANKAI_USE_WIN;
            return SG_NM_USE[r][c] + "使者";
        }
        if (sg == SG_COMP_ALL) {
            return  "召唤师之王" ;
        }
        if (sg >= SG_FROM_COMP) {
            // Only ids 100–109 have a KEITOU_NAME entry; Srt2Sg produces no other id between 100
            // and 119.
            return KEITOU_NAME[sg - SG_FROM_COMP] + "大师";
        }
        if (sg == SG_BTL_ALL) {
            return "召唤场之王";
        }
        if (sg >= SG_FROM_BTL) {
            // Concatenating string.Empty turns a null entry into an empty string instead of null.
            return  SG_NM_BTL[sg] + string.Empty;
        }
        return "名称未定";
    }

	/// <summary>
	/// Builds a title's condition text with the same block order as SgNm. The tier indexes USES for
	/// the count shown, so the first branch reads USES[sg - 500] and expects ids 500–504.
	/// </summary>
	public static string SgEx(int sg) {
		if (sg >= SG_SURV_ALL) {
			int ren = sg - SG_SURV_ALL;
			return "在练习场的化险为夷关" + Save.StrRen(USES[ren]) + ".";
		}
		if (sg >= SG_FROM_SURV) {
            int area = (sg - SG_FROM_SURV) / DANKAI_USE_WIN + 1;
            int ren = (sg - SG_FROM_SURV) % DANKAI_USE_WIN;
			return AREA_NM[area] + "化险为夷" + Save.StrRen(USES[ren]) + ".";
		}
		if (sg >= SG_FROM_WIN) {
			int kei = (sg - SG_FROM_WIN) / DANKAI_USE_WIN;
			int ren= (sg - SG_FROM_WIN) % DANKAI_USE_WIN;
			return KEITOU_NAME[kei] + "系已击败全种类" + USES[ren] + "次以上";
		}
        if (sg >= SG_FROM_USE) {
            int kei = (sg - SG_FROM_USE) / DANKAI_USE_WIN;
            int ren = (sg - SG_FROM_USE) % DANKAI_USE_WIN;
            return KEITOU_NAME[kei] + "系的全种类已在" + USES[ren] + "次战斗中使用";
        }
        if (sg == SG_COMP_ALL) {
            return "图鉴100%达成";
        }
        if (sg >= SG_FROM_COMP) {
            return KEITOU_NAME[sg - SG_FROM_COMP] + "系100%达成";
        }
        if (sg == SG_BTL_ALL) {
            return "全区域100%达成";
        }
        if (sg >= SG_FROM_BTL) {
            // Battle ids come four per area. Id 9 gives area 9 / 4 = 2 and level 9 % 4 + 1 = 2, so
            // the text names AREA_NM[2] and level 2 through Chara.StrLv. Id 47 is the last: area
            // 11, level 4.
            int area = sg / 4;
            int lv = (sg % 4) + 1;
            return AREA_NM[area] + "区域所有关卡的Lv" + Chara.StrLv(lv) + " 通关";
        }
        return string.Empty;
    }
	#endregion

	#region マスター

	#region モンスター

	/// <summary>table[.csv] Chara</summary>
	public class ChrInf : MasterBase {
        /// <summary>
        /// Catalogue number set by Data.Load, counting up from 1 over rows whose srt is not 0, in
        /// srt order; rows with srt 0 keep 0.
        /// </summary>
        public int no;

		private ZOKU _zoku;
		private KEITOU _keitou;

		/// <summary>
		/// Parallel arrays parsed from kenkyuuS: entry i pairs partner code _kenkyuuAite[i] with
		/// result ixPal _kenkyuuKekka[i].
		/// </summary>
		private int[] _kenkyuuAite;
		private int[] _kenkyuuKekka;
		/// <summary>
		/// Filled by Data.Load, not by parsing. _kenkyuu0 holds the ixPal of each counted character
		/// that has a pair resulting in this character, and _kenkyuu1 holds the partner code from
		/// that pair. _moto1s[j] holds the concrete ixPal candidates that _kenkyuu1[j] expands to.
		/// </summary>
		public int[] _kenkyuu0;
		public int[] _kenkyuu1;
		public int[][] _moto1s;

		/// <summary>
		/// Fixed at five slots and filled one per column through waza0–waza4 and kei0–kei4; unset
		/// slots stay 0.
		/// </summary>
		private int[] _wazas = new int[5];
		private int[] _keis = new int[5];

		public int srt { get; private set; }
		public string nm { get; private set; }
		public int mhp { get; private set; }
		public int mmp { get; private set; }
		public int atk { get; private set; }
		public int def { get; private set; }
		public int spd { get; private set; }
		/// <summary>
		/// Each write-only string property converts raw text into its typed field on assignment and
		/// returns null when read. Read the values through zoku, Keitou, Keis and the kenkyuu
		/// arrays.
		/// </summary>
		public string zokuS { private set { _zoku = Data.GetZokuByStr(value); } get { return null; } }
		public ZOKU zoku { get { return _zoku; } }
		public int cost { get; private set; }
		public int waza0 { get { return _wazas[0]; } private set { _wazas[0] = value; } }
		public int waza1 { get { return _wazas[1]; } private set { _wazas[1] = value; } }
		public int waza2 { get { return _wazas[2]; } private set { _wazas[2] = value; } }
		public int waza3 { get { return _wazas[3]; } private set { _wazas[3] = value; } }
		public int waza4 { get { return _wazas[4]; } private set { _wazas[4] = value; } }
		public int[] waza { get { return _wazas; } }
		public string img { get; private set; }
		public string keitouS { private set { _keitou = Data.GetKeitouByStr(value); } get { return null; } }
		public KEITOU Keitou { get { return _keitou; } }
		public string kei0 { private set { _keis[0] = Data.GetAiteByStr(value); } get { return null; } }
		public string kei1 { private set { _keis[1] = Data.GetAiteByStr(value); } get { return null; } }
		public string kei2 { private set { _keis[2] = Data.GetAiteByStr(value); } get { return null; } }
		public string kei3 { private set { _keis[3] = Data.GetAiteByStr(value); } get { return null; } }
		public string kei4 { private set { _keis[4] = Data.GetAiteByStr(value); } get { return null; } }
		public int[] Keis { get { return _keis; } }
		public int ixPal { get; private set; }
		public string kenkyuuS {
			private set {
				// Splits on single spaces into partner/result pairs: "KEI_FIRE 12 5 30" gives
				// partners [-100, 5] and results [12, 30]. The arrays are allocated before the
				// parity check, so an odd count such as "5 30 7" leaves one pair of zeros. An
				// empty string splits into one token and yields empty arrays. Result tokens go
				// through int.Parse and throw on non-numeric text.
				string[] ss = value.Split(' ');
				int max = ss.Length;
				int n2 = max / 2;
				_kenkyuuAite = new int[n2];
				_kenkyuuKekka = new int[n2];
				if (n2 * 2 != max) {
					return ;
				}
				int inn = 0;
				for (int i = 0; i < max; i += 2) {
					_kenkyuuAite[inn] = Data.GetAiteByStr(ss[i]);
					_kenkyuuKekka[inn] = int.Parse(ss[i + 1]);
                    inn++;
				}
			}
			get { return null; }
		}
		public int[] kenkyuuAite { get { return _kenkyuuAite; } }
		public int[] kenkyuuKekka { get { return _kenkyuuKekka; } }
	}

	/// <summary>
	/// Negative partner codes. GetKenkyuuMoto treats -1, and codes at KEI_ITM_0 (-1000) or below,
	/// as single values. Codes strictly between -1000 and -1, such as KEI_DRAGON or KEI_KING, stand
	/// for groups matched against each character's Keis.
	/// </summary>
	public const int KEI_MONO = -1;
    public const int KEI_DRAGON = -9;

    public const int KEI_HUMAN = -10;
	public const int KEI_GOB = -11;
	public const int KEI_ORK = -12;
    public const int KEI_ELF = -13;

    public const int KEI_DEVIL = -14;//魔界
	public const int KEI_ZOMBI = -20;

	public const int KEI_KEMONO = -30;
	public const int KEI_TORI = -31;

	public const int KEI_FIRE = -100;
	public const int KEI_MIZU = -101;
	public const int KEI_ICE = -102;
	public const int KEI_PLNT = -103;
	public const int KEI_WIND = -104;
	public const int KEI_MAGIC = -109;

	public const int KEI_YUMI = -110;
	public const int KEI_BATTLE = -111;
	public const int KEI_KNIGHT = -112;
	public const int KEI_SEI = -120;
	public const int KEI_REI = -121;
	public const int KEI_AKU = -122;
	public const int KEI_DEKA = -140;
	public const int KEI_PTI = -141;
	public const int KEI_KATAI = -142;
	public const int KEI_HANE = -160;

	public const int KEI_KING = -170;

	/// <summary>
	/// Item codes run from -1000 to -1024, plus -1099; GetItmByStr recognises only -1000 to -1024
	/// by name.
	/// </summary>
	public const int KEI_ITM_0 = -1000;
	public const int KEI_ITM_1 = -1001;
	public const int KEI_ITM_2 = -1002;
	public const int KEI_ITM_3 = -1003;
	public const int KEI_ITM_4 = -1004;
	public const int KEI_ITM_5 = -1005;
	public const int KEI_ITM_6 = -1006;
	public const int KEI_ITM_7 = -1007;
	public const int KEI_ITM_8 = -1008;
	public const int KEI_ITM_9 = -1009;
	public const int KEI_ITM_10 = -1010;
	public const int KEI_ITM_11 = -1011;
	public const int KEI_ITM_12 = -1012;
	public const int KEI_ITM_13 = -1013;
	public const int KEI_ITM_14 = -1014;
	public const int KEI_ITM_15 = -1015;
	public const int KEI_ITM_16 = -1016;
	public const int KEI_ITM_17 = -1017;
	public const int KEI_ITM_18 = -1018;
	public const int KEI_ITM_19 = -1019;
	public const int KEI_ITM_20 = -1020;
	public const int KEI_ITM_21 = -1021;
	public const int KEI_ITM_22 = -1022;
	public const int KEI_ITM_23 = -1023;
	public const int KEI_ITM_24 = -1024;
    public const int KEI_ITM_ = -1099;

    /// <summary>
    /// Also serves as the loaded flag: Data.Load returns early while this is non-null.
    /// </summary>
    private static Data.ChrMasterTable _chrInfs = null;
    /// <summary>
    /// Smallest cost among counted characters. Load seeds it with MAX_SURV so any real cost is
    /// lower; it stays at that value if no row is counted.
    /// </summary>
    private static int _minCost = 0;
    private static int _suuZkn = 0;
    public static int SuuZkn {
		get { return _suuZkn; }
	}
    /// <summary>
    /// Counted characters per KEITOU, indexed by (int)KEITOU. SuuKei throws before Load has run, or
    /// for an index outside 0–9.
    /// </summary>
    private static int[] _suuKei = null;
    public static int SuuKei(int ixKei) {
		return _suuKei[ixKei];
	}
	
    private class ChrMasterTable : MasterTableBase<ChrInf> {

        private static readonly string FilePath = "Csvs/chrs";

        public void Load() {
            Load(FilePath);
        }
    }

    public static ChrInf getChrInf(int kind) {
		// Looks up by ixPal, not by position; List.Find returns null when no row matches.
		return _chrInfs.All.Find(chr => chr.ixPal == kind);
    }
	public static ChrInf getChrInf0(int ix) {
		// Positional access into the list as sorted by srt in Load, so positions differ from
		// ixPal.
		return _chrInfs.All[ix];
	}
    /// <summary>All.Count</summary>
    public static int getSuuChr() {
        return _chrInfs.All.Count;
    }
    /// <summary>All</summary>
    public static List<ChrInf> getChrInfs() {
        return _chrInfs.All;
    }
    public static int MinCost {  get { return _minCost;} }

    #endregion
    #region 技

	/// <summary>table[.csv] Waza</summary>
	public class WazaInf : MasterBase {
		/// <summary>
		/// _butsuri is true only when the column text is exactly "1"; _ef falls back to Attack for
		/// unrecognised text.
		/// </summary>
		private ZOKU _zoku;
		private bool _butsuri;
		private EFFECT _ef;

		public string nm { get; private set; }
		public int atk { get; private set; }
		public int mp { get; private set; }
		public int dist { get; private set; }
		public int type { get; private set; }
		public int spd { get; private set; }
		public string zokuS { private set { _zoku = Data.GetZokuByStr(value); } get { return null; } }
		public ZOKU zoku { get { return _zoku; } }
		public string butsuriS { private set { _butsuri = value.Equals("1"); } get { return null; } }
		public bool butsuri { get { return _butsuri; } }
		public string effectS { private set { _ef = Data.GetEffectByStr(value); } get { return null; } }
		public EFFECT ef { get { return _ef; } }

	}

    private class WazaMasterTable : MasterTableBase<WazaInf> {

        private static readonly string FilePath = "Csvs/wazas";

        public void Load() { Load(FilePath); }
    }

    /// <summary>技テーブル</summary>
    public static WazaInf getWazaInf(int kind) {
		// Indexes by row position. Load does not sort the move table, so kind must equal the row's
		// position in file order.
		return _wazaInfs.All[kind];
    }

    #endregion
    #region 道具
    /// <summary>table[.csv] Itm</summary>
    public class ItmInf : MasterBase {

		/// <summary>
		/// Numbered by Data.Load the same way as ChrInf.no: 1 upward over rows whose srt is not 0,
		/// in srt order.
		/// </summary>
		public int no;
		public int srt { get; private set; }
		public string nm { get; private set; }
		public int type { get; private set; }
		public int ix { get; private set; }
		public string img { get; private set; }
    }

    private class ItmMasterTable : MasterTableBase<ItmInf> {

        private static readonly string FilePath = "Csvs/itms";

        public void Load() { Load(FilePath); }
    }
	
    #endregion item

    #region フィールド用マスターテーブル一覧

	#region モンスター

    /// <summary>技データテーブル</summary>
    private static WazaMasterTable _wazaInfs = null;

    #endregion
	#region 道具

    /// <summary>道具データテーブル</summary>
    private static ItmMasterTable _itmInfs = null;
    /// <summary>
    /// Number of items whose srt is not 0, counted in Load.
    /// </summary>
    private static int _suuZknItm = 0;
	public const int MAX_SUU_ITM = 99;
	public const int NO_ITM_ELIX = 25;

    public static ItmInf getItmInf(int kind) {
		// Looks up by ix, not by position, and returns null when nothing matches.
		return _itmInfs.All.Find(itm => itm.ix == kind);
    }
	public static ItmInf getItmInf0(int ix) {
		return _itmInfs.All[ix];
	}
    public static int getSuuItm() {
        return _itmInfs.All.Count;
    }
	public int SuuZknItm { get { return _suuZknItm; } }
    public static Sprite GetSprItm(string fnm) {
        string path = "Sprites/itm/" + fnm;
        Sprite spr = Resources.Load<Sprite>(path);
        return spr;
    }

	#endregion

	#region 戦闘

	/// <summary>table[.csv] Stg</summary>
	public class StgInf : MasterBase {

		/// <summary>
		/// Set from itmS. One assignment changes at most one of _itm, _deck, _suuStock, _area, _cp
		/// or _mons; the rest keep these defaults, so -1 means the stage has no such setting.
		/// </summary>
		private int _itm = 0;
		private int _suuStock = 0;
		private bool _deck = false;
		private int[][] _enes = new int[3][];
		private int _mons = -1;
		private int _cp = -1;
		private int _area = -1;

		public int[] EnesOfRow(int row) { return _enes[row]; }
		public int Mons {
			get { return _mons; }
		}
		public int Itm {
			get { return _itm; }
		}
		public int Cp {
			get { return _cp; }
		}
		public int Area {
			get { return _area; }
		}

		public int SuuStock {
			get { return _suuStock; }
		}
		public bool Deck {
			get { return _deck; }
		}
		private void SetEnes(string value, int row) {
			string[] ss = value.Split(' ');

			// Splitting an empty string still yields one empty token, so the explicit check gives
			// a zero-length row instead of a failing int.Parse. "3 7 12" becomes [3, 7, 12].
			int max = value.Equals(string.Empty) ? 0 : ss.Length;
			_enes[row] = new int[max];
			for (int i = 0; i < max; i++) {
				_enes[row][i] = int.Parse(ss[i]);
			}
		}
		public string r0 { private set { SetEnes(value, 0); } get { return null; } }
		public string r1 { private set { SetEnes(value, 1); } get { return null; } }
		public string r2 { private set { SetEnes(value, 2); } get { return null; } }

		public string itmS {
			private set {
				// Item names are tried first: "KEI_ITM_5" stores -1005 in _itm and stops. Any
				// other text leaves _itm at 0 and is tested against the prefixes in order.
				// "STOCK3" sets _suuStock to 3, "AREA2" sets _area to 2, "CP150" sets _cp to 150,
				// plain digits set _mons, and an empty string sets nothing. Each prefix needs
				// digits after it; a bare "CP" skips its branch, reaches int.Parse and throws.
				_itm = Data.GetItmByStr(value);
				if (_itm < 0) return;
				if (value.Equals("DECK")) {
					_deck = true; return;
				}
				if (value.Length > 5 && value.Substring(0, 5).Equals("STOCK")) {
					_suuStock = int.Parse(value.Substring(5)); return;
				}
				if (value.Length > 4 && value.Substring(0, 4).Equals("AREA")) {
					_area = int.Parse(value.Substring(4)); return;
				}
				if (value.Length > 2 && value.Substring(0, 2).Equals("CP")) {
					_cp = int.Parse(value.Substring(2)); return;
				}
				if (!value.Equals(string.Empty))
					_mons = int.Parse(value); return;
			}
			get { return null; }
		}
		
	}
	public const int Q_SUU_FIRST_STOCK = 3;

    private class StgMasterTable : MasterTableBase<StgInf> {
        private static readonly string FilePath = "Csvs/stgs";
        /// <summary>
        /// Appends the area index to the path, so area 3 reads Csvs/stgs3. Data.Load calls this for
        /// 0 up to SUU_AREA - 1.
        /// </summary>
        public void Load(int area) { Load(FilePath + area); }
    }
    /// <summary>クエスト</summary>
    public class QINF : MasterBase {
        /// <summary>
        /// Both are filled by Data.Load: no is the position among quests whose srt is not 0, and
        /// suuRound is the count of QROUND rows with this id.
        /// </summary>
        public int no;
        public int suuRound;
        public int id { get; private set; }
		public int srt { get; private set; }
		public string nm { get; private set; }
		public string ex { get; private set; }
		public int cp { get; private set; }
		public int jkn { get; private set; }
		public int map { get; private set; }
		public int kigen { get; private set; }

        /// <summary>
        /// jkn selects a condition kind: 0 is none, positive is a cost, -1 to -999 is a level, and
        /// exactly -1000 (KEI_ITM_0) is the only-kind. Values below -1000 satisfy none of the four
        /// checks.
        /// </summary>
        public bool isJknNone() {
            return jkn == 0;
        }
        public bool isJknCost() {
            return jkn > 0;
        }
        public bool isJknLv() {
            return jkn < 0 && jkn > KEI_ITM_0;
        }
        public bool isJknOnly() {
            return jkn == KEI_ITM_0;
        }
    }
    /// <summary>１クエスト複数Ｒあり</summary>
    public class QROUND : MasterBase {
        public int qid { get; private set; }
        public int ord { get; private set; }
        private int[][] _enes = new int[3][];
        private int[] _fields = new int[2];
        /// <summary>
        /// Returns the live three-row array, not a copy, so a caller that edits it changes the
        /// table row.
        /// </summary>
        public int[][] Enes() { return _enes; }
        public int lv { get; private set; }
        public int boss { get; private set; }
        public int[] field { get { return _fields; } }

        public int turn { get; private set; }
        private void SetEnes(string value, int row) {
            string[] ss = value.Split(' ');

            int max = value.Equals(string.Empty) ? 0 : ss.Length;
            _enes[row] = new int[max];
            for (int i = 0; i < max; i++) {
                _enes[row][i] = int.Parse(ss[i]);
            }
        }
        private void SetFields(string value) {
            string[] ss = value.Split(' ');

            // _fields holds two slots, so f0f1 may list at most two numbers; an empty one keeps both 0.
            for (int i = 0, m = value.Equals(string.Empty) ? 0 : ss.Length; i < m; i++) {
                _fields[i] = int.Parse(ss[i]);
            }
        }
        public string r0 { private set { SetEnes(value, 0); } get { return null; } }
        public string r1 { private set { SetEnes(value, 1); } get { return null; } }
        public string r2 { private set { SetEnes(value, 2); } get { return null; } }

        public string f0f1 { private set { SetFields(value); } get { return null; } }
    }
    private class QuestMasterTable : MasterTableBase<QINF> {

        private static readonly string FilePath = "Csvs/quest";
        public void Load() { Load(FilePath); }
    }
    private class QroundMasterTable : MasterTableBase<QROUND> {
        private static readonly string FilePath = "Csvs/qround";
        public void Load() { Load(FilePath); }
    }
    /// <summary>ステージデータテーブル</summary>
    private static StgMasterTable[] _stgs = null;

	/// <summary>ステージ情報</summary>
	public static StgInf GetStgInf(int area, int stg) {
		// area selects the per-area table and stg selects a row in that file's load order.
		return _stgs[area].All[stg];
	}
	public static int GetSuuStg(int area) {
		return _stgs[area].All.Count;
	}
	public static int GetSuuArea() { return _stgs.Length;}

    private static QuestMasterTable _quests = null;
    private static QroundMasterTable _qrounds = null;
    public static QINF GetQuest(int id) {
        // Returns the first quest with a matching id, or null.
        return _quests.All.Find(row => row.id == id);
    }
    public static int SuuQuest() {
        return _quests.All.Count;
    }
    public static QROUND GetQround(int qid, int no) {
        // Looks up a round by quest id and ord; rounds are not sorted, and null comes back when no
        // row matches.
        return _qrounds.All.Find(row => row.qid == qid && row.ord == no);
    }
    //クエストのラウンド数
    private static int SuuQround(int qid) {
        // Counts every round row for the quest; Load stores the result in each QINF.suuRound.
        return _qrounds.All.FindAll(row => 
            row.qid == qid).Count;
    }

    #endregion

    #endregion

    /// <summary>マスターテーブルを読み込む。</summary>
    public static bool Load() {
		// Loads every master table once; later calls return false without reloading. Characters
		// are sorted, numbered and tallied before their reverse partner lists are built, because
		// GetKenkyuuMoto reads the sorted table through getChrInf0. Rounds are loaded before
		// quests because numbering the quests calls SuuQround.
		if (_chrInfs != null) { return false; }
		_chrInfs = new ChrMasterTable();
		_chrInfs.Load();
		_suuZkn = 0;
		_minCost = MAX_SURV;
		_suuKei = new int[Data.KEITOU_NAME.Length];

		int max = _chrInfs.All.Count;
		// The subtraction comparison sorts by srt ascending. Rows with srt 0 are skipped
		// everywhere below, so they keep no = 0 and stay out of _suuZkn, _suuKei and _minCost.
		_chrInfs.All.Sort((c1, c2) => {
			return c1.srt - c2.srt;
		});
		for (int i = 0; i < max; i++) {
			Data.ChrInf chr = _chrInfs.All[i];
			if (chr.srt == 0) continue;
			_suuZkn++;
			chr.no = _suuZkn;
			// (int)chr.Keitou indexes _suuKei, so every counted character needs a keitou string
			// that GetKeitouByStr recognises; KEITOU.all is -1.
			int ixKei = (int)chr.Keitou;
			_suuKei[ixKei]++;
			_minCost = Mathf.Min(_minCost, chr.cost);
		}
        // For each counted character, takes at most one pair from every counted character, itself
        // included: the first pair whose result equals this ixPal. If character 4 has "KEI_FIRE
        // 12", then character 12 gets _kenkyuu0 [4] and _kenkyuu1 [-100]. Its _moto1s[0] lists
        // every counted character whose Keis contain -100, except 12 itself.
        for (int i = 0; i < max; i++) {
            Data.ChrInf chr = _chrInfs.All[i];
            if (chr.srt == 0) continue;
            ArrayList r = new ArrayList();
            ArrayList r1 = new ArrayList();
            for(int j = 0; j < max; j++){
                Data.ChrInf kan = _chrInfs.All[j];
                if (kan.srt == 0) continue;
                for (int k = 0, m = kan.kenkyuuKekka.Length; k < m; k++) {
                    if (kan.kenkyuuKekka[k] == chr.ixPal) {
                        r.Add(kan.ixPal);
                        r1.Add(kan.kenkyuuAite[k]);
                        // Keeps one entry per partner, even if that partner lists the same result
                        // more than once.
                        break;
                    }
                }
            }
            chr._kenkyuu0 = (int[])r.ToArray(typeof(int));
            chr._kenkyuu1 = (int[])r1.ToArray(typeof(int));
            chr._moto1s = new int[chr._kenkyuu1.Length][];
            for (int j = 0; j < chr._moto1s.Length; j++) {
              ArrayList motos = Data.GetKenkyuuMoto(chr.ixPal,
                  chr._kenkyuu1[j]);
              chr._moto1s[j] = (int[])motos.ToArray(typeof(int));
            }
        }
        _wazaInfs = new WazaMasterTable(); // 技テーブル
		_wazaInfs.Load();
		_itmInfs = new ItmMasterTable();
		_itmInfs.Load();
		_suuZknItm = 0;
		max = _itmInfs.All.Count;
		// Items are sorted and numbered the same way as characters, feeding getItmInf0 and
		// _suuZknItm.
		_itmInfs.All.Sort((c1, c2) => {
			return c1.srt - c2.srt;
		});
		for (int i = 0; i < max; i++) {
			Data.ItmInf itm = _itmInfs.All[i];
			if (itm.srt == 0) continue;
			_suuZknItm++;
			itm.no = _suuZknItm;
		}
		// One stage table per area, stored at the area's index, so GetStgInf and GetSuuArea follow
		// AREA_NM order.
		_stgs = new StgMasterTable[SUU_AREA];
		for (int i = 0; i < SUU_AREA; i++) {
			_stgs[i] = new StgMasterTable();
			_stgs[i].Load(i);
		}
		_qrounds = new QroundMasterTable();   // ラウンドデータテーブル
		_qrounds.Load();
		_quests = new QuestMasterTable();    // クエストデータテーブル
		_quests.Load();
		int suuRow = 0;
		max = _quests.All.Count;
		// Quests are sorted by srt, and numbering skips srt 0 as with characters; suuRound needs
		// _qrounds, which was loaded just above.
		_quests.All.Sort((c1, c2) => {
			return c1.srt - c2.srt;
		});
		for (int i = 0; i < max; i++) {
			Data.QINF qin = _quests.All[i];
			if (qin.srt == 0) continue;
			suuRow++;
			qin.no = suuRow;
			qin.suuRound = SuuQround(qin.id);
        }
        return true;
	}

	void Start () {
        
    }
	
	void Update () {

    }

    /// <summary>属性文字列</summary>
	private static ZOKU GetZokuByStr(string value) {
		// Exact, case-sensitive matching; any other text, including an empty string, yields none.
		if (value.Equals("fire")) return ZOKU.fire;
		if (value.Equals("thunder")) return ZOKU.thunder;
		if (value.Equals("ice")) return ZOKU.ice;
		if (value.Equals("water")) return ZOKU.water;
		if (value.Equals("yami")) return ZOKU.yami;
		if (value.Equals("doku")) return ZOKU.doku;
		if (value.Equals("sei")) return ZOKU.sei;
		if (value.Equals("plnt")) return ZOKU.plnt;
		return ZOKU.none;
	}
	/// <summary>動作文字列</summary>
	private static EFFECT GetEffectByStr(string value) {
		if (value.Equals("Attack")) return EFFECT.Attack;
		if (value.Equals("Fire")) return EFFECT.Fire;
		if (value.Equals("Ice")) return EFFECT.Ice;
		if (value.Equals("Thunder")) return EFFECT.Thunder;
		if (value.Equals("Gakin")) return EFFECT.Gakin;
		if (value.Equals("Down")) return EFFECT.Down;
		if (value.Equals("Baku")) return EFFECT.Baku;
		return EFFECT.Attack;
	}

    /// <summary>系統文字列</summary>
    private static KEITOU GetKeitouByStr(string value) {
        
        // Unknown text returns KEITOU.all (-1), which is not a valid index into the KEITOU arrays.
        if (value.Equals("ajin")) return KEITOU.ajin;
        if (value.Equals("kemono")) return KEITOU.kemono;
        if (value.Equals("dragon")) return KEITOU.dragon;
        if (value.Equals("human")) return KEITOU.human;

        if (value.Equals("tenkai")) return KEITOU.tenkai;
        if (value.Equals("seirei")) return KEITOU.seirei;

        if (value.Equals("zombi")) return KEITOU.zombi;
        if (value.Equals("devil")) return KEITOU.devil;

        if (value.Equals("umi")) return KEITOU.umi;
        if (value.Equals("taiyou")) return KEITOU.taiyou;

        return KEITOU.all;
    }

    /// <summary>
    /// Item names are tried first, and any result below 0 is returned as is. Then come the KEI_*
    /// names, then an empty string as 0, and anything else goes through int.Parse. So "KEI_TORI"
    /// gives -31, "17" gives 17, and an unrecognised name throws FormatException.
    /// </summary>
    private static int GetAiteByStr(string value) {
		int itm = GetItmByStr(value);
		if (itm < 0) return itm;

		if( value.Equals("KEI_KING"))
		return KEI_KING;
		if (value.Equals("KEI_HANE"))
			return KEI_HANE;
		if (value.Equals("KEI_KATAI"))
			return KEI_KATAI;
        if (value.Equals("KEI_PTI"))
			return KEI_PTI;
        if (value.Equals("KEI_DEKA"))
			return KEI_DEKA;
		if (value.Equals("KEI_AKU"))
			return KEI_AKU;
		if (value.Equals("KEI_REI"))
			return KEI_REI;
		if (value.Equals("KEI_SEI"))
			return KEI_SEI;
		if (value.Equals("KEI_KNIGHT"))
			return KEI_KNIGHT;
		if (value.Equals("KEI_BATTLE"))
			return KEI_BATTLE;
		if (value.Equals("KEI_YUMI"))
			return KEI_YUMI;
		if (value.Equals("KEI_MAGIC"))
			return KEI_MAGIC;
		if (value.Equals("KEI_WIND"))
			return KEI_WIND;
		if (value.Equals("KEI_PLNT"))
			return KEI_PLNT;
        if (value.Equals("KEI_ICE"))
            return KEI_ICE;
        if (value.Equals("KEI_MIZU"))
			return KEI_MIZU;
		if (value.Equals("KEI_FIRE"))
			return KEI_FIRE;
		if (value.Equals("KEI_TORI"))
			return KEI_TORI;
		if (value.Equals("KEI_KEMONO"))
			return KEI_KEMONO;
		if (value.Equals("KEI_ZOMBI"))
			return KEI_ZOMBI;
		if (value.Equals("KEI_DEVIL"))
			return KEI_DEVIL;
		if (value.Equals("KEI_ELF"))
			return KEI_ELF;
		if (value.Equals("KEI_ORK"))
			return KEI_ORK;
		if (value.Equals("KEI_GOB"))
			return KEI_GOB;
		if (value.Equals("KEI_HUMAN"))
			return KEI_HUMAN;
		if (value.Equals("KEI_DRAGON"))
			return Data.KEI_DRAGON;
		if (value.Equals("KEI_MONO"))
			return Data.KEI_MONO;
		if (value.Equals(string.Empty))
			return 0;
		return int.Parse(value);
	}

    /// <summary>
    /// Returns 0 for anything that is not a KEI_ITM_0 to KEI_ITM_24 name. Every item code is
    /// negative, so callers detect a match with &lt; 0.
    /// </summary>
    private static int GetItmByStr(string value) {
		if (value.Equals("KEI_ITM_24")) return KEI_ITM_24;
		if (value.Equals("KEI_ITM_23")) return KEI_ITM_23;
		if (value.Equals("KEI_ITM_22")) return KEI_ITM_22;
		if (value.Equals("KEI_ITM_21")) return KEI_ITM_21;
		if (value.Equals("KEI_ITM_20")) return KEI_ITM_20;
		if (value.Equals("KEI_ITM_19")) return KEI_ITM_19;
		if (value.Equals("KEI_ITM_18")) return KEI_ITM_18;
		if (value.Equals("KEI_ITM_17")) return KEI_ITM_17;
		if (value.Equals("KEI_ITM_16")) return KEI_ITM_16;
		if (value.Equals("KEI_ITM_15")) return KEI_ITM_15;
		if (value.Equals("KEI_ITM_14")) return KEI_ITM_14;
		if (value.Equals("KEI_ITM_13")) return KEI_ITM_13;
		if (value.Equals("KEI_ITM_12")) return KEI_ITM_12;
		if (value.Equals("KEI_ITM_11")) return KEI_ITM_11;
		if (value.Equals("KEI_ITM_10")) return KEI_ITM_10;
		if (value.Equals("KEI_ITM_9")) return KEI_ITM_9;
		if (value.Equals("KEI_ITM_8")) return KEI_ITM_8;
		if (value.Equals("KEI_ITM_7")) return KEI_ITM_7;
		if (value.Equals("KEI_ITM_6")) return KEI_ITM_6;
		if (value.Equals("KEI_ITM_5")) return KEI_ITM_5;
		if (value.Equals("KEI_ITM_4")) return KEI_ITM_4;
		if (value.Equals("KEI_ITM_3")) return KEI_ITM_3;
		if (value.Equals("KEI_ITM_2")) return KEI_ITM_2;
		if (value.Equals("KEI_ITM_1")) return KEI_ITM_1;
		if (value.Equals("KEI_ITM_0")) return KEI_ITM_0;
		return 0;
	}

    /// <summary>合成元候補</summary>
    private static ArrayList GetKenkyuuMoto(int kind, int aite) {

        // Expands a partner code into candidate ixPal values, always leaving out kind. E.g. aite
        // -9, with characters 3 and 8 listing KEI_DRAGON and kind 8, returns [3].
        ArrayList motos = new ArrayList();

        // Non-negative values, -1 and item codes of -1000 or lower are taken as one concrete
        // candidate. Codes in between are group codes: each counted character whose Keis contain
        // the code is added once.
        if (aite >= 0 || aite == -1 || aite <= KEI_ITM_0) {
            if (aite != kind && !motos.Contains(aite))
                motos.Add(aite);
        }
        else {
            //系統条件、該当するすべてのモンスターを検索
            for (int i = 0, m = getSuuChr(); i < m; i++) {
                ChrInf chr = getChrInf0(i);
                if (chr.srt == 0) continue;
                for (int j = 0, n = chr.Keis.Length; j < n; j++) {
                    if (chr.Keis[j] == aite) {
                        if (chr.ixPal != kind && !motos.Contains(chr.ixPal))
                            motos.Add(chr.ixPal);
                        break;
                    }
                }
            }
        }
        return motos;
    }

    public static int[] GetKenkyuuMoto2(int kind, int ix) {
        // kind must be a loaded ixPal, since chr is used directly. ix indexes the partner list
        // built in Load, and null is returned outside it.
        ChrInf chr = getChrInf(kind);
        if (ix < 0 || chr._kenkyuu1.Length <= ix) {
            return null;
        }
        return chr._moto1s[ix];
    }

    public static void SetTglKeitou(MenuTgl tgl) {
		// The all-systems entry goes first, so toggle position i + 1 corresponds to KEITOU value
		// i. A system gets its label when Save.SumiItm(KEITOU_ITM[i]) or Save.OkKeitou(i) is true;
		// otherwise it gets a masked label with false as the third argument.
		tgl.AddTglBase("全系统", true, true);
		for (int i = 0, m = KEITOU_RYAKU.Length; i < m; i++) {
			if (Save.SumiItm(KEITOU_ITM[i]) || Save.OkKeitou(i)) {
				tgl.AddTglBase(KEITOU_RYAKU[i], false, true);
			}
			else {
				tgl.AddTglBase("？？？", false, false);
			}
		}
    }

	/// <summary>背景スプライト</summary>
	public static Sprite BgSpr(string fnm) {
		string path = "Sprites/bg/" + fnm;
		Sprite spr = Resources.Load<Sprite>(path);
		return spr;
	}
	/// <summary>
	/// Upper bound for SuuSg's scan; as a const, its value is fixed at compile time regardless of
	/// declaration order.
	/// </summary>
	public const int SUU_SG = 999;
	#endregion

    #region 道具

    public static int GetIxKeiByItm(int itm) {
		// Reverse lookup of KEITOU_ITM: KEI_ITM_14 returns 2, and an item not in the array returns
		// -1.
		for (int i = 0; i < KEITOU_ITM.Length; i++) {
			if (KEITOU_ITM[i] == itm) {
				return i;
			}
		}
		return -1;
	}

    public static string StrItmPlace(int kind) {
        // Shows the stage number 1-based: place {2, 4} becomes AREA_NM[2] followed by "区域 - 5".
        // Returns null when no stage holds the item.
        int[] ss = GetItmPlace(kind);
        if (ss != null) { 
            return AREA_NM[ss[0]] + "区域 - " + ((ss[1] ) + 1);
        }
        return null;
    }
    public static int[] GetItmPlace(int kind) {
        // Scans areas, then stages, in load order and returns the first match, so an item placed
        // in several stages reports only the earliest. Each stage's Itm goes through Save.IxItm
        // before being compared with kind. Requires Load to have run.
        for (int j = GetSuuArea(), i = 0; i < j; i++) {
            for (int k = GetSuuStg(i), m = 0; m < k; m++) {
                Data.StgInf stg = Data.GetStgInf(i, m);
                if (Save.IxItm(stg.Itm) == kind) {
                    return new int[] { i, m };
                }
            }
        }
        return null;
    }
    #endregion

    public static void InitTableW(Component table, RectTransform rect = null) {
        if (rect == null)
            rect = table.GetComponent<RectTransform>();

        // Replaces only the width, with the cached canvas width, and keeps the height; passing
        // rect skips the GetComponent lookup.
        Vector2 pos = rect.sizeDelta;

        pos.x = Data.W_UI;
        rect.sizeDelta = pos;
    }
    public static void InitTableY(Component table, RectTransform rect = null) {
        if (rect == null)
            rect = table.GetComponent<RectTransform>();

        Vector2 pos = rect.anchoredPosition;

        // Sets y to a quarter of the cached canvas height, so H_UI 1920 gives 480; x is kept.
        pos.y = H_UI / 4f;
        rect.anchoredPosition = pos;
    }
    public static void InitTableRect(Component table) {
        // Fetches the RectTransform once and hands it to both helpers; if InitCamera has not run,
        // the width and y both become 0.
        RectTransform rect = table.GetComponent<RectTransform>();
        Data.InitTableW(table, rect);
        Data.InitTableY(table, rect);
    }


}
