/*
 * A popup that lists summonable characters in a table, shows the selected character's stats and
 * skills, and asks for confirmation before calling Shoukan on the CampUnit passed to Show. Show
 * stores that unit statically, loads the prefab once and sets needInit, so Init0 runs on the next
 * Update to fill the menus and the table. Changes in the sort and group menus reload the table,
 * and cell changes arrive through OnChangeCell.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class PopupZknTableView : PopupBase, IChangeCell {
	// 親
	private static CampUnit _oya;
	public static CampUnit Oya {
		get {return _oya;}
	}
	// UI情報
	[SerializeField] private Capital _capital;
	[SerializeField] private StsBtl _sts0;
	[SerializeField] private Wazas _wazas;
	[SerializeField] private ZknTableViewController _unitTable;
	/// <summary>
	/// Static, so the chosen sort is kept between openings of the popup; picking the same sort
	/// again negates it.
	/// </summary>
	public static int _sort;
	[SerializeField] private MenuTgl _menuSort;
	private int _typeKei = -1;	// -1:なし
	[SerializeField] private MenuTgl _menuKei;
	private int _ixNow = -1;

	public static PopupBase Show(CampUnit oya, PopupBtnOptions options=null) {
		_oya = oya;
		if (prefab == null) {
			prefab = Resources.Load("Prefabs/UI/PopupZknTableView") as GameObject;
		}
		PopupBase popup = PopupBase.Show(prefab, options);
		(popup as PopupZknTableView).needInit = true;
		return popup;
	}
	private static GameObject prefab = null;

	private void OnChgMenuSort() {
		int oldSort = _sort;
		// The menu index is 0-based and the sort code is 1-based. The LV entry at index 1 is never
		// added to the menu, so from there the menu follows SortZkn's codes (2 is cost), not NM_SORT.
		_sort = _menuSort._ixNow + 1;
		// Example: with _sort at 3, choosing index 2 again gives -3, and choosing it once more
		// gives 3.
		if (Math.Abs(oldSort) == _sort) {_sort = -oldSort;}
		_unitTable.DelCellAll();
		Init();
		_menuSort.AllOff();
	}
	public void OnChgMenuKei() {
		// Menu index 0 becomes -1, meaning no group filter; index n selects group n-1.
		_typeKei = _menuKei._ixNow-1;
		Init();
	}
	[SerializeField] private Btn _btn;
	public void OnClickBtn() {
		Shoukan();
	}
	public bool needInit = false;
	[SerializeField] private Image _overlay;
	[SerializeField] private GameObject _btns;

	private void Init() {
		Debug.Log("PopupZknTableView#Init typeKei="+_typeKei);
		_unitTable.LoadDataShoukan(_sort, _typeKei);
		_unitTable.SetChangeCellListener(this);
	}
	private void Init0() {
		Data.InitTableRect(_unitTable);
		Debug.Log("PopupZknTableView#Start _unitTable="+_unitTable);
		Init();
		_capital.Repaint();
		_sts0.Init();
		_wazas.Init();

		Debug.Log("PopupZknTableView#Start _menuKei="+_menuKei);
		Data.SetTglKeitou(_menuKei);
		_menuKei.SetChangeTglDelegate(()=>{OnChgMenuKei();});

		// The LV sort (index 1) is left out of the menu.
		for (int i=0; i<Data.NM_SORT.Length; i++) {
			if (i == 1) {continue;} // 名前だけハズす
			_menuSort.AddTglBase(Data.NM_SORT[i], false, true);
		}
		_menuSort.SetChangeTglDelegate(OnChgMenuSort);

		Debug.Log("PopupZknTableView#Start OK");
	}
	private void Awake() {}
	private void Start () {}
	private void Update () {
		// Setup is deferred to Update so that Show can set needInit after the popup is created but
		// before its menus and table are built.
		if (needInit) {
			needInit = false;
			Init0();
		}
	}

	protected override void StartAnimOpen() {
		_btns.SetActive(false);
		iTween.ValueTo (gameObject,iTween.Hash(
			"time", 0.5f,
			"from", 0.1f,
			"to", 1.00f,
			"onupdate", "UpdateAnimOpen",
			"oncomplete", "CompleteAnimOpen"));
	}
	private void UpdateAnimOpen(float val) {
		Color c = _overlay.color;
		c.a = val;
		_overlay.color = c;
	}
	private void CompleteAnimOpen() {
		Debug.Log("PopupZknTableView#CompleteAnimOpen");
		_btns.SetActive(true);
	}

	public void OnChangeCell(int ixCell) {
		// A negative cell index clears the selection; otherwise the table's ixPal for that cell
		// becomes the character index.
		_ixNow = ixCell < 0 ? -1 : _unitTable.GetData(ixCell).ixPal;
		Debug.Log("PopupZknTableView#OnChangeCell ixCell=" + ixCell + " ixNow="+_ixNow);

		// With nothing selected, the panels and the button are hidden; with a selection, the
		// catalog stats and skills are shown instead of battle values.
		if (_ixNow < 0) {
			_sts0.Hide();
			_wazas.Hide();
			_btn.StopBtn();
		} else {
			Data.ChrInf inf = Data.getChrInf(_ixNow);
			_sts0.ViewZkn(inf);
			_wazas.View(null, inf);
			_btn.SetText("决定");
			_btn.gameObject.SetActive(true);
		}
	}

	// Shoukan
	private void Shoukan() {
		Save.RekiChara rc = Save.GetRekiChr(_ixNow);
		// Characters whose asrt is 0 are not yet known and cannot be summoned, so no dialog opens.
		if (rc.asrt == 0) {return;} // まだ識られざる者
		Data.ChrInf inf = Data.getChrInf(_ixNow);
		AlertViewController.Show(
			"召唤",
			inf.nm+"需要消耗\n"+inf.cost+"CP才能召唤，确定召唤吗",
			new AlertViewOptions{
				cancelButtonTitle = "否",
				cancelButtonDelegate = () => {},
				okButtonTitle = "是",
				okButtonDelegate = () => {
					// Cost is checked when the player confirms; on error, an alert is shown
					// instead of the summon.
					if (CheckErr(inf)) {return;}
					Oya.Shoukan(_ixNow);
				}
			}
		);
	}
	private bool CheckErr(Data.ChrInf inf) {
		string msg = null;
		if (inf.cost > Save.Capital) {
			msg = "CP不足……※CP可通过战斗增加";
		}
		if (msg != null) {
			AlertViewController.Show("已不能召唤",
									 msg, null);
			return true;
		}
		return false;
	}
}
