using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Root of the camp scene ("Camp"). The scene gives it:
///  _canvas    the camp UI's root Canvas (Data.InitCamera sizes the tables from it)
///  _imgBg     full-screen background Image
///  _loading   full-screen cover Image shown while waiting (ads, cloud save); give it its own
///             Canvas so it can be lifted over a popup's canvas
///  _tabs      the tab bar's Toggles in one ToggleGroup, each onValueChanged -> OnChgTab(i)
///  _contents  one object per tab: 0 battle (CampBtl, with CampQuest as its second inner tab),
///             1 units (CampUnit), 2 items (ItmTableViewController), 3 encyclopedia (CampZkn),
///             4 titles (CampSg) — the order of Data.TAB_BG
///  _newTabs   a "New!" AnmNew per tab (null where a tab has none)
///  _campUnit, _itmTable  the CampUnit and the item list inside those tabs
///  _option    the settings panel (CampOption), over the tabs; its open and close buttons call
///             OnClickOption, and _newOption is the "New!" on the open button
/// </summary>
public class Camp : Manager {
	/// <summary>Leaderboard of the best CP, beside Data.IDS_LB_SURV.</summary>
	public const string ID_LB_CP = "YOUR_LEADERBOARD_ID_CP";

	static Camp _instance;
	/// <summary>The tab shown last, shown again when the camp comes back.</summary>
	static int _ixTabSv = 1;

	[SerializeField] Canvas _canvas;
	[SerializeField] Image _imgBg;
	[SerializeField] Image _loading;
	[SerializeField] Toggle[] _tabs;
	[SerializeField] GameObject[] _contents;
	[SerializeField] AnmNew[] _newTabs;
	[SerializeField] CampUnit _campUnit;
	[SerializeField] ItmTableViewController _itmTable;
	[SerializeField] GameObject _option;
	[SerializeField] AnmNew _newOption;

	/// <summary>A new best CP not yet sent to the leaderboard; badges the settings.</summary>
	public bool _newCP;

	int _ixTab = -1;
	string _nmBg;

	public static Camp Instance {
		get { return _instance; }
	}

	/// <summary>
	/// Everything the tabs read in their Start is ready here, before any Start runs.
	/// </summary>
	void Awake() {
		_instance = this;
		Data.InitCamera(_canvas);
		Data.Load();
		Save.Init();
		Init0();
		Save.LoadGameConfig();
		Save.LoadSceneCamp();
		_loading.gameObject.SetActive(false);
	}

	void Start() {
		// A survival or challenge left with "中断" (Main.ConfEndSurvOrQuest quits the app) goes on
		// in Battle where it stopped; finishing or giving up clears survArea / qno first.
		if (Save.qno >= 0 || Save.survArea >= 0) {
			Main._noStg = Save.qno >= 0 ? -3 : -2;
			if (Main._noStg == -2) {
				Main._area = Save.survArea;
			}
			SceneManager.LoadScene("Battle");
			return;
		}
		Save.InitHps();
		AppSound.instance.StartBgm(AppSound.instance.BGM_CAMP);
		_newCP = Save.flgs[17];
		Save.NeedRepaintItm = true;
		_option.SetActive(false);
		_campUnit.Init0();
		ChgTab(_ixTabSv);
	}

	void Update() {
		if (!isConfEnd && Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape)) {
			ConfEnd();
		}
		Save.MsgIfErr();
		// Item counts change in battle and research; the list is rebuilt once it is on screen.
		if (Save.NeedRepaintItm && _itmTable.gameObject.activeInHierarchy) {
			Save.NeedRepaintItm = false;
			_itmTable.LoadData();
		}
	}

	//--------------------------------------------------------------
	// タブ

	public void OnChgTab(int ix) {
		if (_tabs[ix].isOn && ix != _ixTab) {
			AppSound.playSe(AppSound.SE_ON);
			ChgTab(ix);
		}
	}

	/// <summary>
	/// Shows tab ix alone. The battle tab's background is its area's (CampBtl changes it with the
	/// area through ChgBg); the others have their own from Data.TAB_BG.
	/// </summary>
	public void ChgTab(int ix) {
		_ixTab = _ixTabSv = ix;
		_tabs[ix].isOn = true;
		for (int i=0; i<_contents.Length; i++) {
			_contents[i].SetActive(i == ix);
		}
		ChgBg(ix == 0 ? Data.AREA_BG[Main._area] : Data.TAB_BG[ix]);
		InitNewTabs();
	}

	/// <summary>
	/// "New!" where there is something to do: battle when a team can go to a new area or
	/// challenge, units while none is summoned, encyclopedia when research is possible, settings
	/// while a score waits for the leaderboards. The tab on screen has none.
	/// </summary>
	public void InitNewTabs() {
		bool[] news = {
			Save.AriDeckIn() && (Save.AriNewArea() || Save.AriNewQuest()),
			Save.GetSuuChr() == 0,
			false,
			Save.AriKenkyuu(Data.KEITOU.all),
			false,
		};
		for (int i=0; i<_newTabs.Length && i<news.Length; i++) {
			if (_newTabs[i] != null) {
				_newTabs[i].gameObject.SetActive(news[i] && i != _ixTab);
			}
		}
		_newOption.gameObject.SetActive(_newCP || Save.NeedSendSurv());
	}

	public void OnClickOption() {
		AppSound.playSe(_option.activeSelf ? AppSound.SE_OFF : AppSound.SE_ON);
		_option.SetActive(!_option.activeSelf);
		InitNewTabs();
	}

	/// <summary>Background from Resources/Sprites/bg, faded in.</summary>
	public void ChgBg(string nm) {
		if (nm == _nmBg) {
			return;
		}
		_nmBg = nm;
		_imgBg.sprite = Data.BgSpr(nm);
		iTween.ValueTo(_imgBg.gameObject, iTween.Hash("time", 0.5f, "from", 0f, "to", 1f, "onupdate", "UpdateBg", "onupdatetarget", gameObject));
	}

	void UpdateBg(float val) {
		SetAlpha(_imgBg, val);
	}

	//--------------------------------------------------------------
	// ローディング・メッセージ

	/// <summary>
	/// Puts the cover over the screen, its alpha going from "from" to "to" in time seconds (at
	/// once when 0).
	/// </summary>
	public void StartLoading(float from = 0f, float to = 1f, float time = 0f) {
		iTween.Stop(_loading.gameObject);
		_loading.gameObject.SetActive(true);
		SetAlpha(_loading, time > 0f ? from : to);
		if (time > 0f) {
			iTween.ValueTo(_loading.gameObject, iTween.Hash("time", time, "from", from, "to", to, "onupdate", "UpdateLoading", "onupdatetarget", gameObject));
		}
	}

	public void StopLoading() {
		iTween.Stop(_loading.gameObject);
		_loading.gameObject.SetActive(false);
	}

	void UpdateLoading(float val) {
		SetAlpha(_loading, val);
	}

	static void SetAlpha(Image img, float a) {
		Color col = img.color;
		col.a = a;
		img.color = col;
	}

	/// <summary>A message with only an OK button, which calls onOk.</summary>
	public void ViewError(string title, string msg, Action onOk = null) {
		AlertViewController.Show(title, msg, new AlertViewOptions {
			cancelButtonTitle = null,
			okButtonTitle = "OK",
			okButtonDelegate = onOk,
		});
	}

	//--------------------------------------------------------------
	// クラウドセーブ (Data.URL_PHP: PHP_SAVE takes id + base64 data and answers "OK";
	// PHP_LOAD takes id and answers the base64 data, or nothing for an unknown id)

	/// <summary>
	/// Uploads the profile under the player's key. The cover goes over the canvas that asked, so
	/// nothing under it can be pressed meanwhile. onEnd runs when the result is closed.
	/// </summary>
	public void NetSave(Canvas canvas, Action onEnd) {
		StartCoroutine(NetSaveProc(canvas, onEnd));
	}

	IEnumerator NetSaveProc(Canvas canvas, Action onEnd) {
		byte[] bin = Save.BinSave(true);
		if (bin == null) {
			ViewError("保存失败", "无法生成存档数据", onEnd);
			yield break;
		}
		WWWForm form = new WWWForm();
		form.AddField("id", Save.PlayerPswd);
		form.AddField("data", Convert.ToBase64String(bin));
		WWW www = Post(Data.PHP_SAVE, form, canvas);
		yield return www;
		StopLoading();
		if (www.error == null && www.text.Trim() == "OK") {
			// A fresh backup puts the next backup prompt off to its longest gap.
			CampUnit.InitConfBackup();
			ViewError("保存成功", "已保存到云端\n读取时请输入以下ID\n" + Save.GetStrPswd(), onEnd);
		} else {
			ViewError("保存失败", "请确认信号状况之后，再试一次\n" + (www.error ?? www.text), onEnd);
		}
	}

	/// <summary>
	/// Loads the profile saved under the ID the player typed (the form GetStrPswd shows), keeps it
	/// as this device's save and starts the camp again with it.
	/// </summary>
	public void NetLoad(string id, Canvas canvas) {
		StartCoroutine(NetLoadProc(id, canvas));
	}

	IEnumerator NetLoadProc(string id, Canvas canvas) {
		string key = Save.PswdFromStr((id ?? string.Empty).Trim());
		if (key == null) {
			ViewError("读取失败", "ID不正确\n请确认后再输入");
			yield break;
		}
		WWWForm form = new WWWForm();
		form.AddField("id", key);
		WWW www = Post(Data.PHP_LOAD, form, canvas);
		yield return www;
		StopLoading();
		byte[] bin = null;
		if (www.error == null && www.text.Trim().Length > 0) {
			try {
				bin = Convert.FromBase64String(www.text.Trim());
			} catch (FormatException) {
			}
		}
		if (bin == null) {
			ViewError("读取失败", www.error == null ? "没有这个ID的存档" : "请确认信号状况之后，再试一次\n" + www.error);
			yield break;
		}
		Save.BinLoad(bin);
		if (PlayerPrefs.GetInt("sf_lderr") == 1) {
			// A broken download: this device's own save is read back and MsgIfErr reports it.
			Save.LoadDt();
			yield break;
		}
		// The last area, stage and team belong to the profile replaced.
		Save.ClearSceneCamp();
		Save.ClearSceneBattle();
		Save.SaveDt();
		ViewError("读取成功", "已读取云端的存档", () => {
			SceneManager.LoadScene("Camp");
		});
	}

	WWW Post(string php, WWWForm form, Canvas over) {
		StartLoading();
		Canvas cv = _loading.GetComponent<Canvas>();
		if (cv != null && over != null) {
			cv.sortingOrder = Mathf.Max(cv.sortingOrder, over.sortingOrder + 1);
		}
		return new WWW(Data.URL_PHP + php, form);
	}

	//--------------------------------------------------------------
	// ランキング

	/// <summary>
	/// Signs in and sends the scores waiting for the leaderboards: each area's best survival
	/// streak whose flag (flgs[2 + area]) is set, and the best CP while flgs[17] is set. A sent
	/// score's flag is cleared and the profile saved; onEnd gets true when sign-in and every send
	/// worked.
	/// </summary>
	public void RestoreAll(Action<bool> onEnd) {
		StartLoading();
		Social.localUser.Authenticate(ok => {
			if (!ok) {
				StopLoading();
				onEnd(false);
				return;
			}
			int wait = 1;
			bool all = true;
			Action<int, bool> sent = (flg, res) => {
				if (res && flg >= 0) {
					Save.flgs[flg] = false;
				}
				all &= res;
				if (--wait == 0) {
					Save.SaveDt();
					StopLoading();
					onEnd(all);
				}
			};
			for (int i=0; i<Data.IDS_LB_SURV.Length; i++) {
				int flg = 2 + i;
				if (Save.flgs[flg]) {
					wait++;
					Social.ReportScore(Save.survs[i], Data.IDS_LB_SURV[i], res => sent(flg, res));
				}
			}
			if (Save.flgs[17]) {
				wait++;
				Social.ReportScore(Save.MaxCapital, ID_LB_CP, res => sent(17, res));
			}
			sent(-1, true);
		});
	}
}
