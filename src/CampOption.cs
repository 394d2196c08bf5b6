/*
 * Option screen controller. Start loads the saved volume, speed and animation settings into the
 * sliders and the toggle, then adds listeners that write each change back to Save. The BGM handler
 * also applies the new volume to AppSound at once. The buttons open the leaderboard after
 * Camp.Instance.RestoreAll succeeds, open the net-save popup, or wipe all data and reload the Camp
 * scene. The end and support buttons are hidden on every platform except Android.
 */
using UnityEngine;
using UnityEngine.UI;

public class CampOption : MonoBehaviour {

	[SerializeField]
	Slider	_slideBgm;
	[SerializeField]
	Slider	_slideSe;
	[SerializeField]
	Slider	_slideSpd;
	[SerializeField]
	Toggle	_tglAnm;
	[SerializeField]
	Btn	_btnEnd;
	[SerializeField]
	Btn _btnSupport;
	[SerializeField]
	Btn	_btnRanking;
	[SerializeField]
	AnmNew	_newRanking;
	
	//============================================================
	public	void	OnSlideBgm( float val ){
		// Only the BGM volume is applied here directly. The SE, speed and animation handlers only
		// store their values in Save.
		AppSound.instance.SetBgmVolume( val );
		Save.VolBgm = val;
	}
	
	public	void	OnSlideSe( float val ){
		Save.VolSe = val;
	}
	
	public	void	OnSlideSpd( float val ){
		Save.SpdBtl = val;
	}
	
	public	void	OnTglAnm( bool val ){
		Save.AriAnmWaza = val;
	}
	
	
	
	//============================================================
	//スマホ専用ボタンの初期化
	void	InitBtnEnd(){
		// Any platform other than Android, the editor included, hides both buttons.
		if( Application.platform != RuntimePlatform.Android ){
			_btnEnd.gameObject.SetActive( false );
			_btnSupport.gameObject.SetActive( false );
		}
	}
	
	//スマホ専用ボタンを押したら
	public	void	OnClickBtnEnd(){
		Camp.Instance.ConfEnd();
	}
	
	//客服支援
	public	void	OnClickBtnSupport(){
		Util.goSupport();
	}

	//ランキング
	public	void	OnClickBtnRanking(){
		// The leaderboard opens only in the success callback. On failure an error alert is shown
		// and _newCP is left as it was.
		Camp.Instance.RestoreAll( delegate( bool success ){
			if( success ){
				Camp.Instance._newCP = false;
								
				// Refreshes the new badge after _newCP is cleared. The badge follows Save.flgs[17]
				// and Save.NeedSendSurv.
				InitNewRanking();
				Social.ShowLeaderboardUI();
			}
			else{
				ViewError( "信号错误" , "请确认信号状况之后，再试一次" );
			}
		});
	}
	
	void	InitNewRanking(){
		_newRanking.gameObject.SetActive( Save.flgs[ 17 ] || Save.NeedSendSurv() );
	}
	
	
	//============================================================
	//課金前セーブ
	//============================================================
	public	void	OnClickBtnNetSave(){
		PopupNetSave.Show( new PopupBtnOptions
        {
            okButtonTitle = "返回",
            okButtonDelegate = delegate {
       		 	AppSound.playSe( AppSound.SE_ON, 0f );
            }
        });
	}
	
	
	//============================================================
	//全部削除
	//============================================================
	public	void	OnClickBtnAllDelete(){
		AlertViewController.Show( 
			"从最初开始",
			"至今为止的数据将被删除，请问确认吗",
			new AlertViewOptions()
		{
            cancelButtonTitle = "不",
            cancelButtonDelegate = delegate {
            },
            okButtonTitle = "是的",
            okButtonDelegate = delegate {
				// Data is cleared and written out before the scene states are cleared and Camp is
				// loaded, so the emptied save is stored before the scene change.
				Save.ClearDt();
				Save.SaveDt();

				Save.ClearSceneCamp();
				Save.ClearSceneBattle();
				
				Application.LoadLevel( "Camp" );
            }
        });
	}
	
	// Use this for initialization
	void Start () {
		//スマホ専用ボタンの検閲
		InitBtnEnd();
		
		
		InitNewRanking();
		
		
		// The values are set before AddListener, so loading them does not fire OnSlideBgm or
		// OnSlideSe or write them back to Save.
		_slideBgm.value = Save.VolBgm;
		_slideSe.value = Save.VolSe;
		
        //スライダーの変更処理を追加
        _slideBgm.onValueChanged.AddListener(OnSlideBgm);
        _slideSe.onValueChanged.AddListener(OnSlideSe);
        
        
		_slideSpd.value = Save.SpdBtl;
		
        //スライダーの変更処理を追加
        _slideSpd.onValueChanged.AddListener(OnSlideSpd);
        
        
		_tglAnm.isOn = Save.AriAnmWaza;
        //トグルの変更処理を追加
        _tglAnm.onValueChanged.AddListener(OnTglAnm);
        	
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void ViewError( string title , string msg )
	{
		// Builds an alert with only an OK label set and the cancel title left null.
		AlertViewOptions options = new AlertViewOptions();
		options.cancelButtonTitle = null;
		options.okButtonTitle = "OK";
		AlertViewController.Show( title , msg , options );
	}
}
