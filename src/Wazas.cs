/*
 * A panel of four skill toggles with optional detail rows, filled from a character's skills or
 * from catalog data. View resets the toggles and hides slots that have no skill. The open toggle
 * either restores the width saved in Awake or halves it, and stores its state in Save.
 */
using UnityEngine;
using UnityEngine.UI;

public class Wazas : MonoBehaviour {
	[SerializeField] private ToggleGroup _tglGroup;
	[SerializeField] private Toggle[] _tgls; // ４コ
	[SerializeField] private WazaDetail[] _details; // ４コ
	private float _svW;
	[SerializeField] private GameObject _detailHead;
	[SerializeField] private Toggle _tglOpen; // 詳細開く／閉じる
	[SerializeField] private GameObject[] _rows;

	// 一応コール用
	public bool IsOn(int ix) {
		return _tgls[ix].isOn;
	}
	public int GetNowWaza() {
		for (int i=0; i<_tgls.Length; i++) {
			// Returns the first toggle that is on, or -1 if none is.
			if (IsOn(i)) {return i;}
		}
		return -1;
	}
	public void Init() {
		_tglOpen.isOn = Save.FlgOpenBtlWaza;
	}
	public void Interactable(bool val) {
		for (int i=0; i<4; i++) {
			_tgls[i].interactable = val;
		}
	}
	public void KoteiHeight(bool val) {
		// Disabling the ContentSizeFitter lets the fixed height of 180 stay instead of being
		// refit.
		GetComponent<ContentSizeFitter>().enabled = !val;
		SetDetailHeight(180);
	}
	// 除くスキルは-1を渡す／図鑑用
	public void View(Chara chr, Data.ChrInf inf=null) {
		_tglGroup.SetAllTogglesOff();
		int suu = 0;
		for (int i=0; i<4; i++) {
			_tgls[i].isOn = false;
			int wIx;
			// When catalog data is given, skills come from inf.waza and chr may be null, as the
			// table popup passes.
			if(inf == null) {
				wIx = chr.GetWaza(i);
			} else {
				wIx = inf.waza[i];
			}
			_details[i].Init(chr, wIx);
			// A negative skill index marks an empty slot, so its toggle, row and detail are
			// hidden.
			if (wIx < 0) {
				_tgls[i].enabled = false;
				_tgls[i].gameObject.SetActive(false);
				_rows[i].SetActive(false);
				_details[i].Hide();
			} else {
				suu = i;
				_tgls[i].enabled = true;
				_tgls[i].gameObject.SetActive(true);
				_rows[i].SetActive(true);
				// Details are shown only while the open toggle is on, which matches the state
				// OpenDetailComp would set.
				if (_tglOpen.isOn) {
					_details[i].View();
				}
				Data.WazaInf waza = Data.getWazaInf(wIx);
				Text txt = _tgls[i].transform.FindChild("Label").GetComponent<Text>();
				txt.text = waza.nm;
			}
		}
		gameObject.SetActive(true);
	}
	public void Hide() {
		gameObject.SetActive(false);
	}
	private void OpenDetail() {
		OpenDetailComp();
	}
	private void OpenDetailComp() {
		_detailHead.SetActive(true);
		for (int i=0; i<_details.Length; i++) {
			_details[i].View();
		}
		SetDetailWidth(_svW);
	}
	private void CloseDetail() {
		CloseDetailComp();
	}
	private void CloseDetailComp() {
		_detailHead.SetActive(false);
		for (int i=0; i<_details.Length; i++) {
			_details[i].Hide();
		}
		// When closed, the panel is half the width recorded in Awake.
		SetDetailWidth(_svW/2f);
	}
	private void SetDetailWidth(float w) {
		Vector2 sz = GetComponent<RectTransform>().sizeDelta;
		sz.x = w;
		GetComponent<RectTransform>().sizeDelta = sz;
	}
	private void SetDetailHeight(float h) {
		Vector2 sz = GetComponent<RectTransform>().sizeDelta;
		sz.y = h;
		GetComponent<RectTransform>().sizeDelta = sz;
	}

	void Awake() {
		Hide();
		// Recorded once; both the open and the closed widths come from this value.
		_svW = GetComponent<RectTransform>().sizeDelta.x;
	}
	void Start () {}
	void Update () {}

	public void OnChgTglOpen() {
		ChgTglOpen();
		Save.FlgOpenBtlWaza = _tglOpen.isOn;
	}
	private void ChgTglOpen() {
		if (_tglOpen.isOn) {
			OpenDetail();
		} else {
			CloseDetail();
		}
	}
}
