/*
 * Table cell for one SgData row. UpdateContent puts strNo and str0 into the first two texts, and
 * OnChgSel shows the check mark while the cell is selected.
 */
using UnityEngine;
using UnityEngine.UI;

public class SgTableViewCell : TableViewCell<SgData> {

	[SerializeField]
	private Text txt0;
	[SerializeField]
	private Text txt1;
	[SerializeField]
	private Text txt2;
	
	[SerializeField]
	private Image _checkMark;
	
    public override void UpdateContent(SgData itemData)
    {
        base.UpdateContent(itemData);
        
        txt0.text = itemData.strNo;
        txt1.text = itemData.str0;
    }

	//============================================================
	//イベント
	//============================================================
	public override void OnChgSel( bool sel ){
		_checkMark.gameObject.SetActive( sel );
	}
}
