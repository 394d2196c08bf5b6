/*
 * Shows how many species Save counts for one keitou, or for all when negative, against the Data
 * total.
 */
using UnityEngine;

public class KeitouInf : SuuPerInf {

	public void View(int keitou){
		int allSuu = keitou<0 ? Data.SuuZkn : Data.SuuKei (keitou);
		int taiSuu = Save.SuuKeitou ((Data.KEITOU)keitou);
		View (keitou<0 ? "全系统" : Data.KEITOU_NAME[keitou] + "系", taiSuu, allSuu, " 种");
	}
	
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
