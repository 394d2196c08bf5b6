/*
 * Small status view with an HP bar, a level text, and accessors for a Num and an AnmLvup child.
 * Awake finds BarHp and TxtLv by child name and hides both. AnimHp tweens the bar value after a
 * delay. It shows the bar when the tween starts and sets the end value on completion.
 */
using UnityEngine;
using UnityEngine.UI;


public class MiniSts : ViewController{
	Slider _barHp;
	
	[SerializeField]
	Num _num;
	
	[SerializeField]
	AnmLvup	_lvup;
	Text		_txtLv;
	
	//============================================================
	//HP
	//============================================================
	public	void	ViewHp(){
		_barHp.gameObject.SetActive( true );
	}
	
	public	void	HideHp(){
		_barHp.gameObject.SetActive( false );
	}
	
	public	void	SetHp( float val ){
		_barHp.value = val;
	}
	
	public	Num	getNum(){
		return	_num;
	}
	
	public	AnmLvup	getLvup(){
		return	_lvup;
	}
	
	public	void	AnimHp( float from, float to, float delay, float time ){
		delay = Save.GetWeightBtlFloat( delay );
		time  = Save.GetWeightBtlFloat( time );
		
		// Passing to as the completion parameter lets CompleteAnimHp set the exact end value, even
		// if the last update stopped short of it.
		iTween.ValueTo( gameObject, iTween.Hash(
			"delay", delay,
			"time", time,
			"from", from,
			"to", to,
			"onstart", "StartAnimHp",
			"onupdate", "UpdateAnimHp",
			"oncomplete", "CompleteAnimHp",
			"oncompleteparams", to
			));
	}
	
	void	StartAnimHp(){
		ViewHp();
	}
	
	void	UpdateAnimHp( float val ){
		SetHp( val );
	}
	
	void	CompleteAnimHp( float val ){
		SetHp( val );
	}

	//============================================================
	//LV
	//============================================================
	public	void	ViewLv(){
		_txtLv.gameObject.SetActive( true );
	}
	
	public	void	HideLv(){
		_txtLv.gameObject.SetActive( false );
	}
	
	public	void	SetLv( string val, int hosei ){
		// A positive hosei replaces the LV prefix. Hosei 2 with val "10" gives 強210, and hosei 0
		// gives LV 10.
		string str = hosei>0 ? "強"+hosei : "LV ";
		_txtLv.text = str + val;
	}

	//============================================================
	void	Awake(){
		GameObject obj;
		
		// The children BarHp and TxtLv must exist. If one is missing, FindChild returns null and
		// the .gameObject access throws.
		obj = transform.FindChild( "BarHp" ).gameObject;
		_barHp = obj.GetComponent<Slider>();
		HideHp();

		obj = transform.FindChild( "TxtLv" ).gameObject;
		_txtLv = obj.GetComponent<Text>();
		HideLv();
		
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
