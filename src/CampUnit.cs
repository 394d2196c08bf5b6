/*
 * The dormitory screen. It shows a table of unit slots filtered by a team toggle, a level menu and
 * a sort menu. Selecting a cell shows status, skills and the deck menu, and the two buttons summon
 * into an empty slot, release a unit, or buy a slot by watching a reward ad. Every data change
 * writes Save, calls SaveDt and then Init to reload the table. Init also runs StartMsgs, a chain
 * of one-shot dialogs whose handlers re-enter ViewSgs or StartMsgs, so only one dialog shows at a
 * time. Static timers seeded at load by InitInters pace interstitial ads and cloud-backup
 * reminders across scene reloads.
 */
using UnityEngine;
using UnityEngine.UI;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

/// <summary>
/// 宿舍画面
/// </summary>
public class CampUnit : StsManager, IChangeCell, IChangeMenuTgl {

    // 多重喝采广告的设置
    const long MIN_KANKAKU_INTERS = 5 /*分*/ * 60L;     // 5分钟
    /// <summary>
    /// Intervals are in seconds. The interstitial gap starts at the minimum and grows by it after
    /// each shown ad: 300, 600, 900, 1200, then it stays at 1200.
    /// </summary>
    const long MAX_KANKAKU_INTERS = 20 /*分*/ * 60L;    // 20分钟

    // 备份的设置
    const long KANKAKU_BACKUP_MIN = 20 /*分*/ * 60L;    // 20分钟
    /// <summary>
    /// The backup reminder gap starts at 1200 s. InitConfBackup raises it to 3600 s, and each
    /// reminder shortens it by the step below, never under 1200 s.
    /// </summary>
    const long KANKAKU_BACKUP_MAX = 60 /*分*/ * 60L;    // 60分钟
    const long KANKAKU_BACKUP_INT = 20 /*分*/ * 60L;    // 20分钟

    /// <summary>
    /// Set in Awake and exposed through Instance.
    /// </summary>
    static CampUnit _instance;

    // コンポーネント
    [SerializeField] CampBtl _campBtl;
    [SerializeField] Capital _capital;
    [SerializeField] Fade _fade;
    [SerializeField] MenuDeck _menuDeck;
    [SerializeField] MenuTgl _menuTgl;
    [SerializeField] MenuTgl _menuLv;
    /// <summary>
    /// Signed sort key: the magnitude is the sort menu index plus one, and the sign is flipped by
    /// pressing the same entry again. Being static, it survives reloads of this screen.
    /// </summary>
    public static int _sort;
    [SerializeField] MenuTgl _menuSort;
    [SerializeField] UnitTableViewController _unitTable;
    [SerializeField] Btn _btn;
    [SerializeField] Btn _btn2;
    [SerializeField] AnmNew _newBtn2;

    // 変数
    int typeData;       // 09/21 サルベージ, 収容, 改造, 改造選択
                        // (0以上は改造対象のリストIXでそのリストの表示切替え
    int lv;             // 09/20 0=表示, 1-3=進化+2, 4=MAX
    /// <summary>
    /// These four hold times and gaps in the seconds that GetNowTime divided by 10,000,000 yields.
    /// They are static, so they persist across screen instances.
    /// </summary>
    static long _tmLastInters;
    static long _tmKankakuInters;
    static long _tmLastBackup;
    static long _tmKankakuBackup;

    // ワーク
    int _ixNow = -1;    // 内容表示中のセルIX

    /// <summary>
    /// Kept so that Shoukan can dismiss the encyclopedia popup after a summon.
    /// </summary>
    PopupBase _popupZkn;
    /// <summary>
    /// Last selected cell index, used to find the table cell to animate after summoning or
    /// releasing.
    /// </summary>
    int _svIxCell;

    public static CampUnit Instance {
        get { return _instance; }
    }

    // セグメントが変更になった
    public void OnChgMenuTgl(int ix) {
        typeData = ix;
        // Cells are cleared before Init, so the reload starts from an empty table.
        _unitTable.DelCellAll();
        Init();
    }
    private void OnChgMenuLv() {
        lv = _menuLv._ixNow;
        _unitTable.DelCellAll();
        Init();
    }
    private void OnChgMenuSort() {
        Debug.Log("CampUnit#OnChgMenuSort " + _menuSort._ixNow);
        int bk = _sort;
        // Example: choosing sort entry 2 sets 3. Choosing it again finds |3| == 3 and sets -3. A
        // third time finds |-3| == 3 and sets 3 again. A different entry always gives a positive
        // key.
        _sort = _menuSort._ixNow + 1;
        if (Mathf.Abs(bk) == _sort) {
            _sort = -bk;
        }
        _unitTable.DelCellAll();
        Init();
        // After reloading, all sort toggles are switched off again.
        _menuSort.AllOff();
    }

    // 改造/舗授ボタンが押された
    public void OnClickBtn() {
        // A negative index is the add-slot cell. A null pal is an empty slot, which opens the
        // encyclopedia popup from which Shoukan is later called. Any other pal can be released.
        if (_ixNow < 0) {
            // 枠空き確保
            BuyWaku();
        } else {
            Chara pal = Save.pals[_ixNow];
            if (pal == null) {
                // 図鑑へ
                _popupZkn = PopupZknTableView.Show(this, new PopupBtnOptions() {
                    okButtonTitle = "返回",
                });
            } else {
                // さようなら
                GoodBye();
            }
        }
    }

    // 初期化（最初の１回）
    public void Init0() {

        _menuDeck.Init();

        _menuTgl.SetHead("待命");
        _menuTgl.AddTgl("全部", true, true);
        _menuTgl.AddTgl("等待中", false, true);
        // One toggle per deck follows "全部" and "等待中", so toggle index i + 2 is team i + 1.
        for (int i = 0, n = Save.decks.Length; i < n; i++) {
            _menuTgl.AddTgl("队伍" + (i + 1), false, true);
        }
        _menuTgl.SetListener(this);

        _menuLv.AddTglBase("全LV", true, true);
        _menuLv.AddTglBase("LV1", false, true);
        _menuLv.AddTglBase("LV2", false, true);
        _menuLv.AddTglBase("LV3", false, true);
        _menuLv.AddTglBase("MAX", false, true);
        _menuLv.SetChangeTglDelegate(OnChgMenuLv);

        Data.InitTableRect(_unitTable);
        bool isMsg = Init();

        // The interstitial is considered only when no start dialog was shown, stock is at least 5
        // and there is more than one character.
        if (! isMsg && Save.SuuStock >= 5 && Save.GetSuuChr() > 1) {
            HyoukaOrInters();
        }
    }

    // 初期化（２回目以降）
    public bool Init() {
        Debug.Log("CampUnit#Init");

        // A false return leads to OnChangeCell(-1), which hides all detail panels and buttons.
        bool isCell = _unitTable.LoadData(typeData, lv, _sort);
        _unitTable.SetChangeCellListener(this);

        InitSts();
        _capital.Repaint();
        if (! isCell) {
            OnChangeCell(-1);
        }

        // True means a dialog is now showing.
        return StartMsgs();
    }

    // スタートメッセージ表示
    private bool StartMsgs() {

        // 0 初回メッセージ
        if (! Save.flgs[0]) {
            // Flag 0 is set only in the second welcome dialog's OK handler, so both dialogs repeat
            // until then.
            string title = "欢迎";
            string text = "欢迎来到召唤士们的战场！";
            AlertViewOptions ops = new AlertViewOptions();
            ops.cancelButtonTitle = null;
            ops.okButtonTitle = "OK";
            ops.okButtonDelegate =
                delegate {
                    string t = "欢迎到来";
                    string s = "首先开始召唤龙吧";
                    AlertViewOptions o = new AlertViewOptions();
                    o.cancelButtonTitle = null;
                    o.okButtonTitle = "OK";
                    o.okButtonDelegate = delegate {
                        Save.flgs[0] = true;
                        Save.SaveDt();
                    };
                    AlertViewController.Show(t, s, o);
                };
            AlertViewController.Show(title, text, ops);
            return true;
        }

        // 100.戦闘参加とそのメッセージ（稼ぐ→編成の順でチュートリアル）
        if (Save.areas[0][0].suuWin == 0) {
            // No flag is set here. This dialog returns on every Init while area 0's first stage
            // has no win and a deck can take a member.
            if (Save.AriDeckIn()) {
                // 編成可能の場合
                string title = "准备OK";
                string text =  "快点开始战斗";
                AlertViewOptions ops = new AlertViewOptions();
                ops.cancelButtonTitle = null;
                ops.okButtonTitle = "OK";
                ops.okButtonDelegate = delegate{
                };
                AlertViewController.Show(title, text, ops);
                return true;
            }
        }

        // New titles and new challenges are checked ahead of the remaining one-shot messages.
        if (ViewSgs()) {
            return true;
        }

        if (CheckQuest()) {
            return true;
        }

        // 6.枠空への新規とそのメッセージ
        if (! Save.flgs[16]
           && Save.GetSuuChr() == 1
           && Save.SuuKeitou(Data.KEITOU.all) == 2) {
            // Shown once, when there is exactly one character and Save.SuuKeitou reports 2; flag
            // 16 then blocks it.
            string title = "队员追加";
            string text = "选择「可以召喚」的空格\n来召唤自己喜欢的队员";
            AlertViewOptions ops = new AlertViewOptions();
            ops.cancelButtonTitle = null;
            ops.okButtonTitle = "OK";
            ops.okButtonDelegate =
                delegate {
                    Save.flgs[16] = true;
                    Save.SaveDt();
                    if (! ViewSgs()) {
                        StartMsgs();
                    }
                };
            AlertViewController.Show(title, text, ops);
            return true;
        }

        // 7.ライズがあるメッセージ（60秒くらい達成不能の場合もあり
        if (! Save.flgs[14] && Save.AriKenkyuu(Data.KEITOU.all)) {
            // Flag 14 is set once OK is pressed, whether or not research stays available.
            string title = "可以研究！";
            string text = "请在「图鉴」中选择「可以研究」\n可以开始召唤新队员";
            AlertViewOptions ops = new AlertViewOptions();
            ops.cancelButtonTitle = null;
            ops.okButtonTitle = "OK";
            ops.okButtonDelegate =
                delegate {
                    Save.flgs[14] = true;
                    Save.SaveDt();
                    if (! ViewSgs()) {
                        StartMsgs();
                    }
                };
            AlertViewController.Show(title, text, ops);
            return true;
        }

        // 18.灵药ボーナス
        if (! Save.flgs[18]) {
            // Scans survs for any positive entry.
            bool has = false;
            for (int i = 0; i < Save.survs.Length; i++) {
                if (Save.survs[i] > 0) {
                    has = true;
                    break;
                }
            }
            if (has) {
                // This dialog has no handler, so further start messages wait for the next Init.
                AlertViewController.Show("特别报酬", "获得5个灵药\n※在生存战中每胜利一回可使用一个", null);
                Save.AddItm(Data.NO_ITM_ELIX, 5);
                Save.flgs[18] = true;
                Save.SaveDt();
                return true;
            }
        }

        // 15.ローカルバックアップデータの作成
        if (NeedConfBackup()) {
            // NeedConfBackup has already restarted its timer. Only "不确认" sets flag 15, which ends
            // these reminders for good.
            AlertViewController.Show(
                "确认保存到云端",
                "是否要将现在的数据保存到云端？\n※为了防止数据万一消失\n建议不定期将数据保存到云端。",
                new AlertViewOptions {
                    cancelButtonTitle = "之后再说",
                    cancelButtonDelegate = () => {
                        AlertViewController.Show(
                            "确认保存到云端",
                            "之后是否再确认这个信息？\n※云端保存在设置里可以随时进行",
                            new AlertViewOptions {
                                cancelButtonTitle = "不确认",
                                cancelButtonDelegate = () => {
                                    Save.flgs[15] = true;
                                    Save.SaveDt();
                                    if (! ViewSgs()) {
                                        StartMsgs();
                                    }
                                },
                                okButtonTitle = "确认",
                                okButtonDelegate = () => {
                                    if (! ViewSgs()) {
                                        StartMsgs();
                                    }
                                },
                            }
                        );
                    },
                    okButtonTitle = "将保存到云端",
                    okButtonDelegate = () => {
                        // NetSave receives this object's Canvas, and the callback continues the
                        // message chain afterwards.
                        Camp.Instance.NetSave(
                            GetComponent<Canvas>(),
                            () => {
                                if (! ViewSgs()) {
                                    StartMsgs();
                                }
                            }
                        );
                    },
                }
            );
            return true;
        }

        // 16.アンケート
        if (! Save.flgs[1]
            && Save.GetSuuChr() > 5
            && Save.SuuKeitou(Data.KEITOU.all) > 8) {

            // Flag 1 is set on every final branch. The mail and market branches leave the app
            // without continuing the chain.
            AlertViewController.Show("问卷调查", "感谢您\n使用召唤场\n是否有尽情享受召唤场呢？",
                new AlertViewOptions {
                    cancelButtonTitle = "不",
                    cancelButtonDelegate =
                    delegate {
                        AlertViewController.Show(
                            "真是抱歉",
                            "若是有状态不佳或者问题点，我们将会改善\n请务必将您的意见反馈给我们。",
                            new AlertViewOptions {
                                cancelButtonTitle = "之后再说",
                                cancelButtonDelegate =
                                    delegate {
                                        string t = "真是抱歉";
                                        string s = "设置里的支援随时都可以联络";
                                        AlertViewOptions o = new AlertViewOptions();
                                        o.cancelButtonTitle = null;
                                        o.okButtonTitle = "OK";
                                        o.okButtonDelegate =
                                            delegate {
                                                Save.flgs[1] = true;
                                                Save.SaveDt();
                                                if (! ViewSgs()) {
                                                    StartMsgs();
                                                }
                                            };
                                        AlertViewController.Show(t, s, o);
                                    },
                                okButtonTitle = "会联络",
                                okButtonDelegate =
                                    delegate {
                                        Save.flgs[1] = true;
                                        Save.SaveDt();
                                        Util.goMail();
                                    },
                            }
                        );
                    },
                    okButtonTitle = "是的",
                    okButtonDelegate =
                    delegate {
                        AlertViewController.Show("谢谢！", "如果还可以的话\n能否请您给予评价呢",
                            new AlertViewOptions {
                                cancelButtonTitle = "之后再说",
                                cancelButtonDelegate =
                                    delegate {
                                        Save.flgs[1] = true;
                                        Save.SaveDt();
                                        if (! ViewSgs()) {
                                            StartMsgs();
                                        }
                                    },
                                okButtonTitle = "会评论",
                                okButtonDelegate =
                                    delegate {
                                        Save.flgs[1] = true;
                                        Save.SaveDt();
                                        Util.goMarket();
                                    },
                            }
                        );
                    },
                }
            );
            return true;
        }

        // Nothing was shown, which lets Init0 go on to the interstitial check.
        return false;
    }

    // インターステキャルか評価レビュー
    private void HyoukaOrInters() {
        if (KanouInters()) {
            Camp.Instance.StartLoading(0f, 1f, 1f);
            // GoInters is invoked by name one second after the loading cover starts.
            Invoke("GoInters", 1f);
        }
    }
    // インターステキャル
    private void GoInters() {
        // The return value tells whether display started. The callback removes the loading cover
        // once the ad has been shown.
        bool ret = AdMobManager.DisplayInterstitial((bool res) => {
            Debug.Log("CampUnit#GoInters Show");
            Camp.Instance.StopLoading();
        });
        // When the ad could not be shown the cover comes off and the interval is not stretched,
        // so the next Init0 tries again.
        if (! ret) {
            Camp.Instance.StopLoading();
            return;
        }
        // Only a shown ad restarts the clock and lengthens the gap.
        UpdateInters();
    }
    private bool KanouInters() {
        long now = Util.GetNowTime() / 10000000L;
        long sa = now - _tmLastInters;
        // Example: last ad at 1000 with a gap of 300 allows the next one from 1300 on.
        if (sa >= _tmKankakuInters) {
            return true;
        }
        return false;
    }
    // 次回のインターステキャルを遅くする
    private void UpdateInters() {
        // Gap steps 300 → 600 → 900 → 1200, then stays clamped at 1200.
        _tmLastInters = Util.GetNowTime() / 10000000L;
        _tmKankakuInters += MIN_KANKAKU_INTERS;
        if (_tmKankakuInters > MAX_KANKAKU_INTERS) {
            _tmKankakuInters = MAX_KANKAKU_INTERS;
        }
    }

    // ローカルバックアップがあるか
    public static void InitConfBackup() {
        // Called from outside this class; gives the next reminder the longest gap.
        _tmKankakuBackup = KANKAKU_BACKUP_MAX;
    }
    private bool NeedConfBackup() {

        // 3.バックアップ保存を確認済で現在 無効
        if (Save.flgs[15]) {
            // Flag 15 means the player asked not to be reminded again.
            return false;
        }

        long now = Util.GetNowTime() / 10000000L;   // 秒
        long sa = now - _tmLastBackup;               // 前回から
        // Trace from 3600 s: once due, the gap becomes 2400, then 1200, and then stays at 1200
        // (1200 − 1200 = 0 is raised back to 1200). Storing now restarts the wait each time.
        if (sa >= _tmKankakuBackup) {
            _tmKankakuBackup -= KANKAKU_BACKUP_INT;
            if (_tmKankakuBackup < KANKAKU_BACKUP_INT) {
                _tmKankakuBackup = KANKAKU_BACKUP_INT;
            }
            _tmLastBackup = now;
            return true;
        }

        return false;
    }

    //-------------------------------------------------------
    // スタートメッセージ監視

    [RuntimeInitializeOnLoadMethod]
    static void InitInters() {
        // Unity calls this once at application load because of the attribute, not once per scene.
        Debug.Log("CampUnit#InitInters");
        // The first interstitial becomes possible 300 s after launch, and the first backup
        // reminder 1200 s after launch.
        _tmKankakuInters = MIN_KANKAKU_INTERS;

        long now = Util.GetNowTime() / 10000000L;
        _tmLastInters = now;
        _tmLastBackup = now;
        _tmKankakuBackup = KANKAKU_BACKUP_MIN;

        // Google Play Gameのアクティベイト
        // Handles configuration and initialization of the 
        // Google Play Games Service.
        PlayGamesClientConfiguration config = 
            new PlayGamesClientConfiguration.Builder().Build();
        // Initialize and activate the platform
        PlayGamesPlatform.InitializeInstance(config);
        // Activating makes Play Games the platform behind Social, so the Authenticate call below
        // goes to Google Play Games.
        PlayGamesPlatform.Activate();

        Social.localUser.Authenticate(success => {
            // The sign-in result is only logged.
            Debug.Log("CampUnit#InitInters Google Play Game Service " + success);
        });

        // OSバージョン
        int lv = Util.GetAndroidAPILevel();
        // Only a positive level below 19 shows the warning; zero or negative results skip it.
        if (lv > 0 && lv < 19) {        // API 19 == KitKat バージョン4.4
            AlertViewController.Show("请注意",
                "该终端的OS版本低于4.4。" +
                    "升级到4.4之后的版本后数据会消失，因此在这之前请将密码保存到云端。",
                null);
        }
    }

    /// <summary>
    /// Pops the first pending title, stores the rest and shows it. Each OK calls ViewSgs again, so
    /// [4, 7] shows 4 and stores [7], then shows 7 and stores [], and then ViewSgs returns false
    /// and StartMsgs continues.
    /// </summary>
    private bool ViewSgs() {
        int[] sgs = Save.GetNewSgs();
        if (sgs.Length <= 0) {
            return false;
        }
        int sg = sgs[0];
        int[] nSgs = new int[sgs.Length - 1];
        for (int i = 1; i < sgs.Length; i++) {
            nSgs[i - 1] = sgs[i];
        }
        Save.SetNewSgs(nSgs);
        string title = "获得称号";
        // Data.Sg2Srt result plus one is the number displayed.
        string text = "称号№" + 
            (Data.Sg2Srt(sg) + 1) + 
            "获得「" + Data.SgNm(sg) + "」！";

        AlertViewOptions ops = new AlertViewOptions();
        ops.cancelButtonTitle = null;
        ops.okButtonTitle = "OK";
        ops.okButtonDelegate =
            delegate {
                if (! ViewSgs()) {
                    StartMsgs();
                }
            };
        AlertViewController.Show(title, text, ops);
        return true;
    }

    // 派生チャレンジの発生チェック
    private bool CheckQuest() {
        // For each quest that StsQuestRest accepts, ids 0–2 appear after more than 2 wins at area
        // 0's last stage. Ids 3–13 appear after more than 1 win at the last stage of area id − 2.
        // Net quests and other ids are never triggered here.
        bool isNew = false;
        int qnoNew = -1;
        for (int qno = 0, n = Save.quests.Count; qno < n; qno++) {
            if (! Save.StsQuestRest(qno)) {
                continue;
            }
            Save.Quest q = Save.quests[qno];
            if (q.isNet) {
                // 何もしない
            } else {
                Data.QINF qinf = Save.QuestInf(q);
                switch (q.id) {
                    case 0:
                    case 1:
                    case 2:
                        // GetSuuStg(area) − 1 is the index of that area's last stage.
                        if (Save.areas[0]
                            [Data.GetSuuStg(0) - 1].suuWin > 2) {
                            Save.HasseiQuest(qno);
                            isNew = true;
                        }
                        break;
                    case 3:
                        if (Save.areas[1]
                            [Data.GetSuuStg(1) - 1].suuWin > 1) {
                            Save.HasseiQuest(qno);
                            isNew = true;
                        }
                        break;
                    case 4:
                        if (Save.areas[2]
                            [Data.GetSuuStg(2) - 1].suuWin > 1) {
                            Save.HasseiQuest(qno);
                            isNew = true;
                        }
                        break;
                    case 5:
                        if (Save.areas[3]
                            [Data.GetSuuStg(3) - 1].suuWin > 1) {
                            Save.HasseiQuest(qno);
                            isNew = true;
                        }
                        break;
                    case 6:
                        if (Save.areas[4]
                            [Data.GetSuuStg(4) - 1].suuWin > 1) {
                            Save.HasseiQuest(qno);
                            isNew = true;
                        }
                        break;
                    case 7:
                        if (Save.areas[5]
                            [Data.GetSuuStg(5) - 1].suuWin > 1) {
                            Save.HasseiQuest(qno);
                            isNew = true;
                        }
                        break;
                    case 8:
                        if (Save.areas[6]
                            [Data.GetSuuStg(6) - 1].suuWin > 1) {
                            Save.HasseiQuest(qno);
                            isNew = true;
                        }
                        break;
                    case 9:
                        if (Save.areas[7]
                            [Data.GetSuuStg(7) - 1].suuWin > 1) {
                            Save.HasseiQuest(qno);
                            isNew = true;
                        }
                        break;
                    case 10:
                        if (Save.areas[8]
                            [Data.GetSuuStg(8) - 1].suuWin > 1) {
                            Save.HasseiQuest(qno);
                            isNew = true;
                        }
                        break;
                    case 11:
                        if (Save.areas[9]
                            [Data.GetSuuStg(9) - 1].suuWin > 1) {
                            Save.HasseiQuest(qno);
                            isNew = true;
                        }
                        break;
                    case 12:
                        if (Save.areas[10]
                            [Data.GetSuuStg(10) - 1].suuWin > 1) {
                            Save.HasseiQuest(qno);
                            isNew = true;
                        }
                        break;
                    case 13:
                        if (Save.areas[11]
                            [Data.GetSuuStg(11) - 1].suuWin > 1) {
                            Save.HasseiQuest(qno);
                            isNew = true;
                        }
                        break;
                }
            }
            // isNew stays true once set, so qnoNew keeps the first quest triggered in this pass.
            if (isNew && qnoNew < 0) {
                qnoNew = qno;
            }
        }
        if (! isNew) {
            return false;
        }
        // One save covers every HasseiQuest call made in the loop.
        Save.SaveDt();

        AlertViewController.Show("出现挑战", "出现了新的挑战！\n立即查看吗？",
            new AlertViewOptions {
                cancelButtonTitle = "之后再说",
                cancelButtonDelegate =
                    delegate {
                        StartMsgs();
                    },
                okButtonTitle = "马上确认",
                okButtonDelegate =
                    delegate {
                        // The OK branch passes the quest to the challenge screen and switches
                        // tabs; cancel continues the message chain instead.
                        CampQuest._qno = qnoNew;
                        Camp.Instance.ChgTab(0);
                        _campBtl.GoNewTab();
                    },
            }
        );
        return true;
    }

    //-------------------------------------------------------

    // new
    void Awake() {
        _instance = this;
    }

    // Use this for initialization
    void Start () {
        // Skill controls start disabled until a unit is selected.
        SetEnableWazas(false);
    }
 
    // Update is called once per frame
    void Update () {

    }
    // 招鬼
    public void Shoukan(int kind) {

        /// メインデータ
        Save.pals[_ixNow] = new Chara();
        // The new Chara goes into the slot selected last (_ixNow), and its cost is then taken from
        // Capital.
        Save.pals[_ixNow].Init(kind, 1, 0, -1, -1, 0);
        Data.ChrInf chi = Data.getChrInf(kind);
        Save.Capital -= chi.cost;
        Save.IncSuuReki(kind, 0);
        Save.SaveDt();

        // The table is reloaded before the animation, so the cell fetched below already shows the
        // new unit.
        Init();
        AppSound.playSe(AppSound.SE_SHOUKAN);

        // アニメーション
        UnitTableViewCell cell =
            (UnitTableViewCell)_unitTable.GetTableViewCellAtIx(_svIxCell);
        if (cell != null) {
            // The scale is reset first, so ScaleFrom grows from x 0, y 10 back to normal size.
            cell.img.transform.localScale = Vector2.one;
            iTween.ScaleFrom(cell.img.gameObject, iTween.Hash(
                "time", 0.5f,
                "x", 0f,
                "y", 10f
            ));
        }

        // The popup is closed only after the summon is written and saved.
        _popupZkn.Dismiss(0);

        // With a single team that is empty, the unit is added after OK without a choice. With a
        // single team that is not full, the player is asked. With more teams, nothing is offered.
        if (Save.decks.Length == 1 && Save.GetSuuOfDeck(0) == 0) {
            AlertViewController.Show("确认", "将召唤到的队员放入队伍1中",
                new AlertViewOptions {
                    okButtonTitle = "OK",
                    okButtonDelegate =
                    delegate {
                        ChgDeck(0, true);

                        // メッセージ: チュートリアル
                        if (kind == 20 && Save.GetRekiChr(20).suus[0] == 1) {
                            Camp.Instance.InitNewTabs();
                        }
                    },
                }
            );
        } else if (Save.decks.Length == 1
                   && Save.GetSuuOfDeck(0) < Save.decks[0].Length) {
            AlertViewController.Show("确认", "是否要将召唤到的队员放入队伍1中？",
                new AlertViewOptions {
                    cancelButtonTitle = "不",
                    cancelButtonDelegate =
                    delegate {
                    },
                    okButtonTitle = "是的",
                    okButtonDelegate =
                    delegate {
                        ChgDeck(0, true);
                    },
                });
        }
    } // Shoukan

    public void OnChangeCell(int ixCell) {

        // Stored even when negative, so later animation lookups use the same index.
        _svIxCell = ixCell;

        // None
        if (ixCell < 0) {
            HideSts();
            HideWaza();
            _btn.StopBtn();
            _btn2.StopBtn();
            _menuDeck.Hide();
            return;
        }

        // セル表示
        UnitData data = _unitTable.GetData(ixCell);
        // A negative ixPal marks the add-slot cell.
        _ixNow = data.ixPal;

        if (_ixNow < 0) {

            // サルベージ・収容以外では配置数増加
            HideSts();
            HideWaza();
            _btn2.SetText("增加空位");
            _btn2.gameObject.SetActive(true);
            _newBtn2.gameObject.SetActive(false);
            _btn.StopBtn();
            _menuDeck.Hide();

        } else {
            Chara pal = Save.pals[_ixNow];

            if (pal == null) {

                // 枠空きは候補から強化ベース選択
                HideSts();
                HideWaza();
                _btn2.SetText("进行召唤");
                _btn2.gameObject.SetActive(true);
                _btn.StopBtn();
                // The New! badge on the summon button shows only while the player has no
                // characters.
                _newBtn2.gameObject.SetActive(Save.GetSuuChr() == 0);
                _menuDeck.Hide();

            } else {

                // パル詳細
                ViewSts(pal);
                ViewWaza(pal);
                _btn.SetText("舍弃");
                _btn.gameObject.SetActive(true);
                _btn2.StopBtn();
                _menuDeck.View(pal);
            }
        }
    }

    // 枠空きを買う
    private void BuyWaku() {

        // Slots can be bought only while below both SuuStockCanAdd and 5 purchases; otherwise the
        // button does nothing.
        if (Save.SuuStockAdded >= Save.SuuStockCanAdd
            || Save.SuuStockAdded >= 5) {
            return;
        }

        // 広告を見て枠を取る
        AlertViewController.Show("增加空位", "观看完免费动画后将队员空位将增加一个",
            new AlertViewOptions {
                cancelButtonTitle = "不要",
                cancelButtonDelegate =
                delegate {
                },
                okButtonTitle = "观看动画",
                okButtonDelegate =
                delegate {
                    GoReward();
                },
            });
    }
    private void AddWaku() {
        // Both the stock and the purchase count go up, so the cap check in BuyWaku sees this
        // purchase.
        Save.SuuStock++;
        Save.SuuStockAdded++;
        Save.SaveDt();
        Init();
    }

    public void GoReward() {
        // The loading cover stays until the ad callback runs. A slot is granted only on the ok
        // result.
        Camp.Instance.StartLoading(0f, 1f, 1f);
        bool ok = AdMobManager.DisplayReward(res => {
            Camp.Instance.StopLoading();

            switch (res) {
                case AdMobManager.RESULT_REWARD.cancel:
                    AlertViewController.Show("未结束", "動画が最後まで再生されませんでした", null);
                    break;
                case AdMobManager.RESULT_REWARD.ok:
                    AlertViewController.Show("恭喜您！", "队员空位增加一个", null);
                    AddWaku();
                    break;
                case AdMobManager.RESULT_REWARD.notready:
                default:
                    AlertViewController.Show("错误", "无法播放动画\n请稍后片刻或重启游戏再观看", null);
                    break;
            }
        });
        // If the ad could not start, the callback never removes the cover, so it is removed here
        // with no dialog.
        if (! ok) {
            Camp.Instance.StopLoading();
        }
    }

    // さようなら
    private void GoodBye() {
        // The OK handler compares this with _ixNow. If the selection changed meanwhile, an error
        // dialog reruns GoodBye for the current selection.
        int ixSv = _ixNow;          // はい押す前に 変わってたらエラー
        Chara pal = Save.pals[ixSv];
        Data.ChrInf chi = Data.getChrInf(pal.kind);
        // Refund is the summon cost times the level's rate in whole percent, rounded up, e.g. cost
        // 150 at 25% gives 37.5, shown as 38, and cost 200 at 30% exactly 60.
        int per = Mathf.RoundToInt(Data.CP_RETS[pal.lv] * 100);
        int gaku = (chi.cost * per + 99) / 100;
        string ret = "※LV" + Chara.StrLv(pal.lv)
                        + "可返还cp为" + per
                        + "%既" + gaku + " ";

        string title = "舍弃";
        string text = chi.nm + "舍弃 。您确定吗？";
        AlertViewController.Show(title, text + ret,
            new AlertViewOptions {
                cancelButtonTitle = "不",
                cancelButtonDelegate =
                delegate {
                },
                okButtonTitle = "是的",
                okButtonDelegate =
                delegate {
                    if (ixSv != _ixNow) {
                        Camp.Instance.ViewError("错误", "请再次确认",
                            delegate {
                                GoodBye();
                            }
                        );
                        return;
                    }
                    // Release is refused when the refund still leaves Capital below MIN_CAPITAL
                    // and this is the only character.
                    if (Save.Capital + gaku < Save.MIN_CAPITAL
                        && Save.GetSuuChr() <= 1) {
                        
                        AlertViewController.Show(
                            "无法舍弃！",
                            "CP" + Save.MIN_CAPITAL + "不满的场合，为了防止全灭最后一个怪兽不可舍弃",
                            null
                        );
                        return;
                    }

                    // メインデータ
                    Save.pals[ixSv] = null;
                    // The slot is removed from every team before the refund is saved.
                    Save.DeckOff(ixSv);
                    Save.Capital += gaku;
                    Save.SaveDt();
                    AppSound.playSe(AppSound.SE_ERASE);

                    // アニメーション
                    UnitTableViewCell cell =
                        (UnitTableViewCell)_unitTable
                            .GetTableViewCellAtIx(_svIxCell);
                    if (cell != null) {
                        // The tween names CompleteAnimGoodby on this object as its completion
                        // callback.
                        iTween.ScaleTo(cell.img.gameObject, iTween.Hash(
                            "time", 0.5f,
                            "x", 0f,
                            "y", 10f,
                            "oncomplete", "CompleteAnimGoodby",
                            "oncompletetarget", gameObject
                        ));
                    }

                    _fade.FadeIn(0.5f, 0.5f, 0f);
                    // Both buttons stop until Init rebuilds the selection after the animation.
                    _btn.StopBtn();
                    _btn2.StopBtn();
                },
            }
        );
    } // GoodBye

    // さようなら用のアニメ終わり
    private void CompleteAnimGoodby() {

        // The table reload happens here after the tween, not in the OK handler. The cell's image
        // is cleared and its scale restored first.
        UnitTableViewCell cell =
            (UnitTableViewCell)_unitTable.GetTableViewCellAtIx(_svIxCell);
        if (cell != null) {
            cell.img.sprite = null;
            Util.SetScale(cell.img.gameObject, 1f, 1f);
        }
        Init();

    } // CompleteAnimGoodby

    // 編成チェック
    public void ChgDeck(int no, bool isOn) {

        Chara pal = Save.pals[_ixNow];
        // Nothing happens when the unit is already in the requested state for team no.
        if (pal.IsDeck(no) == isOn) {
            return;
        }

        if (isOn) {
            Save.DeckOn(no, _ixNow);
            AppSound.playSe(AppSound.SE_ON);
        } else {
            Save.DeckOff(no, _ixNow);
            AppSound.playSe(AppSound.SE_OFF);
        }
        // Refreshes the unit's own team flags from Save after DeckOn or DeckOff.
        pal.SetDecks(_ixNow);

        Save.SaveDt();
        Init();
    }
} // CampUnit
