/*
 * Table cell for one ItmData row. It shows three texts and a tinted sprite, and shows a check mark
 * while the cell is selected.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItmTableViewCell : TableViewCell<ItmData> {
	
	[SerializeField] 
	private Image	img;
	[SerializeField]
	private Text	txt0;
	[SerializeField]
	private Text	txt1;
	[SerializeField]
	private Text	txt2;
	
	[SerializeField]
	private Image _checkMark;
	
    public override void UpdateContent(ItmData itemData)
    {
        base.UpdateContent(itemData);
        
        txt0.text = itemData.str0;
        txt1.text = itemData.str1;
        txt2.text = itemData.str2;
        img.sprite = itemData.spr;
        // The image is hidden when there is no sprite. Its color is still set from itemData.col,
        // which tints any sprite it shows.
        img.gameObject.SetActive( itemData.spr != null );
        img.SetNativeSize();
        img.color = itemData.col;
    }

	//============================================================
	//イベント
	//============================================================
	public override void OnChgSel( bool sel ){
		_checkMark.gameObject.SetActive( sel );
	}
}
