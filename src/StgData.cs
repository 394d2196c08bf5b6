/*
 * Display texts for one stage row of an area. noStg -2 gives a row whose bottom text comes from
 * Save.survs[area]. A stage after 0 whose previous stage has no wins shows as ???. Other stages
 * show their 1-based number, a level from the win count plus 1, and a star once wins reach
 * Save.SUU_LV_STG.
 */
using UnityEngine;

public class StgData{
	public	string	strTop;
	public	string	strLv;
	public	string	strBottom;
	public	Sprite	spr;
	
	public	int	noStg;
	
	public	StgData( int area , int noStg ){
		this.noStg = noStg;
		strBottom = string.Empty;
		
		//復活の救世主
		if( noStg == -2 ){
			strTop = "化险为夷";
			strLv = "最高记录";
			strBottom = Save.StrRen( Save.survs[area] );
		}
		//未開放
		else if( noStg > 0 && Save.areas[area][noStg-1].suuWin == 0 ){
			strTop = "???";
			strLv = string.Empty;
		}
		else{
			
			strTop = "关卡"+(noStg+1);
			strLv = "LV "+Chara.StrLv( Save.areas[area][noStg].suuWin+1 );
			
			if( Save.areas[area][noStg].suuWin >= Save.SUU_LV_STG ){
				strBottom = "★";
			}
		}
	}	
}
