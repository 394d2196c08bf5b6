/*
 * Runs the camp screen where the player picks an area, a stage and a level, then starts a battle.
 * Start fills the area toggle menu and calls Init, which loads the stage table for Main._area and
 * scrolls to a cell. Selecting a cell calls OnChangeCell, which stores the stage in _ixNow and
 * shows its info. OnClickBtn copies _ixNow and the level toggle into Main and Save, then loads the
 * Battle scene. An area change goes through OnChgMenuArea, which clears the table before Init
 * refills it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CampBtl : MonoBehaviour, IChangeCell, IChangeMenuTgl {

	[SerializeField]
	Inf1 _infArea;
	[SerializeField]
	SuuPerInf[] _infLvs;
	[SerializeField]
	Inf1[] _infStgs;
	[SerializeField]
	GameObject _infStgsBase;

	[SerializeField]
	GameObject[] _contents;

	[SerializeField]
	Toggle[] _tabs;

	[SerializeField]
	AnmNew _new;

	[SerializeField]
	BtlTableViewController _table;

	[SerializeField]
	MenuTgl _menuArea;

	[SerializeField]
	MenuTgl _menuTgl;

	/// <summary>
	/// Stage number of the selected cell, -1 until a cell is chosen; -2 marks the survival entry.
	/// </summary>
	private int _ixNow = -1;
	/// <summary>
	/// Index of the chosen level toggle; OnClickBtn turns it into a level.
	/// </summary>
	int ixLv;

	[SerializeField]
	Btn _btn;

	/// <summary>
	/// Area for which Main._noStg was set; Init scrolls to that stage only while the shown area is
	/// still this one.
	/// </summary>
	private int _svArea;

	public void OnChgTab(int ix) {
		ChgTab(ix);
	}

	/// <summary>
	/// Shows the content that matches the toggle. The sound plays only when the tab turns on and
	/// skipSE is false. When tab 1 turns off, the new badge follows Save.AriNewQuest; turning off
	/// any other tab hides the badge.
	/// </summary>
	public void ChgTab(int ix, bool skipSE = false) {
		_contents[ix].SetActive(_tabs[ix].isOn);
		if (_tabs[ix].isOn) {
			if (!skipSE) {
				AppSound.playSe(AppSound.SE_ON);
			}
		} else if (ix == 1) {
			_new.gameObject.SetActive(Save.AriNewQuest());
		} else {
			_new.gameObject.SetActive(false);
		}
	}

	public void GoNewTab() {
		_tabs[1].isOn = true;
		ChgTab(1, true);
	}

	/// <summary>
	/// Switches to tab 0 without sound and records the area in _svArea, so that Init scrolls to stg
	/// instead of the default cell.
	/// </summary>
	public void GoAreaStg(int area, int stg) {
		_tabs[0].isOn = true;
		ChgTab(0, true);
		_svArea = area;
		Main._area = area;
		Main._noStg = stg;
		// ChgTgl moves the menu, and OnChgMenuArea then reads _menuArea._ixNow back into
		// Main._area and rebuilds the table.
		_menuArea.ChgTgl(area);
		OnChgMenuArea();
	}

	public void OnChgMenuArea() {
		Main._area = _menuArea._ixNow;
		_table.DelCellAll();
		Init();
	}

	public void OnChgMenuTgl(int ix) {
		Debug.Log("CampBtl#OnChgMenuTgl " + ix);
		ixLv = ix;
	}

	private void InitMenuLv() {
		_menuTgl.SetHead("选择LV");
		// Toggles are added from the highest level down, with the first one on, so toggle index ix
		// means level 4 - ix. OnClickBtn uses the same mapping.
		for (int i = 3; i >= 0; i--) {
			_menuTgl.AddTgl("LV " + Chara.StrLv(i+1), i==3, true);
		}
		_menuTgl.SetListener(this);
	}

	private void HideMenuLv() {
		_menuTgl.gameObject.SetActive(false);		
	}

	private void ViewMenuLv() {
		_menuTgl.gameObject.SetActive(true);		
	}

	public void OnClickBtn() {

		// A battle needs at least one member in a deck.
		if (!Save.AriDeckIn()) {
			AlertViewController.Show("NG", "请先将队员放入甲板");
			return;
		}
		
		Main._noStg = _ixNow;
		Save.survNow = 0;
		print("CampBtl#OnClickBtn _noStg=" + Main._noStg + " area=" + Main._area);
		// Survival entry: records the area and carries up to 5 elixirs. For example, 8 owned gives
		// 5 and 2 owned gives 2. With none, survItm is left as it was.
		if (Main._noStg == -2) {
			Save.survArea = Main._area;
			if (Save.SuuItm0(Data.NO_ITM_ELIX) > 0) {
				Save.survItm = Mathf.Min(Save.SuuItm0(Data.NO_ITM_ELIX), 5);
			}
			Save.SaveDt();
		}

		// Toggle index to level: ixLv 0 gives (3-0)+1 = 4, and ixLv 3 gives 1.
		Main._lv = ((3 - ixLv) + 1);
		Save.SaveSceneCamp();
		SceneManager.LoadScene("Battle");
	}

	private void Init() {
		int suuStg = Data.GetSuuStg(Main._area);
		// Percent of cleared stage-level pairs. For example, 5 stages × Save.SUU_LV_STG levels is
		// the denominator for suuClr.
		int suuStgLv = suuStg * Save.SUU_LV_STG;
		int suuClr = Save.SuuStgClr(Main._area);
		_infArea.View(Data.AREA_NM[Main._area] + "区域", Util.GetPer(suuClr, suuStgLv));

		bool arClr = false;
		int kei = Data.AREA2KEI[Main._area];
		// Area types 0 and up, and -2, count as cleared once every stage is cleared. Type -1
		// counts as cleared only when every area is fully cleared. Any other type stays false.
		if (kei >= 0 || kei == -2) {
			arClr = (suuClr >= suuStg);

		} else if (kei == -1) {
			arClr = true;
			for (int i=0; i<Data.AREA_NM.Length; i++) {
				if (Save.SuuStgClr(i) < Data.GetSuuStg(i)) {
					arClr = false;
					break;
				}
			}
		}

		// Starts at the row index from LoadData, moves one row further when the area is cleared,
		// and is replaced by Main._noStg when returning to the same area with a stage set.
		int noRst = _table.LoadData(Main._area, arClr);
		if (arClr) {
			noRst++;
		}
		if (Main._area == _svArea && Main._noStg >= 0) {
			noRst = Main._noStg;
		}
		_table.SetChangeCellListener(this);
		_table.ToCell(noRst, true);

		Camp.Instance.ChgBg(Data.AREA_BG[Main._area]);

		// One line per level, showing that level's cleared stages out of suuStg.
		for (int i=0; i<Save.SUU_LV_STG; i++) {
			_infLvs[i].View("LV "+Chara.StrLv(i+1), Save.SuuStgClr(Main._area, i+1), suuStg, string.Empty);
		}
	}

	private void Start () {

		Data.InitTableRect(_table);

		int suuArea = Data.AREA_NM.Length;
		Debug.Log("CampBtl#Start area suu=" + suuArea);
		for (int i=0; i<suuArea; i++) {
			// Areas beyond activeAreas, or inactive ones, get a "？？？" placeholder toggle.
			if (i < Save.activeAreas.Length && Save.activeAreas[i]) {
				Toggle tgl = _menuArea.AddTgl(Data.AREA_NM[i], i == Main._area, true);
				// The new marker goes on active areas that are not selected and whose first stage
				// has no wins.
				if (!tgl.isOn && Save.areas[i][0].suuWin == 0) {
					AnmNew newMk = tgl.transform.FindChild("IconNew").GetComponent<AnmNew>();
					newMk.gameObject.SetActive(true);
				}
			} else {
				_menuArea.AddTgl("？？？", false, false);
			}
		}
		_menuArea.SetChangeTglDelegate(OnChgMenuArea);
		// Lets the first Init restore the stage held in Main._noStg.
		_svArea = Main._area;

		// The level menu stays hidden until a stage with 4 or more wins is selected.
		HideMenuLv();
		InitMenuLv();

		Init();

		_tabs[1].interactable = Save.AriQuest();
		if (!Save.AriNewQuest()) {
			_new.gameObject.SetActive(false);
		}

	}

	void Update() {
	}

    public void OnChangeCell(int ixCell) {
		_ixNow = _table.GetData(ixCell).noStg;

		HideMenuLv();

		_infStgs[2].gameObject.SetActive(false);

		// A stage is locked while the stage before it has no wins. Stage 0 is never locked this
		// way.
		if (_ixNow > 0 && Save.areas[Main._area][_ixNow-1].suuWin == 0) {
			_infStgsBase.SetActive(false);
			_btn.StopBtn();

		} else if (_ixNow == -2) {
			_infStgs[0].View("最高纪录", Save.StrRen(Save.survs[Main._area]));
			_infStgs[1].View("报酬", Data.SURV_CP_MIN + "～" + Data.SURV_CP_MAX + "CP");
			_infStgsBase.SetActive(true);
			_btn.StartBtn("战斗开始");

		} else {
			Save.Area area = Save.areas[Main._area][_ixNow];
			_infStgs[0].View("胜利次数", string.Empty + area.suuWin);
			_infStgs[1].View("下一回获得CP", string.Empty + Save.GetDbgPrize(Main._area, _ixNow));

			if (area.suuWin >= 4) {
				ViewMenuLv();
			}

			Data.StgInf inf = Data.GetStgInf(Main._area, _ixNow);
			string strPrize = null;
			bool isWin = area.suuWin > 0;
			// Only the first matching prize kind is shown, checked in this order: area unlock,
			// deck, CP, item, monster, stock. It reads "？？？？？" until the stage is won. "完成"
			// appears only after a win and never for an item prize.
			bool okSumi = true;
			if (inf.Area >= 0) {
				strPrize = Data.AREA_NM[inf.Area] + "开放区域";

			} else if (inf.Deck) {
				strPrize = "增加队伍";

			} else if (inf.Cp > 0) {
				strPrize = "财宝" + inf.Cp + " CP";

			} else if (inf.Itm != 0) {
				strPrize = Data.getItmInf(Save.IxItm(inf.Itm)).nm;
				okSumi = false;

			} else if (inf.Mons >= 0) {
				strPrize = Data.getChrInf(inf.Mons).nm + "可以召唤";

			} else if (inf.SuuStock > 0) {
				strPrize = "队员空位" + inf.SuuStock + "个";
			}
			if (strPrize != null) {
				_infStgs[2].View(isWin ? strPrize : "？？？？？", isWin && okSumi ? "完成" : string.Empty);
				_infStgs[2].gameObject.SetActive(true);
			}

			_infStgsBase.SetActive(true);
			_btn.StartBtn("战斗开始");
		}
	}

}
