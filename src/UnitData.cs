using UnityEngine;

/// <summary>
/// One row of the unit list: a unit in slot ixPal, an empty slot, or (isAddRow, ixPal -1) the row
/// that adds a slot. ixPos is the row's place in the list. txtDecks has one entry per team, empty
/// when the unit is not in it.
/// </summary>
public class UnitData {
	public int ixPal;
	public int ixPos;
	public Sprite spr;
	public string strTop;
	public string strBottom;
	public string[] txtDecks;

	public UnitData(int ixPal, int pos, bool isAddRow) {
		this.ixPal = ixPal;
		ixPos = pos;
		txtDecks = new string[Save.decks.Length];
		for (int i=0; i<txtDecks.Length; i++) {
			txtDecks[i] = string.Empty;
		}
		Chara chr = isAddRow ? null : Save.pals[ixPal];
		if (isAddRow) {
			strTop = "增加空位";
			strBottom = "剩余" + (Save.SuuStockCanAdd - Save.SuuStockAdded) + "个";
		} else if (chr == null) {
			strTop = "空位";
			strBottom = "可以召唤";
		} else {
			// The unit's team record is refreshed here, so the lists and MenuDeck can ask IsDeck.
			chr.SetDecks(ixPal);
			spr = Monster.GetSprMons(Data.getChrInf(chr.kind).img);
			strTop = chr.getStsNm();
			strBottom = "LV " + chr.StrLv();
			for (int i=0; i<txtDecks.Length; i++) {
				if (chr.IsDeck(i)) {txtDecks[i] = "队伍" + (i+1);}
			}
		}
	}
}
