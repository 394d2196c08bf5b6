/*
 * Display strings and colors for one quest row. The constructor builds them once from
 * Save.quests[qno] and its QINF, and QuestTableViewCell copies them into the UI.
 */
using UnityEngine;

public class QuestData{
	public int		qno;
	
	public	string	strNo;
	public	Data.QINF	qinf;
	public	string	strSts;
	public	Color	colSts;
	public	string	strCp;
	public	string	strLimit;
	public	Color	colLimit;
	public	string	strJkn;
	public	Color	colJkn;
	public	string	strSuuStg;
	
	public	bool	isNew;
	public	bool	isClr;
	
	public	QuestData( int qno ){
		this.qno = qno;
		
		Save.Quest quest = Save.quests[qno];
		qinf = Save.QuestInf( quest );
		
		strNo = "No."+qinf.no;
		strSts = string.Empty;
		
		// Cases are checked in order. suu 0 marks the quest as new with empty status. Otherwise a
		// win shows the cleared text and sets isClr. Otherwise suuHassei above 1 shows the replay
		// text.
		if( quest.suu == 0 ){
			isNew = true;
		}
		else if( quest.sts == Save.QSTS.win ){
			strSts = "通关！";
			colSts = Color.green;
			isClr = true;
		}
		else if( quest.suuHassei > 1 ){
			strSts = "重玩";
			colSts = Color.cyan;
		}
		
		strCp = "首次报酬" + qinf.cp + " CP";
		
		strLimit = string.Empty;
		colLimit = Color.green;
		
		if( qinf.isJknCost() ){
			strJkn = "合计CP" + qinf.jkn + " 以下";
		}
		else if( qinf.isJknLv() ){
			// The value is shown negated, so jkn -30 displays as 30.
			strJkn = "合计Lv" + -qinf.jkn + " 以下";
		}
		else if( qinf.isJknOnly() ){
			strJkn = "种类重复";
		}
		else{
			strJkn = "无参加条件";
		}
		
		colJkn = Color.green;
		
		// strLimit stays empty, while colLimit and colJkn are always green.
		strSuuStg = qinf.suuRound + "关卡";
	}	
}
