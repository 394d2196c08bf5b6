/*
 * Row model for the zkn tables, built from Save and Data. The first constructor makes a catalogue
 * or summon entry. The second makes a material entry for PopupKenkyuu and sets isErr when that
 * material cannot be used. ZknTableViewCell shows isErr as large red middle text.
 */
using UnityEngine;

public class ZknData {
	
	public string strTop;
	public string strMiddle;
	public string strBottom;
	public string strBottomRight;
	public Sprite spr;
	public Color col = Color.white;
	public Color colMiddle = Color.yellow;
	public int ixPal;
	public bool isErr;

	/// <summary>
	/// 図鑑用
	/// </summary>
	/// <param name="ixPal">Index Pal.</param>
	public ZknData(int ixPal, bool isShoukan, string str = null) {
		strMiddle = string.Empty;
		strBottomRight = string.Empty;
		this.ixPal = ixPal;
		Save.RekiChara reki = Save.GetRekiChr(ixPal);
		Data.ChrInf dt = Data.getChrInf(ixPal);
		spr = Monster.GetSprMons (dt.img);
		// asrt above zero reveals the name. Otherwise the entry is tinted black and masked, and
		// its sprite is dropped unless Save.SumiItm holds for the keitou item.
		if(reki.asrt>0){
			col = Color.white;
			strTop = dt.nm;
		}else{
			if(!Save.SumiItm(Data.KEITOU_ITM[(int)dt.Keitou])){
				spr = null;
			}
			col = Color.black;
			strTop = "？？？？？";
			strBottom = string.Empty;
			if(!isShoukan){
				if(Save.SumiItm(Data.KEITOU_ITM[(int)dt.Keitou]) && Save.KanouKenkyuu(ixPal)){
					// A true result gives yellow text; a false one gives white.
					if(Save.YuusenKenkyuu(ixPal)){ //優先順に可能ならば
						strMiddle = "研究OK！";
						colMiddle = Color.yellow;
					}else{
						strMiddle = "可研究";
						colMiddle = Color.white;
					}
				}
			}
		}
		// Catalogue rows show No. and keitou; summon rows show the cost instead.
		if(!isShoukan){
			strBottom = "No."+dt.no;
			strBottomRight = Data.KEITOU_RYAKU [(int)dt.Keitou]+"系";
		}else{
			strBottom = "CP  "+dt.cost;
		}
		// Any non-null str wins over the computed middle text, including the empty string.
		if(str!=null){
			strMiddle = str;
		}
	}

	/// <summary>
	/// 研究お見せ用
	/// </summary>
	/// <param name="ixPal">Index Pal.</param>
	public ZknData(int ixPal, int ix0=-1) {
		spr = null;
		strTop = string.Empty;
		strMiddle = string.Empty;
		strBottom = string.Empty;
		strBottomRight = string.Empty;
		this.ixPal = ixPal;
		// -1 is the unselected value; every other negative index is an item.
		if(ixPal==-1){ //未選択
			strMiddle = "无";
			return;
		}
		if(ixPal<0){ //道具
			int suu = Save.SuuItm (ixPal);
			int ixItm = Save.IxItm (ixPal);
			Data.ItmInf itm = Data.getItmInf (ixItm);
			spr = Data.GetSprItm (itm.img);
			// A negative count masks the item, and a count of 0 is also an error.
			if (suu<0) {
				col = Color.black;
				strTop = "？？？？？";
				strMiddle = "持有量：";
				isErr = true;
			} else {
				col = Color.white;
				strTop = itm.nm;
				strMiddle = "持有量：" + suu;
				if(suu==0){
					isErr = true;
				}
			}
			strBottom = "道具No."+itm.no;
			return;
		}
		Save.RekiChara reki = Save.GetRekiChr(ixPal);
		Data.ChrInf dt = Data.getChrInf(ixPal);
		spr = Monster.GetSprMons (dt.img);
		bool ok = reki.asrt>0;
		if(ok){
			col = Color.white;
			strTop = dt.nm;
			// When the upper pick ix0 is this same character, two copies are needed. For example,
			// with ix0 == ixPal == 5, HasChr(5, 2) is checked.
			if(!Save.HasChr(ixPal, ix0==ixPal ? 2 : 1)){ //召喚しているか
				strMiddle = "召喚必要";
				isErr = true;
			}else if(Save.LvMax(ixPal)<Chara.MAX_LV){ //Lvは充分か？
				strMiddle = "Lv不足";
				isErr = true;
			}else if(ix0==ixPal && Save.GetChrMax(ixPal, 2)==null){ //Lvは充分か？
				strMiddle = "Lv不足";
				isErr = true;
			}
		}else{
			if(!Save.SumiItm(Data.KEITOU_ITM[(int)dt.Keitou])){
				spr = null;
			}
			col = Color.black;
			strTop = "？？？？？";
			strMiddle = "未发现";
			isErr = true;
		}
		strBottom = "No."+dt.no;
	}
}
