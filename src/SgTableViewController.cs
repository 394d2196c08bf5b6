/*
 * Paged Sg list. LoadData takes a range of sorted positions, either one category from
 * Data.SG_SUU_CATS or all of them. It maps each position to an sg with Data.Srt2Sg and can keep
 * only the sumi ones. It returns false without refreshing when nothing remains.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class SgTableViewController : PagingViewController<SgData> {

	public	SgData	GetData( int ix ){
		return	tableData[ix];
	}

	//============================================================
	//外部呼出
	//============================================================
	//リストデータ読み込み
	public	bool	LoadData( bool sumi, int cat ){
		tableData = new List<SgData>();
		
		int suu = Data.SuuSg();
		int sgMin = 0;
		int sgMax = 0;
		
		if( cat >= 0 ){
			// sgMin is the running sum of the earlier category sizes. With SG_SUU_CATS {10, 5, 8}
			// and cat 1, sgMin is 10 and sgMax is 14.
			for( int i=0;i<cat;i++ ){
				sgMin += Data.SG_SUU_CATS[i];
			}
			sgMax = sgMin + Data.SG_SUU_CATS[cat] - 1;
		}
		else{
			sgMax = suu-1;
		}
		
		for( int i=0;i<suu;i++ ){
			if( i < sgMin ){ continue; }
			if( i > sgMax ){ break; }
				
			int sg = Data.Srt2Sg( i );
			if( sumi && !Save.SumiSg( sg ) ){ continue; }
			
			// i+1 numbers rows by sorted position from 1, not by sg.
			tableData.Add( new SgData( sg, i+1 ));
		}
		
		// On false, UpdateContents is skipped and the view keeps its previous contents, so CampSg
		// hides the table.
		if( tableData.Count <= 0 ){ return false; }
		
		UpdateContents( -1 );
		
		return	true;
	}


	//============================================================
	//セルサイズ
	//============================================================
	protected override float CellSizeAtIndex(int index)
	{
		return 30f;	//高さ固定
	}


	//============================================================
	//イベント
	//============================================================
	public void OnPressCell( SgTableViewCell cell )
	{
		ToCell( cell.DataIndex, true );
	}
}
