/*
 * Paging table of ZknData rows. LoadData copies Data.getChrInfs, sorts the copy when sort is
 * nonzero, and filters it by type and keitou. LoadDataKenkyuuMoto wraps a given index array. Both
 * clear the cells and redraw. Cell widths follow the sprite's pixel width, with a floor of 100.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

[RequireComponent(typeof(ScrollRect))]
public class ZknTableViewController : PagingViewController<ZknData> {

	/// <summary>
	/// 指定IDのデータを取得する
	/// </summary>
	public ZknData GetData(int ix) {
		// Returns null out of range, and callers such as PopupKenkyuu check for it.
		if(ix<0 || ix>=tableData.Count){
			return null;
		}
		return tableData[ix];
	}

	/// <summary>
	/// 図鑑用
	/// </summary>
	/// <param name="type">Type.</param>
	public void LoadData(int sort, int type, Data.KEITOU kei=Data.KEITOU.all, bool isShoukan=false) {
		// Sorting acts on this copy, not on the list Data returns.
		var datas = new List<Data.ChrInf>(Data.getChrInfs()) ;
		int max = datas.Count;
		if(sort!=0){
			Chara.SortZkn(datas, sort);
		}
		tableData = new List<ZknData>();

		switch(type){
		case 0: //全て
			for(int i = 0; i < max; i++){
				Data.ChrInf dt = datas[i];
				// Types 0 and 1 skip entries whose srt is 0.
				if(dt.srt==0){
					continue;
				}
				if(kei!=Data.KEITOU.all && kei!=dt.Keitou){
					continue;
				}
				tableData.Add (new ZknData(dt.ixPal, isShoukan));
			}
			break;
		case 1: //戦歴あり
			for(int i = 0; i < max; i++){
				Data.ChrInf dt = datas[i];
				if(dt.srt==0){
					continue;
				}
				if(kei!=Data.KEITOU.all && kei!=dt.Keitou){
					continue;
				}
				// Type 1 also needs a nonzero asrt.
				if(Save.GetRekiChr(dt.ixPal).asrt==0){ //戦歴
					continue;
				}
				tableData.Add (new ZknData(dt.ixPal, isShoukan));
			}
			break;
		case 2: //研究可能
			for(int i = 0; i < max; i++){
				Data.ChrInf dt = datas[i];
				// Types 2 and 3 leave all filtering, keitou included, to Save.IsMaybeKenkyuu; type
				// 3 passes true. Any other type gives an empty list.
				if(!Save.IsMaybeKenkyuu(dt, kei)){
					continue;
				}
				tableData.Add (new ZknData(dt.ixPal, isShoukan));
			}
			break;
		case 3: //研究OK
			for(int i = 0; i < max; i++){
				Data.ChrInf dt = datas[i];
				if(!Save.IsMaybeKenkyuu(dt, kei, true)){
					continue;
				}
				tableData.Add (new ZknData(dt.ixPal, isShoukan));
			}
			break;
		}
		DelCellAll ();
		// -1 is passed as the start position; LoadDataKenkyuuMoto passes its posFirst instead.
		UpdateContents(-1);
	}

	public void LoadDataShoukan(int sort, int typeKei) {
		// Summon lists always use type 1 with isShoukan set, so their rows show the cost.
		LoadData(sort, 1, (Data.KEITOU)typeKei, true);
	}

	public void LoadDataKenkyuuMoto(int[] motos, int posFirst, int moto0=-1) {
		tableData = new List<ZknData>();
		if(motos!=null){
			for(int i=0, max=motos.Length; i<max; i++){
				// moto0 becomes ix0 for each row.
				tableData.Add (new ZknData(motos[i], moto0));
			}
		}
		DelCellAll ();
		UpdateContents(posFirst);
	}

	override protected float CellSizeAtIndex(int index) {
		return SizeCellOfMons (tableData[index].spr);
	}

	public static float SizeCellOfMons(Sprite spr) {
		if(spr==null){
			return 100;
		}
		// For example, a sprite 1.28 units wide at 100 pixels per unit gives 128, while 0.64 units
		// gives 64, which is raised to 100.
		float w = (spr.bounds.size.x * spr.pixelsPerUnit);
		return w>100 ? w : 100;
	}

	override protected void Awake() {
		base.Awake ();
	}

	override protected void Start() {
		base.Start();
	}

	public void OnPressCell(ZknTableViewCell cell) {
		Debug.Log ("ZknTableViewController#OnPressCell");
		// Selects the pressed cell by its data index.
		ToCell(cell.DataIndex, true);
	}
}
