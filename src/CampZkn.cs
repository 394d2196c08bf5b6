/*
 * Runs a catalogue screen. Start builds the filter toggles, keitou toggles and sort toggles, then
 * calls Init. Init reloads _unitTable from the static _sort, the saved ZknMenuTgl filter and
 * _typeKei, and then refreshes the KeitouInf totals and the _newKenkyuu marker. The table reports
 * a selection through OnChangeCell, which shows or hides the status, waza and reki panels and the
 * action button for that ixPal. OnClickBtn opens PopupKenkyuu for the current _ixPal. Each menu
 * handler updates its own state and calls Init again.
 */
using UnityEngine;
using UnityEngine.UI;

public class CampZkn : MonoBehaviour, IChangeCell, IChangeMenuTgl {
	/// <summary>戦闘ステータス1</summary>
	[SerializeField]	private StsBtl _sts0;
	/// <summary>特殊わざダイアログ</summary>
	[SerializeField]	private Wazas _wazas;
	[SerializeField]	private GameObject _rekiBase;
	/// <summary>モンスター一覧</summary>
	[SerializeField]	private ZknTableViewController _unitTable;
	/// <summary>系統情報</summary>
	[SerializeField]	private KeitouInf _keitouInf;
	/// <summary>動作ボタン</summary>
	[SerializeField]	private Btn _btn;
	private PopupKenkyuu _popupKenkyuu;
	/// <summary>
	/// Static, so the chosen order stays in place for later instances of this screen. Zero leaves
	/// LoadData unsorted, and the sign gives the direction.
	/// </summary>
	public static int _sort;
	[SerializeField] private MenuTgl _menuSort, _menuTgl, _menuKei;
	[SerializeField]	private AnmNew _newKenkyuu;
	private int _typeData;
	/// <summary>
	/// Four rows, filled by index 0..3 in ViewReki.
	/// </summary>
	[SerializeField]	private Inf1[] _rekis = new Inf1[4];

	/// <summary>
	/// An _ixPal of -1 means nothing is selected. A negative _typeKei makes KeitouInf.View show the
	/// all-keitou totals.
	/// </summary>
	private int _ixNow=-1, _typeKei=-1, _svSell=-1;

	private void ViewReki(Save.RekiChara reki){
		for(int i=0; i<4; i++){
			_rekis[i].View(Save.REKI_NM[i], reki.suus[i]+"");
		}
		_rekiBase.SetActive (true);
	}
	
	private void HideReki(){
		_rekiBase.SetActive (false);
	}
	
	public void OnClickBtn() {
		//開始
		_popupKenkyuu = (PopupKenkyuu)PopupKenkyuu.Show (_ixNow, new PopupBtnOptions(){
			okButtonTitle = "返回",
			okButtonDelegate = () =>{
				AppSound.playSe (AppSound.SE_ON);
				// GoKenkyuu is the only place that sets _kekka to 1, so the list is rebuilt only
				// after a completed run.
				if(_popupKenkyuu._kekka==1){
					Init();
					Save.NeedRepaintItm = true;
				}
			}
		});
	}

	private void OnChgMenuSort () {
		Debug.Log ("CampZkn#OnChgMenuSort "+_menuSort._ixNow);
		int svSort = _sort;
		_sort = _menuSort._ixNow+1;
		// Picking the current entry again flips the direction. For example, menu index 2 gives 3;
		// if _sort was 3 it becomes -3, and if it was -3 it becomes 3. Any other entry starts
		// positive.
		if(Mathf.Abs(svSort)==_sort){ //戦歴 順 戦歴 逆 を同じソート種類とする
			_sort = -svSort;
		}
		_unitTable.DelCellAll ();
		Init ();
		_menuSort.AllOff ();
	}

	public void OnChgMenuTgl (int ix) {
		_typeData = ix;
		Save.ZknMenuTgl = ix;
		_svSell = -1;
		Init ();
	}
	
	public void OnChgMenuKei () {
		// Menu index 0 maps to -1, the all-keitou value, and index n maps to keitou n-1.
		_typeKei = _menuKei._ixNow-1;
		_svSell = -1;
		Init ();
	}
	
	private void InitNewKenkyuu(){
		// Always hidden while filter 3 is active, whatever Save.AriKenkyuu returns.
		_newKenkyuu.gameObject.SetActive (_typeData!=3 && Save.AriKenkyuu ((Data.KEITOU)_typeKei));
	}
	
	public void OnChangeCell(int ixCell){
		_svSell = ixCell;
		// A negative cell index clears the selection. Otherwise the row's ixPal becomes the
		// selection.
		_ixNow = ixCell<0 ? -1 : _unitTable.GetData (ixCell).ixPal;
		if (_ixNow < 0) { //未選択
			_sts0.Hide ();
			_wazas.Hide ();
			_btn.StopBtn ();
			HideReki ();
		} else {
			Save.RekiChara reki = Save.GetRekiChr (_ixNow);
			Data.ChrInf dt = Data.getChrInf(_ixNow);
			// Full details are shown only when reki.asrt is nonzero.
			if(reki.asrt!=0){
				_sts0.ViewZkn (dt);
				_wazas.View (null, dt);
				ViewReki(reki);
			}else{
				_sts0.Hide ();
				_wazas.Hide ();
				HideReki();
			}
			// The button appears only when Save.SumiItm holds for the keitou's item in KEITOU_ITM.
			if(Save.SumiItm(Data.KEITOU_ITM[(int)dt.Keitou])){
				_btn.SetText ("研究");
				_btn.gameObject.SetActive (true);
			}else{
				_btn.StopBtn ();
			}
		}
	}

	private void Init(){
		// Re-reads the stored toggle, so _typeData always follows Save.ZknMenuTgl.
		_typeData = Save.ZknMenuTgl;
		_unitTable.LoadData (_sort, _typeData, (Data.KEITOU)_typeKei);
		_unitTable.SetChangeCellListener (this);
		_keitouInf.View (_typeKei);
		InitNewKenkyuu ();
	}
		
	void Start () {
		Camp.Instance.StartLoading ();
		Data.InitTableRect (_unitTable);

		_wazas.Interactable (false);
		
		int typeData = Save.ZknMenuTgl;
		
		_menuTgl.SetHead ("待命");
		_menuTgl.AddTgl("全部", typeData==0);
		_menuTgl.AddTgl("可以召唤", typeData==1);
		_menuTgl.AddTgl("可以研究", typeData==2);
		_menuTgl.AddTgl("研究OK", typeData==3);
		_menuTgl.SetListener (this);
		Data.SetTglKeitou (_menuKei);
		_menuKei.SetChangeTglDelegate (()=>{OnChgMenuKei ();});
		// NM_SORT entry 1 is left out, so the sort menu has one entry fewer than NM_SORT.
		for(int i=0, max=Data.NM_SORT.Length; i<max; i++){
			if(i==1){
				continue;
			}
			_menuSort.AddTglBase (Data.NM_SORT[i], false);
		}
		_menuSort.SetChangeTglDelegate (OnChgMenuSort);
		_sts0.Init ();
		_wazas.Init ();
		Init ();
		Camp.Instance.StopLoading ();
	}
	
	void Update () {
	}
}
