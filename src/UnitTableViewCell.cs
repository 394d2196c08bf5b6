/*
 * Shows one unit row with two texts, a sprite and the numbers of the decks it is in. It also keeps
 * palette index and row position for the controller.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnitTableViewCell : TableViewCell<UnitData> {

	[SerializeField] public Image img;
	[SerializeField] private Text txtTop;
	[SerializeField] private Text txtBottom;
	[SerializeField] private Text[] txtDeck;
	[SerializeField] private Image _checkMark;

	public int ixPal;
	public int ixPos;

	public override void UpdateContent(UnitData itemData) {
		base.UpdateContent(itemData);

		txtTop.text = itemData.strTop;
		txtBottom.text = itemData.strBottom;
		img.sprite = itemData.spr;
		// The image is hidden when there is no sprite and otherwise sized to it.
		img.gameObject.SetActive(itemData.spr != null);
		img.SetNativeSize();

		// Lists the 1-based indices of non-empty txtDecks entries. For example, entries 0 and 2
		// give "队伍1,3".
		string strDecks = string.Empty;
		for (int i=0; i<itemData.txtDecks.Length; i++) {
			if (itemData.txtDecks[i].Length == 0) continue;
			if (strDecks.Length > 0) {
				strDecks += ",";
			}
			strDecks += (i+1) + string.Empty;
		}

		if (strDecks.Length > 0) {
			txtDeck[0].text = "队伍" + strDecks;
		} else {
			txtDeck[0].text = string.Empty;
		}

		ixPal = itemData.ixPal;
		// The controller reads ixPos in OnPressCell to scroll to this row.
		ixPos = itemData.ixPos;
	}

	public override void OnChgSel(bool sel) {
		_checkMark.gameObject.SetActive(sel);
	}

	public void OnClickBtn() {
	}
}
