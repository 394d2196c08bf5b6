using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The teams of the selected unit, one MenuDeckRow per team; switching a row's toggle puts the
/// unit in or out of that team through CampUnit.ChgDeck.
/// Scene: _rowBase = the row template (inactive); the rows are cloned beside it.
/// </summary>
public class MenuDeck : MonoBehaviour {
	[SerializeField] private MenuDeckRow _rowBase;
	private List<MenuDeckRow> _rows;
	private bool _silent;	// View が isOn を書く間は編成しない

	/// <summary>
	/// Makes one row per team and hides the menu until a unit is viewed.
	/// </summary>
	public void Init() {
		_rowBase.gameObject.SetActive(false);
		_rows = new List<MenuDeckRow>();
		for (int i=0; i<Save.decks.Length; i++) {
			GameObject obj = Instantiate(_rowBase.gameObject);
			obj.transform.SetParent(_rowBase.transform.parent, false);
			obj.SetActive(true);
			MenuDeckRow row = obj.GetComponent<MenuDeckRow>();
			row._tgl.onValueChanged.AddListener(isOn => {
				if (!_silent) {CampUnit.Instance.ChgDeck(row._no, isOn);}
			});
			_rows.Add(row);
		}
		Hide();
	}

	public void View(Chara chr) {
		_silent = true;
		for (int i=0; i<_rows.Count; i++) {
			_rows[i].View(chr, i);
		}
		_silent = false;
		gameObject.SetActive(true);
	}

	public void Hide() {
		gameObject.SetActive(false);
	}
}
