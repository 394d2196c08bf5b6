/*
 * Shows one waza's figures. Init stores the chara and waza number and fetches WazaInf. View fills
 * the attack, cost and distance texts, the zoku icon and the pattern image, and does nothing while
 * noWaza is negative.
 */
using UnityEngine;
using UnityEngine.UI;

public class WazaDetail : MonoBehaviour {
	[SerializeField]	private Text _txtAtk, _txtCp, _txtDst;	
	[SerializeField]	private Image _imgPtn;
	[SerializeField]	private Sprite[] _sprPtn;
	[SerializeField]	private Zoku zoku;
	private Chara chr;
	private Data.WazaInf inf;
	private int noWaza=-1;

	public void Init(Chara chr, int noWaza) {
		this.chr = chr;
		this.noWaza = noWaza;
		if(noWaza>=0){
			inf = Data.getWazaInf (noWaza);
		}
	}

	private static Color colCp = new Color (0.95f, 0.54f, 1f);

	public void View(){
		if (noWaza < 0) {
			return;
		}
		_txtAtk.text = inf.atk+"";
		if(inf.butsuri){
			_txtAtk.text = "物 "+ _txtAtk.text;
		}
		_txtCp.text = inf.mp+"";
		// The cost turns red only when a chara is set and its cp is below mp; with no chara it
		// keeps colCp.
		if(chr!=null && chr.cp<inf.mp){ //足りない
			_txtCp.color = Color.red;
		}else{
			_txtCp.color = colCp;
		}
		// Distances outside 1..5 are shown blank.
		if(inf.dist<=0 || inf.dist>5){ //特殊わざ
			_txtDst.text = string.Empty;
		}else{
			_txtDst.text = inf.dist+"";
		}
		zoku.View (inf.zoku);
		// inf.type indexes _sprPtn, and type 0 hides the image, so _sprPtn[0] is never shown.
		if(inf.type==0){ //無し
			_imgPtn.gameObject.SetActive (false);
		}else{
			_imgPtn.sprite = _sprPtn [inf.type];
			_imgPtn.gameObject.SetActive (true);
		}
		gameObject.SetActive (true);
	}

	/// <summary>
	/// 表示しない
	/// </summary>
	public void Hide () {
		gameObject.SetActive (false);
	}
	
	void Awake () {
	}
		
	void Start () {
	}
	
	void Update () {
	}
}
