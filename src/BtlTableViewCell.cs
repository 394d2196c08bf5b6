/*
 * Table cell for one StgData row. UpdateContent copies the row's three strings and its sprite into
 * the cell, and OnChgSel shows the check mark while the cell is selected.
 */
using UnityEngine;
using UnityEngine.UI;

public class BtlTableViewCell : TableViewCell<StgData> {

	[SerializeField] 
	private	Image	img;
	[SerializeField]
	private	Text	txtTop;
	[SerializeField]
	private	Text	txtLv;
	[SerializeField]
	private	Text	txtBottom;
	
	[SerializeField]
	private Image	_checkMark;

    public override void UpdateContent(StgData itemData)
    {
        base.UpdateContent(itemData);
        txtTop.text		= itemData.strTop;
        txtLv.text	   = itemData.strLv;
        txtBottom.text = itemData.strBottom;
        img.sprite	   = itemData.spr;
        // The image is hidden when the row has no sprite. SetNativeSize then sizes it to whatever
        // sprite was assigned.
        img.gameObject.SetActive( itemData.spr != null );
        img.SetNativeSize();
    }
    
	//============================================================
	//イベント
	//============================================================
	public override void OnChgSel( bool sel ){
		_checkMark.gameObject.SetActive( sel );
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	}
}
