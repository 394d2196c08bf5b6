using System;
using UnityEngine;

/// <summary>
/// Table with one selected cell, scrolled to the middle of the view (a page). The selected cell
/// is told OnChgSel(true), the one left OnChgSel(false); the listener and the delegate hear of the
/// selection when they are set and when ToCell is asked to notify (a pressed cell does that).
/// </summary>
public class PagingViewController<T> : TableViewController<T> {

	private int _ixCel = -1;
	private IChangeCell _listener;
	private Action _dlgChangeCell;

	public int GetCelIx() {
		return _ixCel;
	}

	/// <summary>
	/// The listener is told the selected cell at once (-1 when there is none).
	/// </summary>
	public void SetChangeCellListener(IChangeCell listener) {
		_listener = listener;
		listener.OnChangeCell(_ixCel);
	}

	/// <summary>
	/// Called at once too, then on each notified change.
	/// </summary>
	public void SetChangeCellDelegate(Action dlg) {
		_dlgChangeCell = dlg;
		dlg();
	}

	/// <summary>
	/// Selects the cell at ix (past the end: the last one, below 0: none) and pages to it.
	/// </summary>
	public void ToCell(int ix, bool notify) {
		ix = Mathf.Min(ix, Cells.Count-1);
		if (ix < 0) {ix = -1;}
		if (ix != _ixCel) {
			TableViewCell<T> old = GetTableViewCellAtIx(_ixCel);
			if (old != null) {old.OnChgSel(false);}
			_ixCel = ix;
			if (ix >= 0) {Cells[ix].OnChgSel(true);}
		}
		ScrollTo(ix);
		if (notify) {
			if (_listener != null) {_listener.OnChangeCell(_ixCel);}
			if (_dlgChangeCell != null) {_dlgChangeCell();}
		}
	}

	/// <summary>
	/// After a reload the row first is selected; with -1 the selection stays on the same row
	/// (or on row 0 when there was none), so a reload after an action keeps the unit in view.
	/// </summary>
	protected override void OnUpdateContents(int first) {
		int ix = first >= 0 ? first : Mathf.Max(_ixCel, 0);
		_ixCel = Mathf.Min(ix, Cells.Count-1);
		for (int i=0; i<Cells.Count; i++) {
			Cells[i].OnChgSel(i == _ixCel);
		}
		ScrollTo(_ixCel);
	}

	/// <summary>
	/// Also drops the selection, so the next load starts at row 0.
	/// </summary>
	public override void DelCellAll() {
		base.DelCellAll();
		_ixCel = -1;
	}
}
