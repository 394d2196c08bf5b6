/*
 * Table cell for one QuestData row. UpdateContent copies the prebuilt texts and colors into the
 * cell, along with the name and description taken directly from qinf. OnChgSel shows the check
 * mark while the cell is selected.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestTableViewCell : TableViewCell<QuestData> {

	[SerializeField] 
	private Image imgBg;
	[SerializeField]
	private Text txtNo;
	[SerializeField]
	private Text txtTitle;
	[SerializeField]
	private Text txtSts;
	[SerializeField]
	private Text txtEx;
	[SerializeField]
	private Text txtCp;
	[SerializeField]
	private Text txtLimit;
	[SerializeField]
	private Text txtJkn;
	[SerializeField]
	private Text txtSuuStg;
	
	[SerializeField]
	private Image _checkMark;
	
	[SerializeField]
	private	GameObject	_new;
	
    public override void UpdateContent(QuestData itemData)
    {
        base.UpdateContent(itemData);
        
        txtNo.text		= itemData.strNo;
        txtTitle.text	= itemData.qinf.nm;
        txtSts.text		= itemData.strSts;
        // txtSts.color takes colSts even when strSts is empty.
        txtSts.color	= itemData.colSts;
        txtEx.text		= itemData.qinf.ex;
        txtCp.text		= itemData.strCp;
        txtLimit.text	= itemData.strLimit;
        txtLimit.color	= itemData.colLimit;
        txtJkn.text		= itemData.strJkn;
        txtJkn.color	= itemData.colJkn;
        txtSuuStg.text	= itemData.strSuuStg;
        
        // Both flags are set on every update, so this cell never carries over the new marker or
        // the cleared background from an earlier row. The background image shows only for cleared
        // quests.
        _new.gameObject.SetActive( itemData.isNew );
        imgBg.gameObject.SetActive( itemData.isClr );
    }

	//============================================================
	//イベント
	//============================================================
	public override void OnChgSel( bool sel ){
		_checkMark.gameObject.SetActive( sel );
	}
}
