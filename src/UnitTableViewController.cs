/*
 * Builds unit rows from Save.pals and hands them to the paging base through UpdateContents. Type 0
 * lists every slot, type 1 units not in a deck, and type n ≥ 2 units in deck n-2. A nonzero lv
 * keeps only units of that level.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class UnitTableViewController : PagingViewController<UnitData> {

	public UnitData GetData(int ix) {
		return tableData[ix];
	}

	/// <summary>
	/// Returns the first empty slot at or after from, or -1.
	/// </summary>
	private int AkiPos(bool[] akis, int from) {
		for (int i=from; i<akis.Length; i++) {
			if (akis[i]) {
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// An empty row takes the current empty-slot cursor as its index and moves the cursor to the
	/// next empty slot. The updated cursor is returned.
	/// </summary>
	private int Add1(Chara chr, int ixAki, bool[] akis, int pos) {
		int ix;
		if (chr == null) {
			ix = ixAki;
			ixAki = AkiPos(akis, ixAki+1);
		} else {
			ix = chr.ixPal;
		}
		
		tableData.Add(new UnitData(ix, pos, false));
		return ixAki;
	}

	public bool LoadData(int type, int lv, int sort) {
		int suu = Save.SuuStock;

		Chara[] tmp = new Chara[Save.pals.Length];
		bool[] akis = new bool[suu];
		Save.pals.CopyTo(tmp, 0);
		// Only the first Save.SuuStock slots are indexed and scanned; empty ones are marked in
		// akis.
		for (int i=0; i<suu; i++) {
			if (tmp[i] != null) {
				tmp[i].ixPal = i;
			} else {
				akis[i] = true;
			}
		}

		sort = 0;
		if (sort != 0) {
			Chara.Sort(tmp, sort);
		}

		//data set
		tableData = new List<UnitData>();
		int posAki = AkiPos(akis, 0);
		int pos = 0;
		switch (type) {
		case 0:
			for (int i=0; i<suu; i++) {
				Chara chr = tmp[i];
				// With lv > 0, empty slots and other levels are skipped. With lv 0, every slot is
				// listed, empties included.
				if (lv > 0 && (chr == null || chr.lv != lv)) continue;
				posAki = Add1(chr, posAki, akis, pos++);
			}
			break;

		case 1:
			for (int i=0; i<suu; i++) {
				Chara chr = tmp[i];
				if (chr == null || chr.IsDeck()) continue;

				if (lv != 0 && chr.lv != lv) continue;

				tableData.Add(new UnitData((chr == null ? i : chr.ixPal), pos++, false));
			}
			break;

		default:
			int ixDeck = type - 2;
			for (int i=0; i<suu; i++) {
				Chara chr = tmp[i];
				if (chr == null || !chr.IsDeck(ixDeck)) continue;

				if (lv != 0 && chr.lv != lv) continue;

				tableData.Add(new UnitData((chr == null ? i : chr.ixPal), pos++, false));
			}
			break;
		}
		
		// An add-slot row with index -1 appears only in the unfiltered full list while more stock
		// can be added.
		if (type == 0 && lv == 0 && Save.SuuStockCanAdd > Save.SuuStockAdded) {
			tableData.Add(new UnitData(-1, pos++, true));
		}

		UpdateContents();

		// True when at least one row was added.
		return pos > 0;
	}

	protected override float CellSizeAtIndex (int index) {
		return ZknTableViewController.SizeCellOfMons(tableData[index].spr);
	}

	protected override void Awake() {
		base.Awake();
	}

	protected override void Start () {
		base.Start();
	}

	public void OnPressCell(UnitTableViewCell cell) {
		Debug.Log("UnitTableViewController#OnPressCell");
		ToCell(cell.ixPos, true);
	}

}
