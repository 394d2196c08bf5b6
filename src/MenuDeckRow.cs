/*
 * Fills one deck row. The label shows the 1-based deck number and filled/total slots, white while
 * there is room and red when full. The toggle is on when chr is already in deck no; otherwise its
 * caption depends on whether the deck has room.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuDeckRow : MonoBehaviour {

	[SerializeField]	public Text _txt;
	[SerializeField]	public Text _txtTgl;
	[SerializeField]	public Toggle _tgl;
	public int _no;

	public void View(Chara chr, int no){
		_no = no;
		int suu = Save.GetSuuOfDeck (no);
		_txt.text = "队伍" + (no+1) + " (" + suu + "/" + Save.decks [no].Length + ")";
		_txt.color = (suu<Save.decks[no].Length) ? Color.white : Color.red;
		// Re-enabled on every call, because an earlier View on a full deck may have disabled it.
		_tgl.enabled = true;
		if (chr.IsDeck (no)) {
			_tgl.isOn = true;
			_txtTgl.text = "移出";
		} else {
			_tgl.isOn = false;
			if(suu<Save.decks[no].Length){
				_txtTgl.text = "加入";
			}else{
				_txtTgl.text = "满员";
				// A full deck cannot take chr, so the toggle is switched off.
				_tgl.enabled = false;
			}
		}
	}
	void Start () {
	
	}

	// Update is called once per frame
	void Update () {
	
	}
}
