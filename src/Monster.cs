/*
 * Battle sprite for a monster, with tweened reactions and a cycling tint for status colors. Init
 * loads the sprite named by the Data entry, mirrors it for non-enemies and places it. Each Anim
 * method passes delay and time through Save.GetWeightBtlFloat, starts one iTween, and restores
 * position, scale or depth in its completion callback. colSicks holds one color per Data.SICK_SUU
 * slot, and a slot with nonzero alpha is active. The tint steps through the active slots in turn,
 * one value tween each, with NextAnimSick picking the next slot.
 */
using UnityEngine;

public class Monster : Token{
	int ixSick;
	Color colNow;
	Color colSv;
	Color[] colSicks = new Color[ Data.SICK_SUU ];

//============================================================
// ﾓﾝｽﾀｰ画像を取得する
//============================================================
	public	static	Sprite GetSprMons( string fnm ){
		// Resources.Load returns null when nothing exists at that path, and so does the as-cast
		// for a non-Sprite asset.
		Sprite spr = Resources.Load( "Sprites/monster/mon_"+fnm, typeof(Sprite) ) as Sprite;
		
		return	spr;
	}
	
	//============================================================
	//初期化
	//============================================================
	public	void Init( int kind, bool isEne, Vector3 pos ){
		Data.ChrInf chr = Data.getChrInf( kind );
		Sprite spr = GetSprMons( chr.img );
		SetSprite( spr );
		// Flips the x scale for non-enemy monsters. AnimAct saves and restores this signed value.
		if( !isEne ){ ScaleX = - ScaleX; }
		
		X = pos.x;
		Y = pos.y;
		// SetOrder writes z into the transform position, using the X and Y set just above.
		SetOrder( pos.z );
	}
	
	//============================================================
	// z座標を設定する
	//============================================================
	public	void	SetOrder( float z ){
		gameObject.transform.position = new Vector3( X, Y, z );
	}
	
	//============================================================
	//アニメする
	//============================================================
	public	void	AnimDmg( float delay, float time ){
		delay = Save.GetWeightBtlFloat( delay );
		time = Save.GetWeightBtlFloat( time );
		
		// The x position from before the shake goes to CompleteAnimDmg, which resets X to it when
		// the shake ends.
		float sv = X;
		
		iTween.ShakePosition( gameObject, iTween.Hash(
			"delay", delay,
			"time", time,
			"x", 0.5f,
			"oncomplete", "CompleteAnimDmg",
			"oncompleteparams", sv
		));
	}
	
	void	CompleteAnimDmg( float x ){
		X = x;
	}
	
	//============================================================
	public	void	AnimAct( float delay, float time ){
		delay = Save.GetWeightBtlFloat( delay );
		time = Save.GetWeightBtlFloat( time );
		
		float sv = ScaleX;
		
		iTween.ShakeScale( gameObject, iTween.Hash(
			"delay", delay,
			"time", time,
			"x", 0.5f,
			"y", 0.5f,
			"oncomplete", "CompleteAnimAct",
			"oncompleteparams", sv
		));
	}
	
	void	CompleteAnimAct( float x ){
		ScaleX = x;
		// ScaleY is reset to 1, not to a saved value.
		ScaleY = 1;
	}
	
	//============================================================
	public	void	AnimDie( float delay, float time ){
		delay = Save.GetWeightBtlFloat( delay );
		time = Save.GetWeightBtlFloat( time );
		
		iTween.ScaleTo( gameObject, iTween.Hash(
			"delay", delay,
			"time", time,
			"x", 0.0f,
			"y", 9.0f,
			"oncomplete", "CompleteAnimDie"
		));
	}
	
	void	CompleteAnimDie(){
		Vanish();
	}

	//============================================================
	public	void	AnimRest( float delay, float time ){
		delay = Save.GetWeightBtlFloat( delay );
		time = Save.GetWeightBtlFloat( time );
		
		// Reuses CompleteAnimDie, so a faded monster is also removed through Vanish.
		iTween.FadeTo( gameObject, iTween.Hash(
			"delay", delay,
			"time", time,
			"alpha", 0f,
			"oncomplete", "CompleteAnimDie"
		));
	}


	//============================================================
	public	void	AnimMove( Vector3 pos, float delay, float time ){
		delay = Save.GetWeightBtlFloat( delay );
		time = Save.GetWeightBtlFloat( time );
		
		iTween.MoveTo( gameObject, iTween.Hash(
			"delay", delay,
			"time", time,
			"x", pos.x,
			"y", pos.y,
			"oncomplete", "CompleteAnimMove",
			"oncompleteparams", pos.z
		));
	}
	
	//---------------------
	void	CompleteAnimMove( float z ){
		// The z value from oncompleteparams is applied only when the move ends, so depth changes
		// after the move, not during it.
		SetOrder( z );
	}
	
	//============================================================
	//状態異常色
	//============================================================
	public	void	SetColSick( int ix, Color col ){
		// Setting a slot restarts the cycle from slot 0, whatever was playing. ix must be below
		// Data.SICK_SUU.
		colSicks[ix] = col;
		StopAnimSick();
		StartAnimSick();
	}
	
	public	void	DelColSick( int ix ){
		// Color.clear has alpha 0, which marks the slot as inactive.
		colSicks[ix] = Color.clear;
		
		StopAnimSick();
		
		// The cycle restarts only if some slot still has alpha above 0. Otherwise the sprite stays
		// white from StopAnimSick.
		for( int i=0;i<colSicks.Length;i++ ){
			if( colSicks[i].a > 0 ){
				StartAnimSick();
				break;
			}
		}
	}
	
	void	StartAnimSick(){
		// Starting at the last slot makes the search begin at slot 0 and end after one pass.
		ixSick = colSicks.Length - 1;
		NextAnimSick();
	}
	
	void	NextAnimSick(){
		bool okFind = false;
		// Example with three slots where only slot 1 is active: ixSick is 2 from StartAnimSick, so
		// i wraps to 0, skips it and finds 1. The next call starts at 2, wraps, and lands on 1
		// again.
		int i = ixSick + 1;
		while( true ){
			if( i >= colSicks.Length ){ i = 0; }
			if( colSicks[i].a != 0 ){
				ixSick = i;
				colNow = colSicks[ ixSick ];
				okFind = true;
				break;
			}
			// Stops after a full pass.
			if( i == ixSick ){ break; }
			i++;
		}
		if( !okFind ){
			// Reached when no slot is active. No tween is started, so the cycle ends here.
			print( "Monster#AnimSick NOT FOUND! ixSick=" + ixSick );
			return;
		}

		// colSv is reset to white on every step, so each fade starts from full white rather than
		// from the previous tint.
		colSv = new Color( 1,1,1 );
		SetColor( 1,1,1 );
		
		AnimSick();
	}

	void	AnimSick( float tm=0.5f ){
		tm = Save.GetWeightBtlFloat( tm );
		
		// The tween does not loop. Its oncomplete chains to NextAnimSick, which is what keeps the
		// cycle going.
		iTween.ValueTo( gameObject, iTween.Hash(
			"time", tm,
			"from", 0,
			"to", 1,
			"loopType", "none",
			"onupdate", "UpdateAnimSick",
			"oncomplete", "CompleteAnimSick"
			));
	}
	
	//------------------
	//value
	void	UpdateAnimSick( float val ){
		Color col = colNow;
		// colNow is clear after StopAnimSick, so an update arriving after that leaves the color
		// alone.
		if( col.a == 0 ) return;
		
		// Since colSv is white, each channel moves linearly toward the slot color. For a red
		// (1,0,0) slot, val 0.5 gives (1,0.5,0.5) and val 1 gives (1,0,0).
		SetColor( colSv.r-(1-col.r)*val , colSv.g-(1-col.g)*val, colSv.b-(1-col.b)*val );
	}

	//------------------
	void	CompleteAnimSick(){
		NextAnimSick();
	}
	
	void	StopAnimSick(){
		// Stops only the value tweens on this object, which run the tint cycle. Move, shake, scale
		// and fade tweens keep running.
		iTween.Stop( gameObject, "value" );
		colNow = Color.clear;
		SetColor( 1,1,1 );
	}

	//============================================================
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	}
}
