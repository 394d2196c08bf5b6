/*
 * Popup that runs a Kenkyuu for one palette index. Show loads the prefab once, stores ixPal and
 * sets needInit0, so the next Update calls Init. Init fills the upper table with the character's
 * _kenkyuu0 materials and sets up the result cell. Choosing an upper row reloads the lower table
 * through InitTable1, and a lower selection calls ViewResult, which sets _btnGo and records both
 * picks in _motos. Confirming runs GoKenkyuu, which writes the save, sets _kekka to 1 and plays an
 * animation that ends in an alert, which reinitialises this popup and CampUnit.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PopupKenkyuu : PopupBase, IChangeCell {
	[SerializeField] private ZknTableViewCell _cellResult;
	[SerializeField] private ZknTableViewController[] _tables;
	[SerializeField] private Btn _btnGo;
	public int _kekka;
	public bool needInit0; //インスペクタのパラメータが効かないのでコードでいれた
	private int _ixPal;
	private int[] _motos = new int[2], _poss;
	private bool needInit;
	[SerializeField] private Image _overlay;
	[SerializeField] private GameObject _btns;

	/// <summary>
	/// Cached after the first Resources.Load and shared by all later popups.
	/// </summary>
	private static GameObject prefab = null;

	public static PopupBase Show(int ixPal, PopupBtnOptions options = null) {
		if(prefab==null){
			prefab = Resources.Load ("Prefabs/UI/PopupKenkyuu") as GameObject;
		}
		PopupKenkyuu popup = PopupBase.Show (prefab, options) as PopupKenkyuu;
		popup._ixPal = ixPal;
		// Init is not run here but on the popup's next Update.
		popup.needInit0 = true;
		return popup;
	}

	public void OnClickBtnGo() {
		string str = "即将开始研究。确定吗？";
		str += "\n※研究素材的等级恢复到１级";
		// Items use negative indices (see ZknData), so this adds the extra line when the second
		// material is at or below KEI_ITM_0.
		if(_motos[1]<=Data.KEI_ITM_0){
			str += "\n※消耗１个道具";
		}
		AlertViewController.Show ("确认", str, new AlertViewOptions(){
			cancelButtonTitle = "否",
			cancelButtonDelegate = ()=>{},
			okButtonTitle = "是",
			okButtonDelegate = () =>{
				GoKenkyuu();
			}
		});
	}
	
	/// <summary>
	/// テーブルを外部から初期化する。
	/// </summary>
	/// <param name="ixPal">Index Pal.</param>
	public void Init (int ixPal) {
		// The first OnChangeCell that reports _poss[0] will open the lower table at _poss[1].
		needInit = true;
		Data.InitTableW (_tables[0]);
		Data.InitTableW (_tables[1]);
		_ixPal = ixPal;
		Save.YuusenKenkyuu (_ixPal);
		// Element 0 is the upper table's start position and element 1 the lower table's.
		_poss = Save.Kenkyuus;
		Debug.Log ("PopupKenkyuu#Init _poss0="+_poss[0]+" _poss1="+_poss[1]);
		_tables[0].LoadDataKenkyuuMoto (Data.getChrInf(_ixPal)._kenkyuu0, _poss[0]);
		_tables[0].SetChangeCellListener (this);
		// A non-null str replaces strMiddle, so the empty string clears the middle text when asrt
		// is zero.
		ZknData dtResult = new ZknData(_ixPal, false, Save.GetRekiChr(_ixPal).asrt!=0 ? "无需研究" : string.Empty);
		_cellResult.UpdateContent (dtResult);
		_cellResult.FitImg (dtResult.spr);
	}
	
	public void OnChangeCell(int ixCell){
		Debug.Log ("PopupKenkyuu#OnChangeCell needInit="+needInit+" ixCell = "+ixCell+" _poss[0]="+_poss[0]+" _poss[1]="+_poss[1]);
		//下段初期化
		if(needInit && ixCell==_poss[0]){ //Initでは取れない
			needInit = false;
			InitTable1 (ixCell, _poss[1]);
		}else{
			InitTable1 (ixCell);
		}
	}
	
	/// <summary>
	/// 下段の素材テーブルを初期化する
	/// </summary>
	/// <param name="ixCell">Ix cell.</param>
	public void InitTable1(int ixCell, int pos=-1) {
		int kenkyuuMoto = -1;
		// Stays -1 when the upper table has no row at ixCell.
		if(_tables[0]!=null && _tables[0].GetData(ixCell)!=null){
			kenkyuuMoto = _tables[0].GetData(ixCell).ixPal;
		}
		// kenkyuuMoto reaches ZknData as ix0, where a candidate equal to the upper pick needs two
		// copies.
		_tables[1].LoadDataKenkyuuMoto (Data.GetKenkyuuMoto2(_ixPal, ixCell), pos, kenkyuuMoto);
		_tables[1].SetChangeCellDelegate (()=>{ViewResult ();});
	}
	
	private void ViewResult(){
		int ix = _tables [0].GetCelIx ();
		// With no upper selection, the button is stopped.
		if (ix < 0) {
			_btnGo.StopBtn ();
		} else {
			ZknData dt = _tables [0].GetData (ix);
			ZknData dt2 = _tables [1].GetData (_tables [1].GetCelIx ());
			// The button is disabled if either material is flagged isErr or this character already
			// has a nonzero asrt.
			if (dt.isErr || dt2.isErr || Save.GetRekiChr (_ixPal).asrt!=0) {
				_btnGo.SetInteractive (false);
				_btnGo.SetText ("不可研究");
				_btnGo.gameObject.SetActive (true);
			} else {
				// _motos is only written for a valid pair, and GoKenkyuu reads it.
				_motos [0] = dt.ixPal;
				_motos [1] = dt2.ixPal;
				_btnGo.SetInteractive (true);
				_btnGo.SetText ("开始研究");
				_btnGo.gameObject.SetActive (true);
			}
		}
	}
	
	private void GoKenkyuu () {
		_btnGo.StopBtn ();
		Save.RekiChara reki = Save.GetRekiChr (_ixPal);
		// Marks the character first; materials are then handled, and a single SaveDt stores
		// everything.
		reki.asrt = 1;
		Save.SetRekiChr (_ixPal, reki);
		for (int i=0; i<2; i++) {
			int moto = _motos [i];
			// -1 is the unselected value and is skipped. Other negatives are items, each decreased
			// through Save.DecItm. Non-negative values are characters.
			if (moto == -1) {
				continue;
			}
			if (moto < 0) {
				Save.DecItm (Save.IxItm (moto));
			} else {
				Chara chr = Save.GetChrMax (moto, 1);
				if (chr != null) {
					// If GetChrMax returns null, that material is left alone.
					chr.Init (moto, 1, 0, -1, -1);
				}
			}
		}
		Save.SaveDt ();

		_kekka = 1;
		//結果
		_cellResult.UpdateContent (new ZknData(_ixPal, false, "New!"));
		
		if(AppSound.instance!=null){
			AppSound.instance.PauseBgm ();
		}
		AppSound.playSe (AppSound.SE_KENKYUU);
		// ScaleFrom tweens from x 0 and y 10 back to the current scale, so the scale is set to one
		// before the tween starts.
		_cellResult._img.transform.localScale = Vector2.one;
		iTween.ScaleFrom (_cellResult._img.gameObject, iTween.Hash(
			"time", 0.5f,
			"x", 0f,
			"y", 10f,
			"oncomplete", "CompleteAnimKenkyuu",
			"oncompletetarget", gameObject
			));
	}
	
	/// <summary>
	/// iTween calls this by the name given in oncomplete, so renaming it breaks the chain.
	/// </summary>
	private void CompleteAnimKenkyuu () {
		Data.ChrInf dt = Data.getChrInf(_ixPal);
		AlertViewController.Show ("研究成功！", dt.nm + "现在可进行召唤了", new AlertViewOptions(){
			okButtonTitle = "OK",
			okButtonDelegate = () =>{
				// asrt is now nonzero, so Init shows the result cell with its asrt text and a
				// fresh material list.
				Init (_ixPal);
				
				if(AppSound.instance!=null){
					AppSound.instance.RestartBgm ();
				}
					
				//ユニット情報を再表示
				CampUnit.Instance.Init ();
			}
		});
	}
	
	override protected void StartAnimOpen() {
		_btns.SetActive (false);
		// Fades the overlay alpha from 0.1 to 1 over 0.5 seconds; _btns stay hidden until
		// CompleteAnimOpen.
		iTween.ValueTo(gameObject, iTween.Hash(
			"time", 0.5f,
			"from", 0.1f,
			"to", 1f,
			"onupdate", "UpdateAnimOpen",
			"oncomplete", "CompleteAnimOpen"
		));
	}
	private void UpdateAnimOpen(float val) {
		Color col = _overlay.color;
		col.a = val;
		_overlay.color = col;
	}
	
	private void CompleteAnimOpen () {
		_btns.SetActive (true);
	}
	
	void Start () {
	
	}
		
	void Update () {
		// Runs Init once, on the first Update after Show.
		if (needInit0) {
			needInit0 = false;
			Init (_ixPal);
		}
	}
}
