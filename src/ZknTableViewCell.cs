/*
 * Copies a ZknData into one cell's texts and image and toggles the check mark on selection. FitImg
 * sets the cell width from the sprite using the same rule as the controller.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZknTableViewCell : TableViewCell<ZknData>{
	[SerializeField]	public Image _img;
	[SerializeField]	private Text txtTop, txtMiddle, txtBottom, txtBottomRight;
	[SerializeField]	private Image _checkMark;

	public override void UpdateContent(ZknData itemData) {
		base.UpdateContent (itemData);
		txtTop.text = itemData.strTop;
		txtMiddle.text = itemData.strMiddle;
		txtBottom.text = itemData.strBottom;
		// The bottom-right text is optional on the prefab.
		if(txtBottomRight!=null){
			txtBottomRight.text = itemData.strBottomRight;
		}

		_img.sprite = itemData.spr;
		// A null sprite hides the image.
		_img.gameObject.SetActive (itemData.spr != null);
		_img.SetNativeSize ();
		_img.color = itemData.col;
		// Error style is red, size 20, with a white outline. Otherwise colMiddle, size 14, with a
		// black outline. txtMiddle must carry an Outline component.
		txtMiddle.color = itemData.isErr ? Color.red : itemData.colMiddle;
		txtMiddle.fontSize = itemData.isErr ? 20 : 14;
		Outline ot = txtMiddle.GetComponent<Outline> ();
		ot.effectColor = itemData.isErr ? Color.white : Color.black;
	}

	public void FitImg(Sprite spr) {
		float w = ZknTableViewController.SizeCellOfMons (spr);
		Util.SetW (gameObject, w);
	}

	void Start () {

	}

	void Update () {

	}
	
	public override void OnChgSel (bool sel) {
		_checkMark.gameObject.SetActive (sel);
	}
}
