/*
 * A status panel that fills name, level, experience, HP, CP and stat texts, either from a live
 * battle character (View) or from catalog data (ViewZkn), and shows itself each time. Awake finds
 * the child Zoku and hides the panel. A toggle slides a detail block and saves whether it is open.
 */
using UnityEngine;
using UnityEngine.UI;

// ベースがActiveかどうは自分で操作すること!!
public class StsBtl : MonoBehaviour {
	[SerializeField] private Image _bg;
	[SerializeField] private Sprite _sprBg0;
	[SerializeField] private Sprite _sprBg1;
	[SerializeField] private Text _txtNm;
	private Zoku zoku;
	[SerializeField] private Toggle _tglOpen;
	[SerializeField] private Image _baseDetail;
	[SerializeField] private Text _txtLv;
	[SerializeField] private Text _txtExp;
	[SerializeField] private Text _txtExpMax;
	[SerializeField] private Slider _barExp;
	[SerializeField] private Text _txtHp;
	[SerializeField] private Text _txtHpMax;
	[SerializeField] private Slider _barHp;
	[SerializeField] private Text _txtCp;
	[SerializeField] private Text _txtCpMax;
	[SerializeField] private Slider _barCp;
	[SerializeField] private Text[] _txtStss;
	[SerializeField] private Text _txtCost;
	[SerializeField] private GameObject _objCost;

	public void ViewCost(int val) {
		_txtCost.text = ""+val;
		_objCost.SetActive(true);
	}
	public void HideCost() {
		_objCost.SetActive(false);
	}
	public void Init() {
		_tglOpen.isOn = Save.FlgOpenBtlSts;
	}
	public void View(Chara chr) {
		_txtNm.text = chr.getStsNm();
		_txtLv.text = chr.StrLv();
		_bg.sprite = chr.IsEne() ? _sprBg1 : _sprBg0;

		zoku.View(chr.getStsZoku());

		int next = chr.GetExpNext();
		// A negative next-level threshold means there is no further level, so the bar is shown
		// full with placeholder text.
		if (next < 0) {
			_txtExp.text = "--";
			_txtExpMax.text = "/ --";
			_barExp.value = 1f;
		} else {
			_txtExp.text = chr.ex+"";
			_txtExpMax.text = "/ "+next;
			// Example: ex 30 with next 120 fills the bar to 0.25.
			_barExp.value = (float)chr.ex/next;
		}

		_txtHp.text = chr.hp+"";
		_txtHpMax.text = "/ "+chr.getStsMhp();
		// Bars are the current value divided by the maximum as floats, so HP 45 of 60 gives 0.75.
		_barHp.value = (float)chr.hp / chr.getStsMhp();

		_txtCp.text = chr.cp+"";
		_txtCpMax.text = "/ "+chr.getStsMcp();
		_barCp.value = (float)chr.cp / chr.getStsMcp();

		_txtStss[0].text = chr.getStsAtk(false)+"";
		_txtStss[1].text = chr.getStsDef(false)+"";
		// Defense and speed turn red while the matching sickness is present.
		_txtStss[1].color = chr.IsSick(Data.SICK.yami) ? Color.red : Color.yellow;
		_txtStss[2].text = chr.getStsSpd(false)+"";
		_txtStss[2].color = chr.IsSick(Data.SICK.plnt) ? Color.red : Color.yellow;
		gameObject.SetActive(true);
	}
	public void Hide() {
		gameObject.SetActive(false);
	}
	/// <summary>
	/// Only fields that have catalog values are rewritten; level, experience and the max texts keep
	/// whatever an earlier View set, and the fourth stat text shows cost.
	/// </summary>
	public void ViewZkn(Data.ChrInf inf) {
		_txtNm.text = inf.nm;
		_bg.sprite = _sprBg0;
		zoku.View(inf.zoku);

		_txtHp.text = inf.mhp+"";

		_txtCp.text = inf.mmp+"";

		_txtStss[0].text = inf.atk+"";
		_txtStss[1].text = inf.def+"";
		_txtStss[2].text = inf.spd+"";
		_txtStss[3].text = inf.cost+"";
		gameObject.SetActive(true);
	}
	private void OpenDetail() {
		// Moves the block by a relative 1200 units; CloseDetail moves it back by the same amount.
		iTween.MoveBy(_baseDetail.gameObject, iTween.Hash(
			"time", 0.5f,
			"y", -1200));
	}
	private void CloseDetail() {
		iTween.MoveBy(_baseDetail.gameObject, iTween.Hash(
			"time", 0.5f,
			"y", 1200));
	}

	void Awake() {
		zoku = GetComponentInChildren<Zoku>();

		Hide();
	}
	void Start () {}
	void Update () {}
	public void OnChgTglOpen() {
		if (_tglOpen.isOn) {
			OpenDetail();
		} else {
			CloseDetail();
		}
		// Saved so that Init can restore the toggle the next time.
		Save.FlgOpenBtlSts = _tglOpen.isOn;
	}
}
