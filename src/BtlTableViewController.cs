/*
 * Paged table of the stages of one area. LoadData fills tableData with one StgData per stage and
 * can add an extra row with noStg -2. It then refreshes the view and returns the row to start at.
 * OnPressCell scrolls to the pressed cell.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class BtlTableViewController : PagingViewController<StgData> {

	public	StgData	GetData( int ix ){
		return	tableData[ix];
	}

	//============================================================
	//外部呼出
	//============================================================
	//リストデータ読み込み
	public	int	LoadData( int area, bool okSurv ){
		tableData = new List<StgData>();
		int suu = Data.GetSuuStg( area );
		for( int i=0;i<suu;i++ ){
			tableData.Add( new StgData( area, i ));
		}
		
		if( okSurv ){
			tableData.Add( new StgData( area, -2 ));
		}
		
		UpdateContents( -1 );
		
		// Scans down from the last stage for the highest i where stage i or stage i-1 has a win.
		// With wins only on stages 0 and 1 of five, i=4 and i=3 fail and i=2 matches through stage
		// 1. It returns 0 when none match or when there is at most one stage.
		for( int i=suu-1;i>0;i-- ){
			if( Save.areas[area][i].suuWin > 0 || Save.areas[area][i-1].suuWin > 0 ){
				return	i;
			}
		}
		return	0;
	}


	//============================================================
	//セルサイズ
	//============================================================
	protected override float CellSizeAtIndex(int index)
	{
		return 100f;	//高さ固定
	}


	//============================================================
	//イベント
	//============================================================
	public void OnPressCell( BtlTableViewCell cell )
	{
		Debug.Log( "BtlTableViewController#OnPressCell" );
		ToCell( cell.DataIndex, true );
	}
}
