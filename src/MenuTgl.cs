using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of toggles, one on at a time, built in code from a template. When the player turns one
/// on, _ixNow becomes its index and the listener and the delegate are told.
/// Scene: _tglBase = the toggle template (inactive; child "Label" Text; the area menu's also a
/// child "IconNew" with AnmNew, inactive); clones go beside it. _txtHead (optional) = heading Text.
/// A ToggleGroup on this object is used, or added.
/// </summary>
public class MenuTgl : MonoBehaviour {
	[SerializeField] private Text _txtHead;
	[SerializeField] private Toggle _tglBase;

	/// <summary>
	/// Index of the toggle that is on; -1 when none is.
	/// </summary>
	public int _ixNow = -1;
	private List<Toggle> _tgls;	// 初回使用時に作る(プレハブの複製と共有しない)
	private IChangeMenuTgl _listener;
	private Action _dlgChangeTgl;
	private bool _silent;

	public void SetHead(string str) {
		_txtHead.text = str;
	}

	/// <summary>
	/// A toggle that is always shown; a disabled one is greyed out and can't be picked.
	/// </summary>
	public Toggle AddTgl(string str, bool isOn, bool enabled = true) {
		Toggle tgl = AddTglBase(str, isOn);
		tgl.interactable = enabled;
		return tgl;
	}

	/// <summary>
	/// A toggle made from the template; view false adds a hidden placeholder that only keeps the
	/// indices in line.
	/// </summary>
	public Toggle AddTglBase(string str, bool isOn, bool view = true) {
		if (_tgls == null) {_tgls = new List<Toggle>();}
		ToggleGroup grp = GetComponent<ToggleGroup>();
		if (grp == null) {grp = gameObject.AddComponent<ToggleGroup>();}
		GameObject obj = Instantiate(_tglBase.gameObject);
		obj.transform.SetParent(_tglBase.transform.parent, false);
		obj.SetActive(view);
		Toggle tgl = obj.GetComponent<Toggle>();
		tgl.transform.FindChild("Label").GetComponent<Text>().text = str;
		int ix = _tgls.Count;
		_tgls.Add(tgl);
		_silent = true;
		tgl.group = grp;
		tgl.isOn = isOn;
		_silent = false;
		if (isOn) {_ixNow = ix;}
		tgl.onValueChanged.AddListener(on => {OnChgTgl(ix, on);});
		return tgl;
	}

	private void OnChgTgl(int ix, bool on) {
		if (!on || _silent) {return;}
		_ixNow = ix;
		if (_listener != null) {_listener.OnChgMenuTgl(ix);}
		if (_dlgChangeTgl != null) {_dlgChangeTgl();}
	}

	public void SetListener(IChangeMenuTgl listener) {
		_listener = listener;
	}

	public void SetChangeTglDelegate(Action dlg) {
		_dlgChangeTgl = dlg;
	}

	/// <summary>
	/// Turns toggle ix on without telling anyone; the caller reacts itself.
	/// </summary>
	public void ChgTgl(int ix) {
		_silent = true;
		_tgls[ix].isOn = true;
		_silent = false;
		_ixNow = ix;
	}

	/// <summary>
	/// Turns every toggle off, so the same one can be picked again (the sort menus).
	/// </summary>
	public void AllOff() {
		_silent = true;
		GetComponent<ToggleGroup>().SetAllTogglesOff();
		_silent = false;
		_ixNow = -1;
	}
}
