/*
 * Paged quest list. LoadData walks Save.quests in order and drops quests that fail the where
 * filter. Of the rest, it keeps only quests in start or win state and builds a QuestData for each.
 * It then refreshes the view and returns the row index of qno0.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class QuestTableViewController : PagingViewController<QuestData> {

	public	QuestData	GetData( int ix ){
		return	tableData[ix];
	}

	//============================================================
	//外部呼出
	//============================================================
	//リストデータ読み込み
	public	int	LoadData( int where, int qno0 ){
		int ixRow = 0;
		
		tableData = new List<QuestData>();
		
		int qno = 0;
		foreach( Save.Quest quest in Save.quests ){
			bool isInval = false;
			
			// where 1 keeps quests with suu 0, and 2 keeps quests with no clears. 3 keeps only won
			// quests. 4 keeps quests cleared at least once, not won, and with suuHassei of 1 or
			// more. Any other value applies no filter.
			switch( where ){
			case 1:
				if( quest.suu > 0 ) isInval = true;
				break;
			case 2:
				if( quest.suuClr > 0 ) isInval = true;
				break;
			case 3:
				if( quest.sts != Save.QSTS.win ) isInval = true;
				break;
			case 4:
				if( quest.suuClr <= 0 || quest.sts == Save.QSTS.win || quest.suuHassei < 1 ) isInval = true;
				break;
			}
			
			if( !isInval ){
			    if( quest.sts == Save.QSTS.start || quest.sts == Save.QSTS.win ){
					tableData.Add( new QuestData( qno ));
					// If qno0 is not listed, ixRow stays 0 and the first row is returned.
					if( qno == qno0 ){
						ixRow = tableData.Count-1;
					}
				}
			}
			
			// qno counts every quest, listed or not, so it stays equal to the Save.quests index
			// that QuestData reads.
			qno++;
		}
		
		UpdateContents( -1 );
		return	ixRow;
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
	public void OnPressCell( QuestTableViewCell cell )
	{
		ToCell( cell.DataIndex, true );
	}
}
