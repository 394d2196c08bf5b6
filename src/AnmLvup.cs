/*
 * Shows a text popup that rises 50 units and fades out. Anim hides the text, saves the position
 * and starts two iTween tweens. The rise's onstart callback StartAnim puts the object back at the
 * saved position and shows the text. The fade runs alpha from 1 to 0 and ends in Anim3, which
 * deactivates the object. iTween calls these callbacks by method name, so renaming them breaks the
 * chain.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnmLvup : Token {
	Text	_txt;
	
	float svX;
	float svY;
	
	//============================================================
	public	void	Init( string val ){
		_txt.text = val;
	}
	
	public	void	Anim( float delay, float time ){
		delay = Save.GetWeightBtlFloat( delay );
		time = Save.GetWeightBtlFloat( time );
		
		Color col = _txt.color;
		col.a = 1;
		_txt.color = col;
		_txt.enabled = false;
		
		// Saved here because StartAnim resets the position to these values only when the delayed
		// rise begins.
		svX = X;
		svY = Y;
		iTween.MoveTo( gameObject, iTween.Hash(
			"y", Y + 50,
			"delay", delay,
			"time", time,
			"onstart", "StartAnim"
			));
		
		
		// With delay 0 and time 1, the fade runs from 0.5 to 1.0, so it covers the second half of
		// the rise and ends with it.
		iTween.ValueTo( gameObject, iTween.Hash(
			"time", time/2,
			"delay", delay + (time/2),
			"from", 1,
			"to", 0,
			"onupdate", "UpdateFade",
			"oncomplete", "Anim3"
			));
	}
	
	
	
	void	Anim3(){
		gameObject.SetActive( false );
	}
	
	void	StartAnim(){
		X = svX;
		Y = svY;
		
		_txt.enabled = true;
	}
	
	void	UpdateFade( float val ){
		Color col = _txt.color;
		col.a = val;
		_txt.color = col;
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
