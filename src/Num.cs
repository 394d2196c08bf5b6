/*
 * Floating number popup. Anim hides the text, then after the delay shows it and moves it up 100
 * units over a quarter of time. Anim2 drops it back 100 units with a bounce ease over the rest of
 * time. Anim3 then deactivates the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class Num : Token {
	Text	_txt;
	
	//============================================================
	public	void	Init( string val ){
		_txt.text = val;
	}
	
	public	void	Anim( float delay, float time ){
		delay = Save.GetWeightBtlFloat( delay );
		time  = Save.GetWeightBtlFloat( time );
		
		_txt.enabled = false;
		
		iTween.MoveTo( gameObject, iTween.Hash(
			"y", Y + 100,
			"delay", delay,
			"time", time/4,
			"onstart", "StartAnim",
			"oncomplete", "Anim2",
			"oncompleteparams", time -(time/4)
			));
	}
	
	void	StartAnim(){
		_txt.enabled = true;
	}
	
	void	Anim2( float time ){
		// The time passed here was already scaled in Anim.
		iTween.MoveTo( gameObject, iTween.Hash(
			"y", Y - 100,
			"time", time,
			"easeType", "easeOutBounce",
			"oncomplete", "Anim3"
			));
	}
	
	void	Anim3(){
		gameObject.SetActive( false );
	}
	
	//============================================================
	void	Awake(){
		if( _txt == null ){
			_txt = transform.FindChild( "Txt" ).gameObject.GetComponent<Text>();
		}
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
