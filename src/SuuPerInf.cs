/*
 * Shows a heading, a count, and the percentage string from Util.GetPer. The count is suu and
 * suuAll with tani appended, so suu 3, suuAll 10 and tani "件" read 3 / 10件.
 */
using UnityEngine;
using UnityEngine.UI;

public class SuuPerInf : MonoBehaviour {
	[SerializeField]
	protected	Text	_txtHead;
	[SerializeField]
	protected	Text	_txtSuu;
	[SerializeField]
	protected	Text	_txtPar;
	
	//============================================================
	public	void	View( string str, int suu, int suuAll, string tani="" ){
		_txtHead.text = str;
		_txtSuu.text = suu + " / " + suuAll + tani;
		_txtPar.text = Util.GetPer( suu, suuAll );
	}

	//============================================================
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
