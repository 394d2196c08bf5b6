/*
 * The challenge screen. A toggle menu filters the quest table, the table reports the selected row
 * back through OnChangeCell, and the button starts that quest in the battle scene. Start calls
 * Init, which loads the table first and then builds the menu; every later toggle change reloads
 * the table through the menu's delegate. The static _qno carries a quest number between visits and
 * is passed to LoadData along with the filter index. CampUnit also sets it before switching to
 * this screen. Starting a quest saves progress and the camp scene state before loading "Battle".
 */
using UnityEngine;

/// <summary>
/// チャレンジ画面
/// </summary>
public class CampQuest : MonoBehaviour, IChangeCell {

    [SerializeField] QuestTableViewController _table;
    [SerializeField] Inf1[] _infStgs;
    [SerializeField] GameObject _infStgsBase;
    [SerializeField] MenuTgl _tglMenu;
    [SerializeField] Btn _btn;

    /// <summary>
    /// Index of the currently selected table cell, or negative when none. OnClickBtn and
    /// PlayOrReplay both read it, so they act on the row selected last.
    /// </summary>
    int _ixNow;

    // メニュー
    private void InitTglMenu() {
        // Only the first toggle starts switched on. The order of these five adds sets the filter
        // index the table receives.
        _tglMenu.AddTglBase("全部", true, true);
        _tglMenu.AddTglBase("New!", false, true);
        _tglMenu.AddTglBase("未完成", false, true);
        _tglMenu.AddTglBase("完成", false, true);
        _tglMenu.AddTglBase("重新开始", false, true);

        // Each toggle change rebuilds the table from the menu's current index.
        _tglMenu.SetChangeTglDelegate(delegate {
            InitTable();
        });
    }

    // 戦う
    public void OnClickBtn() {
        QuestData data = _table.GetData(_ixNow);

        Save.Quest quest = Save.quests[data.qno];

        // Quests flagged by isJknLv ask for confirmation first, because their members earn no
        // experience. Cancel does nothing.
        if (Save.QuestInf(quest).isJknLv()) {
            AlertViewController.Show(
                "确认", "这个任务中参加的队员不会获得经验值，请问确认吗",
                new AlertViewOptions {
                    cancelButtonTitle = "不",
                    cancelButtonDelegate =
                        delegate {
                        },
                    okButtonTitle = "是的",
                    okButtonDelegate =
                        delegate {
                            PlayOrReplay();
                        },
                }
            );
        } else {
            PlayOrReplay();
        }
    }

    private void PlayOrReplay() {

        QuestData data = _table.GetData(_ixNow);

        // クリア後の場合
        if (Save.quests[data.qno].sts == Save.QSTS.win) {
            // A quest already won is reset by ReplayQuest before PlayQuest starts it again.
            Save.ReplayQuest(data.qno);
        }

        // プレイ時
        Save.PlayQuest(data.qno);
        Save.SaveDt();
        Main._noStg = -3;
        // Remembering the quest number lets the table load with this quest when the screen is
        // shown again.
        _qno = data.qno;

        // フォーカス付き
        Save.SaveSceneCamp();
        // All saving is done before the scene change, because loading "Battle" replaces this
        // screen.
        UnityEngine.SceneManagement.SceneManager.LoadScene("Battle");
    }

    //--------------------------------------------------------------
    public static int _qno = -1;

    public void Init() {
        InitTable();
        InitTglMenu();
    }
    private void InitTable() {
        // cell0 is only logged here.
        int cell0 = _table.LoadData(_tglMenu._ixNow, _qno);
        _table.SetChangeCellListener(this);
        Debug.Log("CampQuest#InitTable _qno=" + _qno + " cell0=" + cell0);
    }

	// Use this for initialization
	void Start () {
        Init();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    // セルが変更になった
    public void OnChangeCell(int ixCell) {
        _ixNow = ixCell;
        // A negative index means no row is selected, so the info panel and the button are hidden.
        if (ixCell < 0) {
            _infStgsBase.SetActive(false);
            _btn.gameObject.SetActive(false);
        } else {
            QuestData data = _table.GetData(ixCell);
            Save.Quest quest = Save.quests[data.qno];
            _infStgs[0].View("胜利次数", "" + quest.suuClr);
            _infStgs[1].View("下一次获得CP", "" + Save.GetPrize(
                Save.QuestInf(quest).cp,
                quest.suuClr
            ));
            // Only the first two info slots are used on this screen.
            _infStgs[2].gameObject.SetActive(false);
            _infStgsBase.SetActive(true);
            // The button reads "开始" for quests in the start state and "重来" otherwise.
            if (quest.sts == Save.QSTS.start) {
                _btn.StartBtn("开始");
            } else {
                _btn.StartBtn("重来");
            }
            _btn.gameObject.SetActive(true);
        }
    }
}
