using System;
using UnityEngine;

/// <summary>
/// Small helpers shared by both scenes: time, number formats, the save password, UI sizes,
/// platform checks and the outside links (mail, store, support page).
/// </summary>
public static class Util {
	/// <summary>App version shown in the report mails.</summary>
	public const string VER = "1.0.0";

	/// <summary>
	/// Now in 100 ns ticks, the unit of DateTime.Ticks; callers divide by 10,000,000 for seconds.
	/// </summary>
	public static long GetNowTime() {
		return DateTime.Now.Ticks;
	}

	/// <summary>
	/// Whole percentage rounded down, e.g. 3 of 8 gives "37%"; an empty whole gives "0%".
	/// </summary>
	public static string GetPer(int suu, int all) {
		return (all <= 0 ? 0 : suu * 100L / all) + "%";
	}

	/// <summary>
	/// A saved byte read back as a signed value: item counts are written as bytes, so the
	/// never-obtained -1 comes back as 255 and is turned into -1 again.
	/// </summary>
	public static int Byte2Int(byte b) {
		return b > 127 ? b - 256 : b;
	}

	/// <summary>
	/// Comma list, the form Save.GetNewSgs splits; an empty array gives "".
	/// </summary>
	public static string JoinInts(int[] ary) {
		return string.Join(",", Array.ConvertAll(ary, i => i.ToString()));
	}

	/// <summary>
	/// Random password of len characters to type back by hand, so look-alike letters and digits
	/// (0 O 1 I l) are left out. Save keeps the first 9 and adds the start time to make the key.
	/// </summary>
	public static string MakePswd(int len) {
		const string CHRS = "ABCDEFGHJKLMNPQRSTUVWXYZabcdefghijkmnopqrstuvwxyz23456789";
		char[] cs = new char[len];
		for (int i=0; i<len; i++) {
			cs[i] = CHRS[UnityEngine.Random.Range(0, CHRS.Length)];
		}
		return new string(cs);
	}

	public static void SetScale(GameObject go, float x, float y) {
		go.transform.localScale = new Vector3(x, y, go.transform.localScale.z);
	}

	/// <summary>Width of a UI object (its RectTransform's sizeDelta.x).</summary>
	public static void SetW(GameObject go, float w) {
		RectTransform rect = go.GetComponent<RectTransform>();
		Vector2 sz = rect.sizeDelta;
		sz.x = w;
		rect.sizeDelta = sz;
	}

	/// <summary>Touch devices: a press there is not a hover, so the battle board treats it differently.</summary>
	public static bool isMobile() {
		return Application.platform == RuntimePlatform.Android
			|| Application.platform == RuntimePlatform.IPhonePlayer;
	}

	/// <summary>
	/// Shuffles the first n entries in place (Fisher-Yates); n 0 or beyond the length means all.
	/// </summary>
	public static void shuffle(int[] ary, int n) {
		if (n <= 0 || n > ary.Length) {
			n = ary.Length;
		}
		for (int i=n-1; i>0; i--) {
			int j = UnityEngine.Random.Range(0, i + 1);
			int t = ary[i];
			ary[i] = ary[j];
			ary[j] = t;
		}
	}

	/// <summary>
	/// Android API level from the OS text ("Android OS 4.4.2 / API-19 (...)"); 0 when not Android
	/// or unknown.
	/// </summary>
	public static int GetAndroidAPILevel() {
		if (Application.platform != RuntimePlatform.Android) {
			return 0;
		}
		string os = SystemInfo.operatingSystem ?? string.Empty;
		int ix = os.IndexOf("API-");
		int lv = 0;
		if (ix < 0) {
			return 0;
		}
		for (ix += 4; ix < os.Length && char.IsDigit(os[ix]); ix++) {
			lv = lv * 10 + (os[ix] - '0');
		}
		return lv;
	}

	/// <summary>Mail to the support address; without a subject it is a plain inquiry.</summary>
	public static void goMail(string subject = null, string body = null) {
		if (subject == null) {
			subject = "召唤场 Ver." + VER + "　咨询";
		}
		Application.OpenURL("mailto:" + Data.MAIL_SUPPORT
			+ "?subject=" + Uri.EscapeDataString(subject)
			+ "&body=" + Uri.EscapeDataString(body ?? string.Empty));
	}

	/// <summary>The game's store page, for a review.</summary>
	public static void goMarket() {
		Application.OpenURL(Data.URL_MARKET);
	}

	public static void goSupport() {
		Application.OpenURL(Data.URL_SUPPORT);
	}
}
