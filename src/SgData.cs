/*
 * One Sg table row. The name stays masked for a negative sg, or when Save.SumiSg is false.
 */
using UnityEngine;

public class SgData{
	public	int		ix;
	public	string	strNo;
	public	string	str0;
	public	Color	col;
	
	public	SgData( int sg , int srtNo ){
		ix = sg;
		strNo = "No."+srtNo;
		str0 = "？？？？？";
		
		if( sg < 0 ) return;
		
		if( Save.SumiSg( sg ) ){
			str0 = Data.SgNm( sg );
		}
	}	
}
