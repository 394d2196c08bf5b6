/*
 * Screen listing Sg entries in a paged table under a header count. Init fills the table, builds
 * the category toggle menu and shows the count of sumi entries over the total. Changing the sumi
 * toggle or the menu reloads the table. The table reports the viewed cell through OnChangeCell,
 * which fills the explanation text.
 */
using UnityEngine;
using UnityEngine.UI;

public class CampSg : MonoBehaviour, IChangeCell {
	
	[SerializeField]
	Inf1	_infHead;

	[SerializeField]
	SgTableViewController	_table;
	
	[SerializeField]
	Text	_txtEx;
	
	[SerializeField]
	Toggle	_tglSumi;
	[SerializeField]
	MenuTgl _tglMenu;
	
	//============================================================
	public	void	OnChgTglSumi(){
		InitTable();
	}

	void InitTglMenu(){
		//タイトル
		_tglMenu.AddTglBase( "全部", true, true );
		int suu = Data.SG_SUU_CATS.Length;
		int suuTotal = 0;
		for( int i=0;i<suu;i++ ){
			int suuCat = Data.SG_SUU_CATS[i];
			// Labels are 1-based running ranges. With SG_SUU_CATS {10, 5}, the toggles after the
			// first one read 1～10 and 11～15.
			_tglMenu.AddTglBase( (suuTotal+1)+"～"+(suuTotal+suuCat) , false, true );
			suuTotal += suuCat;
		}
				
		_tglMenu.SetChangeTglDelegate( delegate{
			InitTable();
		});				
	}	
	
	void	Init(){
		InitTable();
		InitTglMenu();
		
		//称号合計
		int suu = Data.SuuSg();
		int suuSumi = Save.SuuSumiSg();
		_infHead.View( suuSumi + " / " + suu , Util.GetPer( suuSumi , suu ) );
	}
	
	void	InitTable(){
		// With no entry marked sumi, the table stays hidden and _txtEx keeps its current text.
		if( Save.SuuSumiSg() <= 0 ){
			_table.gameObject.SetActive( false );
			return;
		}
		
		_txtEx.text = string.Empty;
		
		bool	sumi = _tglSumi.isOn;
		// Menu index 0 is the first, all-entries toggle, so cat becomes -1, which
		// SgTableViewController.LoadData treats as no category limit. Index 1 gives category 0.
		int		cat = _tglMenu._ixNow-1;		//１はじまり
		if( !_table.LoadData( sumi, cat ) ){
			_table.gameObject.SetActive( false );
			
			return;
		}
		
		_table.SetChangeCellListener( this );
		_table.gameObject.SetActive( true );
		
	}
	
	//============================================================
	// Use this for initialization
	void Start () {
		Init();
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	//============================================================
	//見ているセルが変わった
	//============================================================
	public void OnChangeCell( int ixCell ){
		SgData dt = _table.GetData( ixCell );

		// A negative ix gets a fixed message instead of Data.SgEx. SgData also skips its name
		// lookup for a negative ix.
		if( dt.ix < 0 ){
			_txtEx.text = "该称号还在准备中";
			return;
		}
		if( Save.SumiSg( dt.ix ) ){
			_txtEx.text = Data.SgEx( dt.ix );
		}
		else{
			_txtEx.text = "该称号暂时未获得";
		}
	}
}
