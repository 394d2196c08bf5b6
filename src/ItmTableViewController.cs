/*
 * Builds the item list for a paging table from game data. Each item that passes a filter is
 * wrapped in an ItmData, which picks its sprite, label, color and owned-count text.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(UnityEngine.UI.ScrollRect))]
public class ItmTableViewController : PagingViewController<ItmData> {
	public ItmData GetData(int ix) { // Btlで利用
		return tableData[ix];
	}
	// UI上から呼ぶ
	public void LoadData() {
		tableData = new List<ItmData>();
		int len = Data.getSuuItm();
		for (int i=0; i<len; i++) {
			Data.ItmInf itm = Data.getItmInf0(i);
			// Items whose srt is 0 are left out, so table indexes do not match data indexes;
			// ItmData keeps ix to map back.
			if (itm.srt == 0) {continue;}
			tableData.Add(new ItmData(itm));
		}
		UpdateContents(-1);
	}

	protected override float CellSizeAtIndex(int index) {
		return 50f;
	}

	// UI上から呼ぶ
	public void OnPressCell(ItmTableViewCell cell) {
		ToCell(cell.DataIndex, true);
	}
}

public class ItmData {
	public int ix;
	public string strNo; // No.114
	public string str0;	// カスミソウ
	public string str1;	// 小竜胆・・・
	public string str2;	// 27個 持ってる／未発見
	public Sprite spr;
	public Color col;
	public ItmData(Data.ItmInf itm) {
		spr = Data.GetSprItm(itm.img);
		this.ix = itm.ix;
		str0 = "No."+itm.no;
		int suu = Save.SuuItm0(itm.ix);
		// A negative count from Save marks an undiscovered item, which is drawn in black with no
		// name.
		if (suu >= 0) {
			col = Color.white;
			str1 = itm.nm;
			str2 = suu + " 个持有 ";
		} else {
			col = Color.black;
			str2 = "未发现";
		}
	}
}
