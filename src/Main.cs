using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Main : Manager, IChangeMenuTgl {

    /// <summary>
    /// Sizes each team's slot array in chrs and the pool size of two of the effect pools; deck
    /// entries at or beyond this index are never placed.
    /// </summary>
    const int MAX_SUU_MEMBER = 10;  //味方/敵の数

    public static Main _instance;

    /// <summary>
    /// These four fields are static, so they keep their values across the scene reload done by
    /// Restart. A _noStg of 0 or more is a stage index in _area, -2 selects a survival run and -3
    /// the current quest round. The end-of-battle code changes _noStg before reloading to choose
    /// the next stage.
    /// </summary>
    public static int _area;
    public static int _noStg;
    public static int _deck;

    /// <summary>
    /// When a normal stage has already been won four or more times, StartStage uses this value as
    /// the enemy level instead of Save.GetBtlLv.
    /// </summary>
    public static int _lv;

    private MODE _mode;

    /// <summary>
    /// Two independent pauses. _cntWait counts down one per frame and _tmWait0 counts down seconds.
    /// Update returns early while either is positive, and it checks the frame counter first. Both
    /// are set only through wait and waitTime, which pass the value through Save's battle
    /// weighting.
    /// </summary>
    private int _cntWait;
    private float _tmWait0;

    [SerializeField] private Image _imgBg;

    [SerializeField] private Inf1 _infArea;
    
    /// <summary>
    /// MAX_SUU_TURN is the default turn cap. A quest round replaces it with its own turn value in
    /// StartStage.
    /// </summary>
    [SerializeField] private Inf1 _infTurn;
    const int MAX_SUU_TURN = 100;
    /// <summary>
    /// MAX_ROW_COUNT is the number of text lines the message panel keeps; PlayMessage drops older
    /// lines beyond it.
    /// </summary>
    const int MAX_ROW_COUNT = 7;
    
    [SerializeField] private Inf1 _inf2;

    [SerializeField] private MenuTgl _menuTgl;

    //3Dワールド
    [SerializeField]
    private Camera
        Camera3D; //Camera object. You might want to use a more interesting camera configuration (such as an orbiting camera)

    [SerializeField]
    private Camera
        Camera2D; //Camera object. You might want to use a more interesting camera configuration (such as an orbiting camera)

    [SerializeField]
    private GameObject _baseGround;  //マスの雛形

    private Mas[][] _mass;  //マス目の配列

    /// <summary>
    /// ViewMass uses index 1 for enemy territory, 0 for player territory and 2 for the lines
    /// between them.
    /// </summary>
    [SerializeField]
    private Material[] _matMass;  //マスの配列

    [SerializeField]
    private GameObject _mark;  //アクティブな味方の印

    /// <summary>
    /// Each element is a Mas[] group that counts as one target choice. Hovering or picking any cell
    /// of a group acts on the whole group. Arrays may end in null entries, and every reader stops
    /// at the first null. The field is null whenever no attack selection is active.
    /// </summary>
    private ArrayList _listAiteMass;  //アクションの標的にしたマスの配列リスト
    private Mas _masEnter;  //マスの上にマウスが重なっているマス
    private bool _isDraggable;  //MonsterをドラッグできるMode
    private bool _isDrag;  //ドラッグ操作中
    /// <summary>
    /// This turns true only when the pointer leaves the cell where the drag began. SelMasUp uses it
    /// to tell a plain click from a real drag.
    /// </summary>
    private bool _isDragTrue;  //ドラッグ操作中に別のマスに移動した
    private Mas _masDrag;  //ドラッグ操作のマウス開始マス
    private Monster _monsDrag;  //ドラッグ操作で引っ張っているMonster
    private Mas _masSeled;  //セルを選択した
    /// <summary>
    /// This keeps the origin cell of a preparation move. _masSeled is then overwritten by the
    /// destination pick, and Ready4 compares the two.
    /// </summary>
    private Mas _masSeled0;  //セルを選択した(選択した順を保持する)

    //ゴミ箱エリア
    [SerializeField] private Gomi _gomi;

    /// <summary>
    /// These are units dropped on the trash area during preparation. InitDeck and RecovDeck skip
    /// them, and InitGomi empties the list when each scene starts.
    /// </summary>
    private ArrayList _restUnits; //戦闘で除外した味方リスト

    //各UI
    [SerializeField] private Canvas _canvas;
    [SerializeField] private Button _btnCenter0;
    [SerializeField] private Button _btnCenter1;
    [SerializeField] private Button _btnCenter2;
    [SerializeField] private Button _btnTop;
    [SerializeField] private Button _btnBottom;
    [SerializeField] private Button _btnItm;
    [SerializeField] private Toggle _tglAuto;
    [SerializeField] private GameObject _menu;
    /// <summary>
    /// This flag is true while a selection is being set up or a modal dialog is open, and it is
    /// exposed through BLockSelMas.
    /// </summary>
    private bool _blockSelMas;

    /// <summary>
    /// Switches the prepared deck to index ix. DeckHanei must run before ClearChrs, because it
    /// reads the current positions from chrs[0] and saves them into the old deck before those units
    /// are destroyed. The elixir handler also calls this with the same index to rebuild the current
    /// deck after healing.
    /// </summary>
    public void OnChgMenuTgl(int ix) {
        ClearReady();
        DeckHanei();
        ClearChrs(0);
        _deck = ix;
        InitDeck(false);
        updateHani();
        StartReady();
    }

    //バトル開始
    [SerializeField] private Text _txtWin0;
    [SerializeField] private Text _txtWin1;

    //標的配列
    private Vector2[] aiteMass;

    //Miniチャーのベース
    [SerializeField] private GameObject _baseMini;

    //チャー設置権利のある奴
    private Chara[][] chrs;  //チャーの配列

    //ステータスの表示エリア
    [SerializeField] private StsBtl _sts0;

    //技の表示エリア
    [SerializeField] private Wazas _wazas;

    /// <summary>
    /// Set by MaxSpd at battle start to twice the fastest speed plus one. It is passed to every
    /// InitZanTime call and is the starting minimum in GetNextChr.
    /// </summary>
    private int maxSpd;  //ゲージの溜まるスピードの最大値
    private int _lvNow;

    private Chara chrNow;  //現在行動中(ターン制)のチャー
    /// <summary>
    /// updateHani sets haniRight to the highest line that holds an enabled enemy, or -1 if none
    /// does, and haniLeft to the lowest line that holds an enabled player unit, or 6 if none does.
    /// Lines up to haniRight are enemy territory, lines from haniLeft on are player territory, and
    /// lines in between are neutral.
    /// </summary>
    private int haniRight; //作戦範囲(右寄りの方)
    private int haniLeft; //作戦範囲(左寄りの方)

    /// <summary>
    /// Counts consecutive passes. Every attack or move resets it to 0, and so does CheckTglAuto.
    /// The turn mode ends the battle when it reaches the number of living units while auto is on.
    /// </summary>
    private int _passTurn; //PASSのターン数
    private int _suuTurn; //作戦の行動したターン数
    private int _maxTurn; //作戦の最大行動ターン (地下アジトは制限されてる時がある)
    /// <summary>
    /// Set when the last stage of an area is won for the first time. The endWin mode shows a
    /// one-off completion dialog and then clears the flag.
    /// </summary>
    private bool _flgComplete; //区域攻略完成フラグ

    private Act kindAct;  //行動の種類
    private int kindWaza;    //技の種類
    /// <summary>
    /// This is the destination cell of a move action, set either by the player's pick in turn_wait2
    /// or by autoMove.
    /// </summary>
    private int _autoToX;
    private int _autoToY;

    /// <summary>
    /// The mode that SelMas switches to on the next cell pick. SelMas puts it back to neutral
    /// afterwards, so only one pick advances the state machine per selection round.
    /// </summary>
    private Main.MODE _turnNext = Main.MODE.neutral;

    private ArrayList messages = new ArrayList();

    /// <summary>
    /// Bundles the arguments for the effect coroutines. StartCoroutine with a method name passes a
    /// single object argument.
    /// </summary>
    private struct ParamAnimEffect {
        public float x;
        public float y;
        public float delay;
        public float time;
        public TokenMgr<Effect> effect;
        public ParamAnimEffect(float x, float y, float delay, float time, TokenMgr<Effect> effect = null) {
            this.x = x;
            this.y = y;
            this.delay = delay;
            this.time = time;
            this.effect = effect;
        }
    }

    private enum Act {
        atk,
        move,
        pass
    }

    /// <summary>
    /// The declaration order matters: code compares _mode with readyEnd and with turn, so every
    /// preparation value must stay before readyEnd and every combat value after turn.
    /// </summary>
    private enum MODE {
        load,
        ready,
        ready1,
        ready2,
        ready3,
        ready4,
        readyEnd,
        turn,
        turn_phase,
        turn_wait,
        turn_wait2,
        turn_waitAtk,
        turn_waitAtk2,
        act,
        act_result,
        endWin,
        endLose,
        end,
        endWait,
        endSurv,
        endQuest,
        neutral
    }

    /// <summary>
    /// Only records the new mode. Nothing runs until the next Update reaches the switch.
    /// </summary>
    private void next(MODE mode) {
        _mode = mode;
    }
    
    private void wait(int cnt) {
        _cntWait = Save.GetWeightBtlInt(cnt);
    }
    
    private void waitTime(float tm) {
        _tmWait0 = Save.GetWeightBtlFloat(tm);
    }

    /// <summary>
    /// Shows one of three headers: survival run number, quest round out of its total, or stage out
    /// of the area's count with the current enemy level.
    /// </summary>
    private void PaintArea() {
        _infArea.gameObject.SetActive(true);
        if(_noStg == -2) {
            _infArea.View(Data.AREA_NM[_area] + "区域", "化险为夷 " + (Save.survNow + 1) + "战");
        } else if(_noStg == -3) {
            Data.QINF qinf = Save.NowQuestInf();
            _infArea.View("挑战No." + qinf.no, "关卡" + (Save.qround + 1) + " / " + qinf.suuRound);
        } else {
            _infArea.View(Data.AREA_NM[_area] + "区域", "关卡" + (_noStg + 1) + " / " + Data.GetSuuStg(_area) + "　LV " + Chara.StrLv(_lvNow));
        }
    }

    /// <summary>
    /// The turn counter stays hidden until the first turn has been counted. It turns red past 90
    /// percent of the limit; with a limit of 100 it is red from turn 91.
    /// </summary>
    private void PaintTurn() {
        if(_suuTurn == 0) {
            _infTurn.gameObject.SetActive(false);
            return;
        }
        _infTurn.gameObject.SetActive(true);
        _infTurn.View("回合 " + _suuTurn, "/ " + _maxTurn);
        _infTurn.SetColor(_suuTurn > _maxTurn * 0.9f ? Color.red : Color.white);
    }

    private void PaintTurnLimit() {
        _infTurn.gameObject.SetActive(true);
        _infTurn.View("回合限制", "" + _maxTurn);
        _infTurn.SetColor(Color.white);
    }

    /// <summary>
    /// Only quests show this panel, with the one constraint the quest defines. A level limit is
    /// stored as a negative jkn and is negated here: a jkn of -12 allows a total Lv of up to 12.
    /// The values turn red when the current placement breaks the rule.
    /// </summary>
    private void PaintInf2CpKei() {
        HideInf2();
        if(_noStg != -3) {
            return;
        }
        Data.QINF qinf = Save.NowQuestInf();
        if(qinf.isJknCost()) {
            int kei1 = qinf.jkn;
            int kei2 = CpKei();
            _inf2.gameObject.SetActive(true);
            _inf2.View("合计CP" + kei2, "/ " + kei1);
            _inf2.SetColor(kei2 > kei1 ? Color.red : Color.white);
        } else if(qinf.isJknLv()) {
            int kei1 = -qinf.jkn;
            int kei2 = LvKei();
            _inf2.gameObject.SetActive(true);
            _inf2.View("合计Lv" + kei2, "/ " + kei1);
            _inf2.SetColor(kei2 > kei1 ? Color.red : Color.white);
        } else if(qinf.isJknOnly()) {
            _inf2.gameObject.SetActive(true);
            _inf2.View("队员种类重复", "");
            _inf2.SetColor(!JknOnly() ? Color.red : Color.white);
        }
    }

    private void HideInf2() {
        _inf2.gameObject.SetActive(false);
    }

    //FIELD変換
    const int ADDITION_NUM = 100;
    const string CURSOR_STR = "_";

    //どんなメッセージ表示をするか自由に作ることが出来ます

    Vector3 GetGroundPos2D(Mas mas) {
        // Converts a cell into 2D-camera coordinates by its grid indices.
        return GetGroundPos2D(mas.PosX, mas.PosY);
    }

    Vector3 GetGroundPos2D(int line, int row) {
        //3d座標をスクリーン座標へ変換
        Vector3 scPos = _mass[line][row].transform.position;
        scPos.z -= 0.5f;
        Vector3 pos2d = WorldTo2DPos(scPos);
        pos2d.z = 2 - row;
        return pos2d;
    }

    /// <summary>
    /// Uses the viewport as the shared space between the two cameras, so a point keeps its place on
    /// screen whatever the projections of Camera3D and Camera2D.
    /// </summary>
    private Vector3 WorldTo2DPos(Vector3 worldPos) {
        //world座標をviewport座標に変換
        Vector3 viewportPos = Camera3D.WorldToViewportPoint(worldPos);
        //viewport座標をworld座標に変換
        return Camera2D.ViewportToWorldPoint(viewportPos);
    }

    /// <summary>
    /// Clones the cell template at (x, y) and keeps the template's z. The clone is activated
    /// because Awake deactivated the template it was copied from.
    /// </summary>
    GameObject AddMas(float x, float y) {
        //フィールドにプレハブを追加
        GameObject tmp = Instantiate(_baseGround);
        Vector3 pos = new Vector3(x, y, _baseGround.transform.position.z);
        tmp.transform.position = pos;
        tmp.SetActive(true);
        return tmp;
    }

    /// <summary>
    /// Moves the rotating marker over the unit's cell in x and y only, keeping the marker's own z.
    /// </summary>
    private void ViewMark(Chara chr) {
        Mas mas = _mass[chr.masX][chr.masY];
        Vector3 pos = _mark.transform.position;
        pos.x = mas.transform.position.x;
        pos.y = mas.transform.position.y;
        _mark.transform.position = pos;
        _mark.SetActive(true);
    }

    private void HideMark() {
        _mark.SetActive(false);
    }

    /// <summary>
    /// Makes the cells of every enabled unit of team type selectable, then arms _turnNext so that
    /// picking one of them advances the mode.
    /// </summary>
    private void StartSelMas(int type, MODE turnNext) {
        _blockSelMas = true;
        int team = type;
        for(int i = 0; i < MAX_SUU_MEMBER; i++) {
            Chara chr = chrs[team][i];
            if(chr == null || !chr.isEnabled()) {
                continue;
            }
            Mas mas = _mass[chr.masX][chr.masY];
            mas.StartSel();
        }
        _turnNext = turnNext;
        _blockSelMas = false;
    }

    private void StartSelArea(int type, MODE turnNext) {
        _blockSelMas = true;
        int line0, line1;
        switch(type) {
            case 0:
                line0 = haniLeft;
                line1 = _mass.Length;
                break;
            case 1:
                line0 = 0;
                line1 = haniRight;
                break;
            case 2:
                line0 = 3;
                line1 = _mass.Length;
                break;
            default:
                line0 = 0;
                line1 = 3;
                break;
        }
        for(int line = line0; line < line1; line++) {
            for(int i = 0; i < _mass[line].Length; i++) {
                Mas mas = _mass[line][i];
                mas.StartSel();
            }
        }
        _turnNext = turnNext;
        _blockSelMas = false;
    }

    private void StartSelMasMove(Chara chr, MODE turnNext) {
        _blockSelMas = true;
        for(int i = chr.masX - 1; i <= chr.masX + 1; i += 2) {
            if(!isHaniPal(i, chr.IsEne())) {
                continue;
            }
            for(int row = 0; row < 3; row++) {
                Chara chr1 = getChrOfPos(i, row);
                if(chr1 != null && chr1.isEnabled()) {
                    continue;
                }
                Mas mas = _mass[i][row];
                mas.StartSel();
            }
        }
        for(int row = 0; row < 3; row++) {
            Chara chr1 = getChrOfPos(chr.masX, row);
            if(chr1 != null && chr1.isEnabled()) {
                continue;
            }
            Mas mas = _mass[chr.masX][row];
            mas.StartSel();
        }
        _turnNext = turnNext;
        _blockSelMas = false;
    }

    /// <summary>
    /// Builds the target groups of the chosen technique with GetAiteMass and makes each cell
    /// selectable. Technique types 1, 2 and 3 also draw row, column or cross guide lines; type 0
    /// draws none.
    /// </summary>
    private void StartSelMasAtk(Chara chr, int ixWaza, MODE turnNext) {
        _blockSelMas = true;
        Data.WazaInf wazaInf = Data.getWazaInf(chr.GetWaza(ixWaza));
        _listAiteMass = GetAiteMass(chr, wazaInf);
        for(int i = 0; i < _listAiteMass.Count; i++) {
            foreach(Mas mas in (Mas[])_listAiteMass[i]) {
                if(mas == null) {
                    break;
                }
                mas.StartSel();
                switch(wazaInf.type) {
                    case 1:
                        mas.StartLines(Mas.LINE_GYOU_1);
                        break;
                    case 2:
                        mas.StartLines(Mas.LINE_RETSU_1);
                        break;
                    case 3:
                        mas.StartLines(Mas.LINE_CROSS);
                        break;
                }
            }
        }
        _turnNext = turnNext;
        _blockSelMas = false;
    }

    /// <summary>
    /// Resolves the picked cell to its whole target group and stores that group as coordinates in
    /// aiteMass. It returns true if at least one enabled unit of either team stands in the group,
    /// and false when the cell belongs to no group or no unit is hit.
    /// </summary>
    private bool SetAiteMass(Mas mas) {
        Mas[] temp = GetAiteMass(mas);
        if(temp == null) {
            return false;
        }
        //デリゲート後にフィールドに配列インスタンスが変わるため一時クローンを作る
        aiteMass = new Vector2[temp.Length];
        // Every slot starts as (-1, -1), so a group that ends in null entries leaves a terminator
        // where the act loops stop.
        for(int i = 0; i < aiteMass.Length; i++) {
            aiteMass[i] = new Vector2(-1, -1);
        }
        bool hit = false;
        for(int i = 0; i < temp.Length; i++) {
            if(temp[i] == null) {
                break;
            }
            aiteMass[i] = new Vector2(temp[i].PosX, temp[i].PosY);
            if(!hit) {
                Chara chr = getChrOfMas(temp[i]);
                if(chr != null && chr.isEnabled()) {
                    hit = true;
                }
            }
        }
        return hit;
    }

    /// <summary>
    /// Returns the first group that contains the cell, or null. A cell that lies in several
    /// overlapping groups always resolves to the earliest one.
    /// </summary>
    private Mas[] GetAiteMass(Mas mas) {
        for(int i = 0; i < _listAiteMass.Count; i++) {
            Mas[] masLine = (Mas[])_listAiteMass[i];
            for(int j = 0; j < masLine.Length; j++) {
                if(masLine[j] == mas) {
                    return masLine;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Clears the group list and switches off the selection and guide-line state on all 18 cells.
    /// Each new selection round starts from here.
    /// </summary>
    private void StopSelMas() {
        _listAiteMass = null;
        for(int i = 0; i < _mass.Length; i++) {
            for(int j = 0; j < _mass[i].Length; j++) {
                Mas mas = _mass[i][j];
                mas.StopSel();
                mas.StopLines();
            }
        }
    }

    /// <summary>
    /// Lights or dims the guide lines of the whole group under the pointer. It does nothing when no
    /// attack selection is active.
    /// </summary>
    private void BrightLines(Mas mas, bool val) {
        if(_listAiteMass != null) {
            Mas[] aiteMass = GetAiteMass(mas);
            if(aiteMass != null) {
                for(int i = 0; i < aiteMass.Length; i++) {
                    if(aiteMass[i] == null) {
                        break;
                    }
                    aiteMass[i].BrightLines(val);
                }
            }
        }
    }

    /// <summary>
    /// Status and technique panels follow the pointer only during preparation; in combat they are
    /// driven by the turn logic instead.
    /// </summary>
    private void ViewStsOfMas(Mas mas) {
        if(_mode > MODE.readyEnd) {
            return;
        }
        Chara chr = getChrOfMas(mas);
        if(chr != null) {
            ViewSts(chr);
            ViewWaza(chr);
        }
    }

    private void HideStsOfMas(Mas mas) {
        if(_mode > MODE.readyEnd) {
            return;
        }
        HideSts();
        HideWaza();
    }

    /// <summary>
    /// On mobile there is no hover, so pointer entry only counts while a drag is in progress.
    /// </summary>
    public void SelMasEnter(Mas mas) {
        if(Util.isMobile() && !IsDrag) {
            return;
        }
        ShowSelMas(mas);
    }

    private void ShowSelMas(Mas mas) {
        mas.StopRotate();
        _masEnter = mas;
        BrightLines(mas, true);
        ViewStsOfMas(mas);
    }

    public void SelMasExit(Mas mas) {
        if(Util.isMobile() && !IsDrag) {
            return;
        }
        HideSelMas(mas);
    }

    /// <summary>
    /// Leaving the cell where a drag began marks the drag as real, so that releasing elsewhere
    /// moves the unit instead of counting as a click.
    /// </summary>
    private void HideSelMas(Mas mas) {
        mas.StartRotate();
        if(IsDragMas(mas) && !IsDragTrue) {
            StartDragTrue();
        }
        _masEnter = null;
        BrightLines(mas, false);
        HideStsOfMas(mas);
    }

    /// <summary>
    /// While dragging is allowed this starts a drag from the cell, and on mobile it also shows the
    /// hover feedback that a mouse would give. Otherwise, on mobile, it hides the feedback of the
    /// previous drag cell. In every case the press itself counts as a cell pick.
    /// </summary>
    public void SelMasDown(Mas mas) {
        if(IsDraggable) {
            StartDrag(mas);
            if(Util.isMobile()) {
                ShowSelMas(mas);
            }
        } else if(Util.isMobile()) {
            HideSelMas(_masDrag);
        }
        SelMas(mas);
    }

    /// <summary>
    /// A release on the start cell before the pointer left it ends the drag without a second pick,
    /// because the press already selected it. Any other release picks the cell under the pointer if
    /// one is known, else the released cell.
    /// </summary>
    public void SelMasUp(Mas mas) {
        if(!IsDrag) {
            return;
        }
        if(IsDragMas(mas) && !IsDragTrue) {
            EndDrag(null);
        } else {
            HideStsOfMas(mas);
            if(_masEnter == null) {
                EndDrag(mas);
            } else {
                EndDrag(_masEnter);
            }
        }
    }

    private bool IsDraggable {
        get {
            return _isDraggable;
        }
        set {
            _isDraggable = value;
        }
    }

    private bool IsDrag {
        get {
            return _isDrag;
        }
    }

    private bool IsDragTrue {
        get {
            return _isDragTrue;
        }
    }

    private void StartDrag(Mas mas) {
        _masDrag = mas;
        _isDrag = true;
    }

    private void StartDragTrue() {
        _isDragTrue = true;
    }

    /// <summary>
    /// The selection flags are cleared before SelMas runs, so the mode change it triggers sees the
    /// drag as finished.
    /// </summary>
    private void EndDrag(Mas mas) {
        _isDrag = false;
        _isDragTrue = false;
        if(mas != null) {
            SelMas(mas);
        }
    }

    private bool IsDragMas(Mas mas) {
        return IsDrag && mas == _masDrag;
    }

    private void StartDragMons(Monster mons) {
        _monsDrag = mons;
    }

    /// <summary>
    /// Removes the ghost monster that follows the pointer during a preparation move. Calling it
    /// when no ghost exists does nothing.
    /// </summary>
    private void EndDragMons() {
        if(_monsDrag != null) {
            _monsDrag.Vanish();
            _monsDrag.DestroyObj();
            _monsDrag = null;
        }
    }

    /// <summary>
    /// Runs each frame from LateUpdate. It converts the mouse position through Camera3D and
    /// WorldTo2DPos, so the ghost stays in the same 2D space as the placed monsters.
    /// </summary>
    private void UpdateDrag() {
        if(_monsDrag != null) {
            Vector3 screenPos = Input.mousePosition;
            Vector3 worldPos = Camera3D.ScreenToWorldPoint(screenPos);
            Vector3 pos2d = WorldTo2DPos(worldPos);
            _monsDrag.X = pos2d.x;
            _monsDrag.Y = pos2d.y;
        }
    }

    /// <summary>
    /// Always goes through _mass so _masSeled is the grid's own instance. It consumes _turnNext
    /// exactly once, so further picks before the next StartSel round change _masSeled without
    /// switching mode.
    /// </summary>
    public void SelMas(Mas mas) {
        _blockSelMas = true;
        Debug.Log("Main#SelMas mode=" + _mode + " (" + mas.PosX + ", " + mas.PosY + ")");
        _masSeled = _mass[mas.PosX][mas.PosY];
        if(_turnNext != MODE.neutral) {
            next(_turnNext);
            _turnNext = MODE.neutral;
        }
        _blockSelMas = false;
    }

    /// <summary>
    /// Hands the trash area this scene's controller and starts an empty rest list.
    /// </summary>
    private void InitGomi() {
        _gomi.Init(this);
        _restUnits = new ArrayList();
    }

    public void SelGomiEnter() {
        if(_mode == MODE.ready3) {
            print("Main#SelGomiEnter");
        }
    }

    public void SelGomiExit() {
    }

    /// <summary>
    /// Only in ready3, when a unit has been lifted by Ready2, does a press on the trash area take
    /// that unit out of the deck for this scene.
    /// </summary>
    public void SelGomiDown() {
        if(_mode == MODE.ready3) {
            print("Main#SelGomiDown");
            RestUnit(getChrOfMas(_masSeled0));
        }
    }

    public void SelGomiUp() {
        if(_mode == MODE.ready3) {
            print("Main#SelGomiUp");
        }
    }

    /// <summary>
    /// Saves the current positions into the deck, destroys the placed units and rebuilds them
    /// without the rested one. InitDeck skips every unit in _restUnits. Animations are skipped so
    /// the remaining units do not pop in again.
    /// </summary>
    private void RestUnit(Chara chr) {
        if(chr == null) {
            return;
        }
        _restUnits.Add(chr);
        DeckHanei();
        ClearChrs(0);
        InitDeck(true);
        updateHani();
    }

    /// <summary>
    /// Places a UI element at an offset from the canvas origin in world units.
    /// </summary>
    private void SetUIPos(Transform tran, float x, float y) {
        tran.position = new Vector3(_canvas.transform.position.x + x, _canvas.transform.position.y + y);
    }

    private void StopBtns() {
        StopBtn(_btnCenter0);
        StopBtn(_btnCenter1);
        StopBtn(_btnCenter2);
        StopBtn(_btnTop);
        StopBtn(_btnBottom);
        StopBtn(_btnItm);
    }

    /// <summary>
    /// Sets the label and shows the button where it already sits, unlike StartBtn, which also moves
    /// it.
    /// </summary>
    private void StartBtnR(Button btn, string str) {
        Text txt = btn.transform.FindChild("Text").GetComponent<Text>();
        txt.text = str;
        btn.gameObject.SetActive(true);
    }

    private void StartBtn(Button btn, string str, float x = 0, float y = 0) {
        Text txt = btn.transform.FindChild("Text").GetComponent<Text>();
        txt.text = str;
        SetUIPos(btn.transform, x, y);
        btn.gameObject.SetActive(true);
    }

    private void StopBtn(Button btn) {
        btn.gameObject.SetActive(false);
    }

    /// <summary>
    /// In the end modes this button reloads the battle scene, with _noStg already set by the end
    /// logic. In the preparation modes it runs CheckReady and either shows the first failed rule or
    /// moves to readyEnd.
    /// </summary>
    public void OnClickRestart() {
        AppSound.playSe(AppSound.SE_ON, 0);
        switch(_mode) {
            case MODE.endWait:
            case MODE.endSurv:
            case MODE.endQuest:
                Restart();
                break;
            case MODE.ready:
            case MODE.ready1:
            case MODE.ready2:
            case MODE.ready3:
            case MODE.ready4:
                string msg = CheckReady();
                if(msg != null) {
                    AlertViewController.Show("NG", msg, null);
                } else {
                    next(MODE.readyEnd);
                }
                break;
        }
    }

    /// <summary>
    /// In preparation it asks to leave the battle, through the survival/quest exit flow where those
    /// apply. In the end modes it leaves for camp or ends the run.
    /// </summary>
    public void OnClickBtn1() {
        AppSound.playSe(AppSound.SE_OFF, 0);
        print("Main#OnClickBtn1 mode=" + _mode);
        switch(_mode) {
            case MODE.ready1:
                if(_noStg == -2) {
                    ConfEndSurvOrQuest(0, false);
                } else if(_noStg == -3) {
                    ConfEndSurvOrQuest(1, false);
                } else {
                    _blockSelMas = true;
                    AlertViewController.Show("确认", "要结束战斗吗？", new AlertViewOptions {
                        cancelButtonTitle = "否",
                        cancelButtonDelegate = () => {
                            _blockSelMas = false;
                        },
                        okButtonTitle = "是",
                        okButtonDelegate = () => {
                            _blockSelMas = false;
                            BackToCamp();
                        }
                    });
                }
                break;
            case MODE.endWait:
                BackToCamp();
                break;
            case MODE.endSurv:
                //化险为夷終了
                ConfEndSurvOrQuest(0, true);
                break;
            case MODE.endQuest:
                //挑战終了
                ConfEndSurvOrQuest(1, true);
                break;
        }
    }

    /// <summary>
    /// Only acts in endWait. endWin has already stepped _noStg to the next stage, so this decrement
    /// replays the stage just cleared. For example, after clearing stage 2 the value is 3, and this
    /// button reloads stage 2.
    /// </summary>
    public void OnClickBtn2() {
        AppSound.playSe(AppSound.SE_ON, 0);
        switch(_mode) {
            case MODE.endWait:
                if(_noStg > 0) {
                    //提升难度
                    _noStg--;
                }
                Save.SaveSceneBattle();
                Restart();
                break;
        }
    }

    /// <summary>
    /// Available in survival preparation while elixirs remain. It heals every deck, not just the
    /// current one, and consumes an elixir only if someone was below max HP. OnChgMenuTgl with the
    /// same index then rebuilds the displayed units with their new HP.
    /// </summary>
    public void OnClickBtnItm() {
        AppSound.playSe(AppSound.SE_ON, 0);
        switch(_mode) {
            case MODE.ready1:
                if(Save.survItm <= 0) {
                    AlertViewController.Show("失败", "带来的灵药已用完", null);
                } else {
                    AlertViewController.Show("使用灵药", "要复活全体队员吗？\n※可使用的灵药剩余：" + Save.survItm, new AlertViewOptions {
                        cancelButtonTitle = "否",
                        cancelButtonDelegate = () => {
                        },
                        okButtonTitle = "是",
                        okButtonDelegate = () => {
                            if(RecovAllDeck()) {
                                Save.survItm--;
                                Save.DecItm(Data.NO_ITM_ELIX); //虎の子
                                Save.SaveDt();
                                OnChgMenuTgl(_deck);
                                AppSound.playSe(AppSound.SE_KENKYUU, 0);
                                AlertViewController.Show("成功", "所有队员都复活了！", null);
                            } else {
                                AlertViewController.Show("失败", "无队员受伤，因此无需使用", null);
                            }
                        }
                    });
                }
                break;
        }
    }

    /// <summary>
    /// Clears the survival progress held in Save and writes it out.
    /// </summary>
    private void EndSurv() {
        Save.survArea = -1;
        Save.survNow = 0;
        Save.SaveDt();
    }

    /// <summary>
    /// Clears the current quest and its round counter in Save and writes them out.
    /// </summary>
    private void EndQuest() {
        Save.qno = -1;
        Save.qround = 0;
        Save.SaveDt();
    }

    /// <summary>
    /// Type 0 is a survival run and type 1 a quest. With no round won yet, confirming ends the run
    /// at once. Otherwise a second dialog offers either to give up, which ends the run and returns
    /// to camp, or to quit the application, leaving the saved progress in place. needBack is true
    /// when called from an end mode, so cancelling returns to endWin to show the buttons again.
    /// </summary>
    private void ConfEndSurvOrQuest(int type, bool needBack) {
        string nmBtl = type == 0 ? "化险为夷" : "挑战";
        AlertViewController.Show("确认", nmBtl + "确定中断并结束吗？", new AlertViewOptions {
            cancelButtonTitle = "否",
            cancelButtonDelegate = () => {
                _blockSelMas = false;
                //挑战終了の場合しか到達しない
                if(needBack) {
                    next(MODE.endWin);
                }
            },
            okButtonTitle = "是",
            okButtonDelegate = () => {
                if(type == 1) {
                    if(Save.qround <= 0) {
                        _blockSelMas = false;
                        EndQuest();
                        BackToCamp();
                        return;
                    }
                } else {
                    if(Save.survNow <= 0) {
                        _blockSelMas = false;
                        EndSurv();
                        BackToCamp();
                        return;
                    }
                }
                AlertViewController.Show("确认", "中断：退出游戏，下次重进游戏时" + nmBtl + "重启\n结束：" + nmBtl + "弃权并返回队员管理", new AlertViewOptions {
                    cancelButtonTitle = "结束",
                    cancelButtonDelegate = () => {
                        _blockSelMas = false;
                        if(type == 1) {
                            EndQuest();
                        } else {
                            EndSurv();
                        }
                        BackToCamp();
                    },
                    okButtonTitle = "中断",
                    okButtonDelegate = () => {
                        Application.Quit();
                    }
                });
            }
        });
    }

    /// <summary>
    /// Switching auto on during combat tears down the manual input UI. The next turn_wait or
    /// turn_waitAtk frame then lets CheckTglAuto choose the action. The setting is persisted either
    /// way.
    /// </summary>
    public void OnChgTglAuto() {
        if(_tglAuto.isOn && _mode >= MODE.turn) {
            ManualOk();
        }
        Save.FlgAuto = _tglAuto.isOn;
    }

    private void ViewMenu() {
        _menu.SetActive(true);
    }

    private void HideMenu() {
        _menu.SetActive(false);
    }

    /// <summary>
    /// A one-turn automatic action for the current unit; the toggle state is left as it is.
    /// </summary>
    public void OnMenuAuto() {
        ManualOk();
        AutoAct(chrNow);
        AutoActOk(0);
    }

    /// <summary>
    /// Starts the act mode with a pass, which increments _passTurn.
    /// </summary>
    public void OnMenuPass() {
        ManualOk();
        kindAct = Act.pass;
        AutoActOk(0);
    }

    /// <summary>
    /// Escaping sets every player unit to 0 HP. When the turn mode runs next, only enemies can act
    /// and no player side remains, so the battle resolves as a loss.
    /// </summary>
    public void OnMenuQuit() {
        _blockSelMas = true;
        AlertViewController.Show("逃走", "将判定您为败北，确定要逃走吗？", new AlertViewOptions {
            cancelButtonTitle = "否",
            cancelButtonDelegate = () => {
                _blockSelMas = false;
            },
            okButtonTitle = "是",
            okButtonDelegate = () => {
                _blockSelMas = false;
                ManualOk();
                EscapeAll(0);
                HideSts();
                HideMark();
                next(MODE.turn);
                wait(20);
            }
        });
    }
    

    /// <summary>
    /// Read from outside this class to ignore cell input while this flag is set.
    /// </summary>
    public bool BLockSelMas {
        get {
            return _blockSelMas;
        }
    }

    //ステータス関連
    void ViewSts(Chara chr) {
        // In combat the cost field is always hidden. In preparation it is shown only for quests
        // with a CP limit, where the player needs each unit's cost to stay within it.
        _sts0.View(chr);
        if(_mode > MODE.readyEnd) {
            _sts0.HideCost();
            return;
        }
        //疲れるならCP表示
        if(_noStg == -3 && Save.NowQuestInf().isJknCost()) {
            _sts0.ViewCost(chr.getStsCost());
        }
    }

    void HideSts() {
        _sts0.Hide();
    }

    void ViewWaza(Chara chr) {
        _wazas.View(chr, null);
    }

    void HideWaza() {
        _wazas.Hide();
    }

    /// <summary>
    /// The technique toggles decide the mode. An active toggle switches to attack targeting for
    /// that technique, and none active switches back to move selection. Both clear the previous
    /// selection first.
    /// </summary>
    public void OnChgWaza(int ix) {
        StopSelMas();
        if(_wazas.IsOn(ix)) {
            StartSelMasAtk(chrNow, ix, MODE.turn_waitAtk2);
            next(MODE.turn_waitAtk);
        } else {
            StartSelMasMove(chrNow, MODE.turn_wait2);
            next(MODE.turn_wait);
        }
    }

    /// <summary>
    /// Type 0 affects only players, 1 only enemies and any other value both teams. Disabled units
    /// are left alone.
    /// </summary>
    void ActiveSts(bool active, int type = 2) {
        int teamBgn, teamEnd;
        switch(type) {
            case 0:
                teamBgn = teamEnd = 0;
                break;
            case 1:
                teamBgn = teamEnd = 1;
                break;
            default:
                teamBgn = 0;
                teamEnd = 1;
                break;
        }
        for(int team = teamBgn; team <= teamEnd; team++) {
            int suu = chrs[team].Length;
            for(int i = 0; i < suu; i++) {
                Chara chr = chrs[team][i];
                if(chr == null || !chr.isEnabled()) {
                    continue;
                }
                if(active) {
                    chr.mini.ViewHp();
                    chr.mini.ViewLv();
                } else {
                    chr.mini.HideHp();
                    chr.mini.HideLv();
                }
            }
        }
    }

    void ViewTarget(int masX, int masY) {
        Mas mas = _mass[masX][masY];
        mas.StartTarget();
    }

    void HideTarget(int masX, int masY) {
        Mas mas = _mass[masX][masY];
        mas.StopTarget();
    }

    /// <summary>
    /// Shows the floating damage number on the unit's mini status, starting after delay.
    /// </summary>
    void AnimDmg(Chara chr, int val, float delay, float time) {
        Num num = chr.mini.getNum();
        num.gameObject.SetActive(true);
        num.Init("" + val);
        num.Anim(delay, time);
    }

    void AnimLvup(Chara chr, float delay, float time) {
        AnmLvup lvup = chr.mini.getLvup();
        lvup.gameObject.SetActive(true);
        lvup.Init("LVUP!!");
        lvup.Anim(delay, time);
    }

    /// <summary>
    /// Applies the battle weighting to delay and duration, then runs the coroutine. The string
    /// overload below does not weight its values, so its callers weight them first.
    /// </summary>
    void StartAnimEffect(TokenMgr<Effect> effect, float x, float y, float delay, float time) {
        delay = Save.GetWeightBtlFloat(delay);
        time = Save.GetWeightBtlFloat(time);
        ParamAnimEffect prm = new ParamAnimEffect(x, y, delay, time, effect);
        StartCoroutine("CoroutineAnimEffect", prm);
    }

    /// <summary>
    /// Waits, spawns the effect from the given pool, waits again and removes it.
    /// </summary>
    IEnumerator CoroutineAnimEffect(ParamAnimEffect param) {
        yield return new WaitForSeconds(param.delay);
        Effect ef = Effect.Add(param.effect, param.x, param.y);
        yield return new WaitForSeconds(param.time);
        ef.Vanish();
    }

    void StartAnimEffect(string nmCoroutine, float x, float y, float delay, float time) {
        ParamAnimEffect prm = new ParamAnimEffect(x, y, delay, time);
        StartCoroutine(nmCoroutine, prm);
    }

    void AnimEffectAtk(float x, float y, float delay, float time) {
        //helper
        delay = Save.GetWeightBtlFloat(delay);
        time = Save.GetWeightBtlFloat(time);
        StartAnimEffect("CoroutineAnimEffectAtk", x, y, delay, time);
    }

    IEnumerator CoroutineAnimEffectAtk(ParamAnimEffect param) {
        yield return new WaitForSeconds(param.delay);
        Effect ef = Effect.AddAtk(param.x, param.y);
        yield return new WaitForSeconds(param.time);
        ef.Vanish();
    }

    /// <summary>
    /// Starts the ailment once the hit animation lands. The lambda reads the chrNow field when it
    /// runs, not when it is scheduled, so the ailment is credited to whoever is acting at that
    /// moment.
    /// </summary>
    void WaitStartSick(Chara chr, Data.SICK sick, float delay) {
        delay = Save.GetWeightBtlFloat(delay);
        if(delay > 0) {
            StartCoroutine(DelayProc(delay, () => {
                chr.SickStart(sick, chrNow);
            }));
        } else {
            chr.SickStart(sick, chrNow);
        }
    }

    IEnumerator DelayProc(float waitTime, System.Action action) {
        yield return new WaitForSeconds(waitTime);
        action();
    }

    // Use this for initialization
    void Awake() {
        System.GC.Collect(); // 前のシーンでの未破棄をここで破棄
        //ゴミの削除
        _baseGround.SetActive(false);
        //UIの初期化
        HideMenu();
        _menuTgl.gameObject.SetActive(false);
        _tglAuto.gameObject.SetActive(false);

        Debug.Log("Main#Awake area=" + _area);
        // Quests take their background from the quest's map, and everything else from the area.
        // The image then fades in from alpha 0 to 1 over 0.5 s through UpdateChgBg.
        if(_noStg == -3) {
            _imgBg.sprite = Data.BgSpr(Data.AREA_BG[Save.NowQuestInf().map]);
        } else {
            _imgBg.sprite = Data.BgSpr(Data.AREA_BG[_area]);
        }
        iTween.ValueTo(_imgBg.gameObject, iTween.Hash("time", 0.5f, "from", 0f, "to", 1f, "onupdate", "UpdateChgBg", "onupdatetarget", gameObject));
    }

    private void FadeOut(string lisComp) {
        iTween.ValueTo(_imgBg.gameObject, iTween.Hash("time", 0.5f, "from", 1f, "to", 0f, "onupdate", "UpdateChgBg", "onupdatetarget", gameObject, "oncomplete", lisComp, "oncompletetarget", gameObject));
    }

    /// <summary>
    /// iTween calls this by name on each update step to set the background's alpha.
    /// </summary>
    private void UpdateChgBg(float val) {
        Color col = _imgBg.color;
        col.a = val;
        _imgBg.color = col;
    }

    /// <summary>
    /// Creates the effect pools, spins the turn marker in a loop and holds the state machine in
    /// load until Init has built the stage.
    /// </summary>
    void Start() {
        Data.InitCamera(_canvas);
        Effect.parentAtk = new TokenMgr<Effect>("EffectAtk", MAX_SUU_MEMBER);
        Effect.parentFire = new TokenMgr<Effect>("EffectFire", MAX_SUU_MEMBER);
        Effect.parentBaku = new TokenMgr<Effect>("EffectBaku", 2);
        MsgInit();
        InitGomi();
        _mark.SetActive(false);
        iTween.RotateTo(_mark, iTween.Hash("z", 180, "time", 0.5, "easeType", "linear", "loopType", "loop"));
        next(MODE.load);
        StartCoroutine(Init());
    }

    /// <summary>
    /// Data and the save state must be loaded before StartStage reads decks, stages and quests. The
    /// short wait comes before the first battle objects are placed.
    /// </summary>
    IEnumerator Init() {
        Data.Load();
        Save.Init();
        Init0();
        Save.LoadGameConfig();
        Save.LoadSceneBattle();
        yield return new WaitForSeconds(0.2f);
        StartStage();
        _tglAuto.isOn = Save.FlgAuto;
        _tglAuto.gameObject.SetActive(true);
        _sts0.Init();
        _wazas.Init();
    }

    void StartStage() {
        // Builds a 6×3 grid with lines on x from -3 to 2 and rows on y 1, 0 and -1. Cell (0,0)
        // sits at (-3,1) and cell (5,2) at (2,-1). Cell (3,1) is the template object itself,
        // reactivated, rather than a clone.
        _mass = new Mas[6][];
        float x = -3;
        for(int i = 0; i < _mass.Length; i++) {
            _mass[i] = new Mas[3];
            float y = 1;
            for(int j = 0; j < _mass[i].Length; j++) {
                if(i == 3 && j == 1) {
                    _mass[i][j] = _baseGround.GetComponent<Mas>();
                    _baseGround.SetActive(true);
                } else {
                    _mass[i][j] = AddMas(x, y).GetComponent<Mas>();
                }
                Vector3 pos = GetGroundPos2D(i, j);
                _mass[i][j].X = pos.x;
                _mass[i][j].Y = pos.y;
                _mass[i][j].Init(this, i, j);
                y--;
            }
            x++;
        }

        _baseMini.SetActive(false);
        chrs = new Chara[2][];
        InitDeck(false);

        // Default cap first; the quest branch below overrides it.
        _maxTurn = MAX_SUU_TURN;

        chrs[1] = new Chara[MAX_SUU_MEMBER];
        if(_noStg == -2) {
            // Survival runs always use level 4 enemies, and quests use the round's level.
            _lvNow = 4;
        } else if(_noStg == -3) {
            _lvNow = Save.NowQuestRound().lv;
        } else {
            if(Save.areas[_area][_noStg].suuWin >= 4) {
                _lvNow = _lv; //修得レベル以上にはしない
            } else {
                _lvNow = Save.GetBtlLv(_area, _noStg);
            }
        }
        // Sorts every eligible character into three cost tiers: cost up to 230 goes to tier 2, up
        // to 310 to tier 1 and anything higher to tier 0. A cost of 250 lands in tier 1. Eligible
        // means any character for kei -1, the fire element for -2, or otherwise the matching
        // lineage.
        if(_noStg == -2) {
            //化险为夷
            int kei = Data.AREA2KEI[_area];
            int[][] plts = new int[3][];
            int suuKoma;
            switch(kei) {
                case -1: // 地下Ａジト
                    suuKoma = Data.getSuuChr();
                    break;
                case -2: // 火属性
                    suuKoma = 6;
                    break;
                default:
                    suuKoma = Data.SuuKei(kei);
                    break;
            }
            plts[0] = new int[suuKoma];
            plts[1] = new int[suuKoma];
            plts[2] = new int[suuKoma];
            int[] suus = new int[3];
            for(int i = 0; i < Data.getSuuChr(); i++) {
                Data.ChrInf inf = Data.getChrInf0(i);
                if(kei == -1 || (int)inf.Keitou == kei) {

                } else if(kei == -2 && inf.zoku == Data.ZOKU.fire) {

                } else {
                    continue;
                }
                int tri = 0;
                if(inf.cost <= 230) {
                    tri = 2;
                } else if(inf.cost <= 310) {
                    tri = 1;
                }
                plts[tri][suus[tri]++] = inf.ixPal;
            }
            Util.shuffle(plts[0], suus[0]);
            Util.shuffle(plts[1], suus[1]);
            Util.shuffle(plts[2], suus[2]);
            int[] posPlt = new int[3];
            // Nine enemies are drawn with a shuffled order of three of each tier, walking through
            // each tier's shuffled list and starting over when it runs out. An empty tier leaves
            // its slot null. Slot i goes to line i/3 and row i%3, so slot 4 stands at (1,1).
            int maxTeki = 9;
            int[] triByoudous = new int[] { 0, 1, 2, 0, 1, 2, 0, 1, 2 };
            Util.shuffle(triByoudous, 0);
            for(int i = 0; i < maxTeki; i++) {
                int tri = triByoudous[i];
                int ixsPlt = posPlt[tri]++;
                if(ixsPlt >= suus[tri]) {
                    if(suus[tri] <= 0) {
                        continue;
                    }
                    posPlt[tri] = 0;
                    ixsPlt = 0;
                }
                chrs[1][i] = new Chara();
                chrs[1][i].Init(plts[tri][ixsPlt], _lvNow, 0, -1, -1, 0);
                AddMons(chrs[1][i], true, i / 3, i % 3);
            }
        } else if(_noStg == -3) {
            //討伐クエ
            Data.QROUND qround = Save.NowQuestRound();
            _maxTurn = qround.turn;
            int[][] enemies = qround.Enes();
            int ixn = 0;
            for(int i = 0; i < 3; i++) {
                if(i >= enemies.Length) {
                    continue;
                }
                for(int j = 0; j < enemies[i].Length; j++) {
                    if(enemies[i][j] < 0) {
                        continue;
                    }
                    chrs[1][ixn] = new Chara();
                    chrs[1][ixn].Init(enemies[i][j], _lvNow, 0, -1, -1, qround.boss);
                    chrs[1][ixn].Log(null);
                    AddMons(chrs[1][ixn], true, 2 - i, j);
                    ixn++;
                }
            }
        } else {
            //通常ダンジョン
            int[] posRows = new int[3] { 0, 1, 2 };
            int ixm = 0;
            for(int px = 2; px >= 0; px--) {
                Data.StgInf inf = Data.GetStgInf(_area, _noStg);
                Util.shuffle(posRows, 0);
                int[] enes = inf.EnesOfRow(px);
                for(int py = 0; py < enes.Length; py++) {
                    chrs[1][ixm] = new Chara();
                    chrs[1][ixm].Init(enes[py], _lvNow, 0, -1, -1, 0);
                    AddMons(chrs[1][ixm], true, px, posRows[py]);
                    ixm++;
                }
            }
        }
        // Fronts are computed once all units are placed. Quests then switch off cells according to
        // their field shapes and animate the enemy side's switched-off cells into rest.
        updateHani();
        if(_noStg == -3) {
            Data.QROUND qround = Save.NowQuestRound();
            SetArea(0, qround.field[0]);
            SetArea(1, qround.field[1]);
            StartRest(1, 0.5f);
            //前後衛移動
            ViewMass();
        }
        PaintInf2CpKei();
        StartReady();
        waitTime(0.5f);
        _passTurn = 0;
        _suuTurn = 0;
        PaintTurn();
        if(_noStg == -3) {
            PaintTurnLimit();
        }

        // The deck switcher appears only with more than one deck, and decks without members are
        // shown disabled.
        int suuDk = Save.decks.Length;
        if(suuDk > 1) {
            _menuTgl.SetHead("切换队伍");
            for(int i = 0; i < suuDk; i++) {
                bool enabled = Save.GetSuuOfDeck(i) > 0;
                _menuTgl.AddTgl("队伍" + (i + 1), i == _deck, enabled);
            }
            _menuTgl.SetListener(this);
        } else {
            _menuTgl.gameObject.SetActive(false);
        }
    }

    void InitDeck(bool skipAnim) {
        chrs[0] = new Chara[MAX_SUU_MEMBER];
        int[][] poss = new int[][]{
            new int[]{3,0},new int[]{3,1},new int[]{3,2},
            new int[]{4,0},new int[]{4,1},new int[]{4,2},
            new int[]{5,0},new int[]{5,1},new int[]{5,2}
        };
        int[] deck = Save.decks[_deck];
        for(int i = 0; i < deck.Length && i < MAX_SUU_MEMBER; i++) {
            if(deck[i] < 0 || deck[i] >= Save.MAX_STOCK) {
                continue;
            }
            Chara tmp = Save.pals[deck[i]];
            if(tmp == null) {
                continue;
            }
            if(_restUnits.IndexOf(tmp) >= 0) {
                continue;
            }
            if(_noStg >= 0) {
                tmp.InitHp();
                tmp.InitCp();
            }
            if(tmp.hp <= 0) {
                continue;
            }
            tmp.ixPal = deck[i];
            chrs[0][i] = tmp;
            AddMons(chrs[0][i], false, poss[i][0], poss[i][1], skipAnim);
        }
    }

    /// <summary>
    /// Tries every deck and reports whether any unit at all was healed.
    /// </summary>
    bool RecovAllDeck() {
        bool ret = false;
        int suu = Save.decks.Length;
        for(int i = 0; i < suu; i++) {
            if(RecovDeck(i)) {
                ret = true;
            }
        }
        return ret;
    }

    /// <summary>
    /// Only units below max HP count as healed; they get full HP and fresh CP. Rested units and
    /// invalid slots are skipped, as in InitDeck.
    /// </summary>
    bool RecovDeck(int noDeck) {
        bool ret = false;
        int[] deck = Save.decks[noDeck];
        for(int i = 0; i < deck.Length && i < MAX_SUU_MEMBER; i++) {
            if(deck[i] < 0 || deck[i] >= Save.MAX_STOCK) {
                continue;
            }
            Chara tmp = Save.pals[deck[i]];
            if(tmp == null) {
                continue;
            }
            if(_restUnits.IndexOf(tmp) >= 0) {
                continue;
            }
            if(tmp.hp >= tmp.getStsMhp()) {
                continue;
            }
            tmp.InitHp();
            ret = true;
            tmp.InitCp();
        }
        return ret;
    }

    /// <summary>
    /// Loads the monster prefab on every call and positions the new monster on the cell's 2D ground
    /// point.
    /// </summary>
    Monster GetNewMons(int kind, bool isEne, int line, int row) {
        GameObject prefabObj = Resources.Load("Prefabs/Monster") as GameObject;
        GameObject monsObj = Instantiate(prefabObj, default(Vector3), Quaternion.identity);
        Monster mons = monsObj.GetComponent<Monster>();
        mons.Init(kind, isEne, GetGroundPos2D(line, row));
        return mons;
    }

    /// <summary>
    /// Sets the unit's team (1 for enemies) and cell, creates its mini status panel under the
    /// template's parent, spawns its monster and links both to the Chara. Unless skipAnim is set,
    /// the monster pops in from a flattened, stretched scale over 0.5 s.
    /// </summary>
    void AddMons(Chara chr, bool isEne, int line, int row, bool skipAnim = false) {
        int kind = chr.kind;
        chr.InitBtl(isEne ? 1 : 0, line, row);
        GameObject tmpMini = Instantiate(_baseMini);
        tmpMini.SetActive(true);
        MiniSts minis = tmpMini.GetComponent<MiniSts>();
        //ミニSTS初期化ここから
        //upd(bug) https://forum.unity.com/threads/ui-panel-is-stretching-after-instantiating-as-sibling.378954/
        Vector3 tmp0 = minis.transform.localScale;
        // The panel's scale and rect values are read before SetParent and put back after it.
        Vector2 tmp1 = minis.CachedRectTransform.sizeDelta;
        Vector2 tmp2 = minis.CachedRectTransform.offsetMin;
        Vector2 tmp3 = minis.CachedRectTransform.offsetMax;
        minis.transform.SetParent(_baseMini.transform.parent);
        minis.transform.localScale = tmp0;
        minis.CachedRectTransform.sizeDelta = tmp1;
        minis.CachedRectTransform.offsetMin = tmp2;
        minis.CachedRectTransform.offsetMax = tmp3;
        Monster monsNew = GetNewMons(kind, isEne, line, row);
        if(!skipAnim) {
            iTween.ScaleFrom(monsNew.gameObject, iTween.Hash("time", 0.5f, "x", 0f, "y", 10f));
        }
        chr.mons = monsNew;
        chr.mini = minis;
        chr.ReposMini();
        chr.ViewMini();
    }

    /// <summary>
    /// Destroys the monster and panel of each enabled unit in the group and empties its slot.
    /// Disabled units keep their slot and objects.
    /// </summary>
    void ClearChrs(int group) {
        int suu = chrs[group].Length;
        for(int i = 0; i < suu; i++) {
            Chara chr = chrs[group][i];
            if(chr == null || !chr.isEnabled()) {
                continue;
            }
            Destroy(chr.mons.gameObject);
            Destroy(chr.mini.gameObject);
            chrs[group][i] = null;
        }
    }

    /// <summary>
    /// Returns the message of the first failed rule, or null when the placement is valid. The order
    /// is at least one unit on an active cell, then the CP limit, the level limit and distinct
    /// kinds. The last three apply only to quests that define them.
    /// </summary>
    string CheckReady() {
        if(!CheckReadyMas()) {
            return "请在有效位置安排1名以上";
        }
        if(!CheckReadyJknCp()) {
            return "参战队员的合计CP请控制在限制内";
        }
        if(!CheckReadyJknLv()) {
            return "参战队员的合计Lv请控制在限制内";
        }
        if(!JknOnly()) {
            return "同种类的只能派遣1名参战";
        }
        return null;
    }

    bool CheckReadyJknCp() {
        if(_noStg != -3) {
            return true;
        }
        Data.QINF inf = Save.NowQuestInf();
        if(!inf.isJknCost()) {
            return true;
        }
        return CpKei() <= inf.jkn;
    }

    /// <summary>
    /// Sums the cost of the player units standing on active cells; units on switched-off cells are
    /// not counted.
    /// </summary>
    private int CpKei() {
        int cpKei = 0;
        int sz = chrs[0].Length;
        for(int i = 0; i < sz; i++) {
            Chara chr = chrs[0][i];
            if(chr != null && chr.isEnabled()) {
                Mas mas = _mass[chr.masX][chr.masY];
                if(mas.Active) {
                    cpKei += chr.getStsCost();
                }
            }
        }
        return cpKei;
    }

    /// <summary>
    /// The limit is stored negated, so the total must not exceed -jkn.
    /// </summary>
    bool CheckReadyJknLv() {
        if(_noStg != -3) {
            return true;
        }
        Data.QINF inf = Save.NowQuestInf();
        if(!inf.isJknLv()) {
            return true;
        }
        return LvKei() <= -inf.jkn;
    }

    /// <summary>
    /// Sums the levels of the player units standing on active cells.
    /// </summary>
    private int LvKei() {
        int lvKei = 0;
        int sz = chrs[0].Length;
        for(int i = 0; i < sz; i++) {
            Chara chr = chrs[0][i];
            if(chr != null && chr.isEnabled()) {
                Mas mas = _mass[chr.masX][chr.masY];
                if(mas.Active) {
                    lvKei += chr.lv;
                }
            }
        }
        return lvKei;
    }

    /// <summary>
    /// Compares every pair of player units on active cells and fails on the first pair of the same
    /// kind.
    /// </summary>
    bool JknOnly() {
        if(_noStg != -3) {
            return true;
        }
        Data.QINF inf = Save.NowQuestInf();
        if(!inf.isJknOnly()) {
            return true;
        }
        int sz = chrs[0].Length;
        for(int i = 0; i < sz; i++) {
            Chara chr = chrs[0][i];
            if(chr != null && chr.isEnabled()) {
                Mas mas = _mass[chr.masX][chr.masY];
                if(!mas.Active) {
                    continue;
                }
                for(int j = i + 1; j < sz; j++) {
                    Chara chr1 = chrs[0][j];
                    if(chr1 != null && chr1.isEnabled()) {
                        Mas mas1 = _mass[chr1.masX][chr1.masY];
                        if(!mas1.Active) {
                            continue;
                        }
                        if(chr.kind == chr1.kind) {
                            return false;
                        }
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Passes as soon as one enabled player unit stands on an active cell.
    /// </summary>
    bool CheckReadyMas() {
        int sz = chrs[0].Length;
        for(int i = 0; i < sz; i++) {
            Chara chr = chrs[0][i];
            if(chr != null && chr.isEnabled()) {
                Mas mas = _mass[chr.masX][chr.masY];
                if(mas.Active) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Sets up the preparation screen: music, the start, end and (in survival with elixirs) item
    /// buttons, mini status, header and deck switcher. It then enters ready, whose Update step
    /// offers the unit cells.
    /// </summary>
    void StartReady() {
        if(AppSound.instance != null) {
            AppSound.instance.StartBgm(AppSound.instance.BGM_READY_BTL);
        }
        StartBtnR(_btnTop, "战斗开始");
        StartBtnR(_btnBottom, "结束");
        if(_noStg == -2 && Save.survItm > 0) {
            StartBtnR(_btnItm, "灵药");
        }
        ActiveSts(true, 2);
        PaintArea();

        SetMessage("使用药品的" + Chara.GetStrWithColor("蓝方军", false) + "队员可以更改位置\n\n");
        _menuTgl.gameObject.SetActive(true);
        next(MODE.ready);
    }

    void Ready2() {
        StopSelMas();
        _masSeled0 = _masSeled;
        Chara chr = getChrOfMas(_masSeled0);
        Debug.Log("Main#Ready2 chr=" + chr + " masSeled=" + (_masSeled == _masSeled0));
        chr.mons.Alpha = 0.5f;
        Monster tmpMons = GetNewMons(chr.kind, chr.IsEne(), chr.masX, chr.masY);
        tmpMons.SetOrder(0);
        tmpMons.transform.rotation = chr.mons.transform.rotation;
        StartDragMons(tmpMons);
        IsDraggable = false;
        StartSelArea(2, MODE.ready4);
        next(MODE.ready3);
        AppSound.playSe(AppSound.SE_ON, 0);
    }

    /// <summary>
    /// Picking the origin cell again cancels the move. Otherwise the unit moves to the picked cell,
    /// and any unit already there moves to the origin. For example, dropping A from (4,1) onto
    /// (3,0) where B stands puts A on (3,0) and B on (4,1).
    /// </summary>
    void Ready4() {
        StopSelMas();
        Chara chr = getChrOfMas(_masSeled0);
        Debug.Log("Main#Ready4 chr=" + chr + " masSeled=" + (_masSeled == _masSeled0));
        if(chr != null) {
            chr.mons.Alpha = 1;
        }
        EndDragMons();
        if(_masSeled == _masSeled0) {
            AppSound.playSe(AppSound.SE_OFF, 0);
            next(MODE.ready);
            return;
        }
        HideStsOfMas(null);
        AppSound.playSe(AppSound.SE_BEHAVE, 0);
        //移動
        Chara chr1 = getChrOfMas(_masSeled);
        moveChr(chr, _masSeled.PosX, _masSeled.PosY);
        chr.ReposMini(GetGroundPos2D(_masSeled));
        if(chr1 != null) {
            moveChr(chr1, _masSeled0.PosX, _masSeled0.PosY);
            chr1.ReposMini(GetGroundPos2D(_masSeled0));
        }
        wait(30);
        next(MODE.ready);
    }

    /// <summary>
    /// Tears down the preparation UI and counts each placed unit's participation. It then saves
    /// positions into the deck and rebuilds the units without animation, so chrs[0] matches the
    /// saved deck before combat begins.
    /// </summary>
    void EndReady() {
        ClearReady();
        //技ウインドウの位置を変化させる
        _wazas.KoteiHeight(true);
        _wazas.Interactable(true);

        //戦歴の出場更新
        for(int i = 0; i < chrs[0].Length; i++) {
            Chara chr = chrs[0][i];
            if(chr == null || !chr.isEnabled()) {
                continue;
            }
            Save.IncSuuReki(chr.kind, 1);
        }
        DeckHanei();
        HideInf2();
        ClearChrs(0);
        InitDeck(true);

        //戦闘準備
        maxSpd = MaxSpd();
        bool hasHosei = false;
        for(int i = 0; i < chrs.Length; i++) {
            for(int j = 0; j < chrs[i].Length; j++) {
                Chara chr = chrs[i][j];
                if(chr == null || !chr.isEnabled()) {
                    continue;
                }
                chr.InitZanTime(maxSpd);
                if(chr.hosei > 0) {
                    hasHosei = true;
                }
            }
        }
        Save.SaveSceneBattle();
        next(MODE.turn);
        if(AppSound.instance != null) {
            AppSound.instance.StartBgm(hasHosei ? AppSound.instance.BGM_MAIN2 : AppSound.instance.BGM_MAIN);
        }
        // Quest units on switched-off cells leave the battle here, then the player side's inactive
        // cells animate into rest. Their participation was already counted above.
        if(_noStg == -3) {
            //自軍避退
            RestChrs(0);
            updateHani();
            StartRest(0, 0.5f);
            waitTime(0.5f);
        }
    }

    /// <summary>
    /// Ends every preparation interaction: selections, marker, buttons, mini status and deck
    /// switcher. The message panel is reset.
    /// </summary>
    void ClearReady() {
        StopSelMas();
        HideMark();
        StopBtns();
        updateHani();
        MsgInit();
        ActiveSts(false, 2);
        _menuTgl.gameObject.SetActive(false);
    }

    /// <summary>
    /// When auto is on, the unit waiting for input acts automatically at once. The pass counter is
    /// reset, so an auto pass here does not count toward the all-pass draw.
    /// </summary>
    void CheckTglAuto() {
        if(_tglAuto.isOn) {
            AutoAct(chrNow);
            AutoActOk(0);
            _passTurn = 0;
        }
    }

    /// <summary>
    /// The HP change takes effect at once, and the visuals begin 0.4 s after delay. It always
    /// returns 0.8, the time the caller adds to its running delay.
    /// </summary>
    private float DmgHp(Chara chr, int dmg, float delay) {
        chr.mons.AnimDmg(0.4f + delay, 0.4f);
        AnimDmg(chr, dmg, 0.4f + delay, 0.8f);
        int tmp = chr.hp;
        chr.addHp(-dmg);
        chr.AnimHp(tmp, chr.hp, 0.4f + delay, 0.8f);
        return 0.8f;
    }

    /// <summary>
    /// Ends the ailment, queues its end message and sound at delay, and returns the 0.2 s the
    /// caller adds to its running delay.
    /// </summary>
    private float KaijoSick(Chara chr, Data.SICK sick, float delay) {
        chr.SickStop(sick);
        SetMessage("" + chr.getStsNmWithColor() + "  <b>" + Data.SICK_MSG_END[(int)sick] + "</b>", delay);
        AppSound.playSe(AppSound.SE_KAIJO, delay);
        return 0.2f;
    }

    /// <summary>
    /// Records the defeat with code 2 for an enemy and 3 for a player unit, and moves the unit off
    /// the board with masX -1 so position lookups no longer find it by cell. It returns 0.5 for the
    /// caller's delay.
    /// </summary>
    private float DieChr(Chara chr, float delay) {
        SetMessage(chr.getStsNmWithColor() + " 被打倒了", delay);
        Save.IncSuuReki(chr.kind, (chr.IsEne() ? 2 : 3));
        updateHani();
        chr.masX = -1;
        chr.mons.AnimDie(delay, 0.6f);
        return 0.5f;
    }

    private void ConfBack() {
        if(Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape)) {
            _blockSelMas = true;
            AlertViewController.Show("确认", "要退出游戏吗？", new AlertViewOptions {
                cancelButtonTitle = "否",
                cancelButtonDelegate = () => {
                    _blockSelMas = false;
                },
                okButtonTitle = "是",
                okButtonDelegate = () => {
                    Application.Quit();
                }
            });
        }
    }

    void Update() {
        MsgUpdate();
        // On Android the back key hands over to ConfEnd unless isConfEnd is set, and the frame
        // does no battle work.
        if(!isConfEnd && Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape)) {
            ConfEnd();
            return;
        }
        Save.MsgIfErr();
        // While a pause is running the mode is not advanced, so a value set by wait or waitTime
        // holds off the next step.
        if(_cntWait > 0) {
            _cntWait--;
            return;
        }
        if(_tmWait0 > 0) {
            _tmWait0 -= Time.deltaTime;
            return;
        }
        float delay = 0;
        switch(_mode) {
            case MODE.load:
                //アニメーション開始まで
                break;
            // Offers the cells of the player units, enables dragging and the fixed-height,
            // non-interactive technique panel, then idles in ready1 until a pick moves it to
            // ready2.
            case MODE.ready:
                //スプシに記載されている味方の登場
                StartSelMas(0, MODE.ready2);
                _wazas.KoteiHeight(false);
                _wazas.Interactable(false);
                IsDraggable = true;
                next(MODE.ready1);
                break;
            case MODE.ready1:
                //味方の戦闘準備中
                break;
            case MODE.ready2:
                //味方の戦闘準備中 選択後待機
                Ready2();
                break;
            case MODE.ready3:
                //味方の戦闘準備中 待機
                break;
            case MODE.ready4:
                //味方の戦闘準備中 待機
                Ready4();
                break;
            case MODE.readyEnd:
                //バトル開始
                EndReady();
                break;
            case MODE.turn:
                //次の動作チャーをゲージから選択
                chrNow = GetNextChr();
                if(getSuuZan(!chrNow.IsEne()) == 0) {
                    SetMessage(Chara.GetStrWithColor((chrNow.IsEne() ? "RED" : "BLUE") + "军", chrNow.IsEne()) + "的胜利！");
                    if(AppSound.instance != null) {
                        AppSound.instance.StopBgm();
                    }
                    // A survival win advances the streak up to Data.MAX_SURV and updates the area
                    // record. It pays SURV_CP_MAX when the streak beats the best already paid,
                    // otherwise SURV_CP_MIN. With a record of 3 and a paid best of 3, the fourth
                    // win pays the maximum. The mode is parked in neutral until the dialogs are
                    // confirmed.
                    if(_noStg == -2) {
                        if(!chrNow.IsEne()) {
                            AppSound.playSe(AppSound.ME_WIN, 0);
                            string extMsg = null;
                            if(Save.survNow < Data.MAX_SURV) {
                                Save.survNow++;
                            }
                            bool isHi = false;
                            string survNowMsg;
                            if(Save.survNow > Save.survs[_area]) {
                                Save.survs[_area] = Save.survNow;
                                survNowMsg = Save.StrRen(Save.survNow) + "（更新记录）";
                                Save.flgs[2 + _area] = true;
                                isHi = true;
                            } else {
                                survNowMsg = Save.StrRen(Save.survNow) + "です";
                                if(Save.survNow < Save.survs[_area]) {
                                    survNowMsg += "\n※最高记录：" + Save.StrRen(Save.survs[_area]);
                                } else {
                                    survNowMsg += "\n※平齐最高记录";
                                }
                            }
                            string subj1;
                            if(Save.survNow > Save.survSumis[_area]) {
                                Save.survSumis[_area] = Save.survNow;
                                Save.Capital += Data.SURV_CP_MAX;
                                extMsg = Data.SURV_CP_MAX + "CP到手！";
                                subj1 = "更新记录报酬";
                                if(!isHi) {
                                    extMsg += "\n※这并非最高记录，因未能更新记录";
                                }
                            } else {
                                Save.Capital += Data.SURV_CP_MIN;
                                extMsg = Data.SURV_CP_MIN + "CP到手";
                                subj1 = "连胜报酬";
                            }
                            Save.SaveDt();
                            next(MODE.neutral);
                            AlertViewController.Show("胜利！", survNowMsg, new AlertViewOptions {
                                cancelButtonTitle = null,
                                okButtonTitle = "OK",
                                okButtonDelegate = () => {
                                    if(extMsg != null) {
                                        AppSound.playSe(AppSound.SE_HAKKEN, 0);
                                        AlertViewController.Show(subj1, extMsg, new AlertViewOptions {
                                            cancelButtonTitle = null,
                                            okButtonTitle = "OK",
                                            okButtonDelegate = () => {
                                                next(MODE.endWin);
                                            }
                                        });
                                    } else {
                                        next(MODE.endWin);
                                    }
                                }
                            });
                        } else {
                            EndSurv();
                            next(MODE.endLose);
                        }
                    } else if(_noStg == -3) {
                        // A quest win advances the round. Reaching the round count pays the prize,
                        // which depends on how often the quest was cleared, and marks the quest
                        // won.
                        if(!chrNow.IsEne()) {
                            AppSound.playSe(AppSound.ME_WIN, 0);
                            string extMsg = null;
                            Data.QINF qinf = Save.NowQuestInf();
                            string qMsg = "挑战『" + qinf.nm + "』关卡" + (Save.qround + 1) + "获得了胜利";
                            int suuRound = qinf.suuRound;
                            if(Save.qround < suuRound) {
                                Save.qround++;
                            }
                            if(Save.qround >= suuRound) {
                                qMsg += "\n出色地通关了！";
                                //cf)Reki#IncPotAfterQuest
                                int prize = Save.GetPrize(qinf.cp, Save.NowQuest().suuClr);
                                qMsg += "\n报酬 " + prize + " CP到手";
                                Save.Capital += prize;
                                Save.WinQuest(Save.qno);
                            }
                            Save.SaveDt();
                            next(MODE.neutral);
                            AlertViewController.Show("胜利！", qMsg, new AlertViewOptions {
                                cancelButtonTitle = null,
                                okButtonTitle = "OK",
                                okButtonDelegate = () => {
                                    next(MODE.endWin);
                                }
                            });
                        } else {
                            EndQuest();
                            next(MODE.endLose);
                        }
                    } else {
                        // A normal win pays the stage prize and counts the win up to 9999. The
                        // else-if chain grants at most one extra reward. All of its branches
                        // require a first clear except an item of type 0, which is granted on
                        // every win. A first clear of an area's last stage also sets _flgComplete
                        // and adds a stock slot.
                        if(!chrNow.IsEne()) {
                            AppSound.playSe(AppSound.ME_WIN, 0);
                            //勝利
                            int prize = Save.GetDbgPrize(_area, _noStg);
                            SetMessage(prize + " CP 到手了");
                            Save.Capital += prize;
                            if(Save.areas[_area][_noStg].suuWin < 9999) {
                                Save.areas[_area][_noStg].suuWin++;
                            }
                            Sprite spr = null;
                            float himg = 0;
                            Data.StgInf inf = Data.GetStgInf(_area, _noStg);
                            string extMsg = null;
                            bool first = Save.areas[_area][_noStg].suuWin == 1;
                            if(inf.Area >= 0 && first) {
                                Save.activeAreas[inf.Area] = true;
                                extMsg = Data.AREA_NM[inf.Area] + "区域已解锁";
                                spr = Data.BgSpr(Data.AREA_BG[inf.Area]);
                                himg = 100;
                            } else if(inf.Deck && first) {
                                int ixDeck = Save.IncDeck();
                                extMsg = "队伍" + ixDeck + "已追加！";
                            } else if(inf.Cp > 0 && first) {
                                Save.Capital += inf.Cp;
                                extMsg = "发现了财宝！ (" + inf.Cp + " CP)";
                                spr = Data.GetSprItm("kinkai_02");
                            } else if(inf.Itm != 0) {
                                int ixItm = Save.IxItm(inf.Itm);
                                Data.ItmInf itmInf = Data.getItmInf(ixItm);
                                spr = Data.GetSprItm(itmInf.img);
                                if(itmInf.type == 0) {
                                    Save.IncItm(ixItm);
                                    extMsg = "道具：" + itmInf.nm + "被发现了！";
                                } else if(first) {
                                    Save.IncItm(ixItm);
                                    extMsg = "道具：" + itmInf.nm + "被发现了！";
                                    extMsg += "\n※" + Data.KEITOU_NAME[Data.GetIxKeiByItm(inf.Itm)] + "系可以进行研究了。\n请查看图鉴。";
                                }
                            } else if(inf.Mons >= 0 && first) {
                                //ソロモン
                                Save.RekiChara reki = Save.GetRekiChr(inf.Mons);
                                reki.asrt = 1; //アシストモード可
                                Save.SetRekiChr(inf.Mons, reki);
                                Data.ChrInf chrInf = Data.getChrInf(inf.Mons);
                                extMsg = chrInf.nm + "可以进行召唤了！";
                                spr = Monster.GetSprMons(chrInf.img);
                            } else if(inf.SuuStock > 0 && first) {
                                Save.SuuStock += inf.SuuStock;
                                extMsg = "队员空位增加了" + inf.SuuStock + "个！";
                                if(inf.SuuStock == 1 && Save.SuuStockCanAdd < 5) {
                                    Save.SuuStockCanAdd++;
                                }
                            }
                            if(extMsg != null) {
                                SetMessage(extMsg);
                            }
                            _flgComplete = false;
                            Save.MakeSuuStgClr();
                            if(Save.areas[_area][_noStg].suuWin == 1 && _noStg == Data.GetSuuStg(_area) - 1) {
                                //最終面クリア後の増員処理
                                _flgComplete = true;
                                Save.SuuStock++;
                            }
                            Save.SaveDt();
                            next(MODE.neutral);
                            AlertViewController.Show("胜利！", prize + " CP到手了", new AlertViewOptions {
                                cancelButtonTitle = null,
                                okButtonTitle = "OK",
                                okButtonDelegate = () => {
                                    if(extMsg != null) {
                                        AppSound.playSe(AppSound.SE_HAKKEN, 0);
                                        AlertViewController.Show("追加报酬", extMsg, new AlertViewOptions {
                                            spr = spr,
                                            himg = himg,
                                            cancelButtonTitle = null,
                                            okButtonTitle = "OK",
                                            okButtonDelegate = () => {
                                                next(MODE.endWin);
                                            }
                                        });
                                    } else {
                                        next(MODE.endWin);
                                    }
                                }
                            });
                        } else {
                            //敗北
                            Save.areas[_area][_noStg].suuLose++;
                            Save.SaveDt();
                            next(MODE.endLose);
                        }
                    }
                    // Applies to every outcome above; dialogs that parked the mode in neutral
                    // resume from their OK handlers.
                    waitTime(1);
                } else {
                    string msgEnd;
                    if(_noStg == -2) {
                        msgEnd = "化险为夷结束";
                    } else if(_noStg == -3) {
                        msgEnd = "挑战失败";
                    } else {
                        msgEnd = "平局";
                    }
                    // The counter rises once per unit turn, not per round. With a limit of 100,
                    // the 101st turn ends the battle as a draw.
                    _suuTurn++;
                    if(_suuTurn > _maxTurn) {
                        //最大ターン超え
                        Save.SaveDt();
                        SetMessage(_maxTurn + "回合内未能分出胜负，因此" + msgEnd + " ");
                        if(AppSound.instance != null) {
                            AppSound.instance.StopBgm();
                        }
                        waitTime(1);
                        next(MODE.end);
                    } else {
                        PaintTurn();
                        // With auto on, once as many passes have happened in a row as there are
                        // living units, the battle ends as a draw.
                        if(_tglAuto.isOn && _passTurn >= GetSuuZan()) {
                            //既にチームの隊員全員がPASSした
                            Save.SaveDt();
                            SetMessage("由于全体队员自动PASS，" + msgEnd + "です");
                            if(AppSound.instance != null) {
                                AppSound.instance.StopBgm();
                            }
                            waitTime(1);
                            next(MODE.end);
                        } else {
                            //アクティブな味方をマーク
                            ViewMark(chrNow);
                            // Dims the acting unit's team, then restores the acting unit, so it
                            // stands out from its teammates.
                            DarkAllChr(chrNow.IsEne() ? 1 : 0);
                            BrightChr(chrNow);
                            ViewSts(chrNow);
                            //演出
                            delay = 0;
                            // Each active ailment either ends (SickUpdate true) or takes effect.
                            // Fire deals 3 plus the inflicting unit's level, so a level 2
                            // inflictor deals 5. Poison deals 2, and other ailments only add 0.5
                            // s. The loop stops once the unit is defeated, so no further ailments
                            // run on it.
                            int suu = Data.SICK_SUU;
                            for(int i = 0; i < suu; i++) {
                                if(chrNow.SickTurn(i) <= 0) {
                                    continue;
                                }
                                Data.SICK sick = Data.Ix2Sick(i);
                                if(chrNow.SickUpdate(i)) {
                                    delay += KaijoSick(chrNow, sick, delay);
                                } else {
                                    SetMessage(chrNow.getStsNmWithColor() + " <b>" + Data.SICK_MSG_UPD[i] + "</b>", delay);
                                    switch(sick) {
                                        case Data.SICK.fire:
                                            AppSound.playSe(AppSound.SE_ATTACK, 0);
                                            Debug.Log("Main sick.fire aite=" + chrNow.SickAite(i).getStsNm() + " LV=" + chrNow.SickAite(i).lv);
                                            int dmg = 3 + chrNow.SickAite(i).lv;
                                            delay += DmgHp(chrNow, dmg, delay);
                                            break;
                                        default:
                                            AppSound.playSe(AppSound.SE_SICK, 0);
                                            delay += 0.5f;
                                            break;
                                        case Data.SICK.doku:
                                            AppSound.playSe(AppSound.SE_ATTACK, 0);
                                            delay += DmgHp(chrNow, 2, delay);
                                            break;
                                    }
                                    if(!chrNow.isEnabled()) {
                                        break;
                                    }
                                }
                            }
                            if(!chrNow.isEnabled()) {
                                AppSound.playSe(AppSound.SE_ERASE, delay);
                                delay += DieChr(chrNow, delay);
                            }

                            waitTime(delay);
                            next(MODE.turn_phase);
                        }
                    }
                }
                break;
            // A defeated or frozen unit loses its turn. A unit with the wind ailment gains no CP.
            // Enemies, and players while auto is on, act at once. Otherwise move selection, the
            // technique panel and the menu are shown, and input is awaited.
            case MODE.turn_phase:
                //動けるなら味方の入力待機 / 敵は動作を決める
                if(!chrNow.isEnabled() || chrNow.IsSick(Data.SICK.ice)) { //凍りは行動不能
                    chrNow.mini.HideHp();
                    EndTurn();
                } else {
                    if(!chrNow.IsSick(Data.SICK.wind)) { //風邪かは行動不能
                        chrNow.incCp();
                        ViewSts(chrNow);
                    }
                    ActiveSts(true, 2);
                    if(_tglAuto.isOn || chrNow.IsEne()) {
                        AutoAct(chrNow);
                        AutoActOk(0.5f);
                    } else {
                        StartSelMasMove(chrNow, MODE.turn_wait2);
                        if(!chrNow.IsEne()) {
                            ViewWaza(chrNow);
                        }
                        ViewMenu();
                        next(MODE.turn_wait);
                    }
                }
                break;
            case MODE.turn_wait:
                //選択待機
                CheckTglAuto();
                break;
            // Reached when a move cell was picked; the destination is taken from _masSeled before
            // acting.
            case MODE.turn_wait2:
                //移動選択後の待機
                StopSelMas();
                _autoToX = _masSeled.PosX;
                _autoToY = _masSeled.PosY;
                kindAct = Act.move;
                AutoActOk(0);
                break;
            case MODE.turn_waitAtk:
                CheckTglAuto();
                break;
            // Runs after a target pick. Too little MP, or a group without any unit, reopens
            // targeting after the alert. Otherwise SetAiteMass has already filled aiteMass and the
            // attack goes ahead.
            case MODE.turn_waitAtk2:
                kindWaza = chrNow.GetWaza(_wazas.GetNowWaza());
                if(Data.getWazaInf(kindWaza).mp > chrNow.cp) {
                    _blockSelMas = true;
                    AlertViewController.Show("MP不足", "由于MP不足，现在无法使用本技能", new AlertViewOptions {
                        cancelButtonTitle = null,
                        okButtonTitle = "OK",
                        okButtonDelegate = () => {
                            _blockSelMas = false;
                            StartSelMasAtk(chrNow, _wazas.GetNowWaza(), MODE.turn_waitAtk2);
                        }
                    });
                    next(MODE.turn_waitAtk);
                    return;
                }
                // 技の対象となるマスが無い場合の処理
                if(!SetAiteMass(_masSeled)) {
                    _blockSelMas = true;
                    AlertViewController.Show("没有目标", "选择范围内没有敌人", new AlertViewOptions {
                        cancelButtonTitle = null,
                        okButtonTitle = "OK",
                        okButtonDelegate = () => {
                            _blockSelMas = false;
                            StartSelMasAtk(chrNow, _wazas.GetNowWaza(), MODE.turn_waitAtk2);
                        }
                    });
                    next(MODE.turn_waitAtk);
                } else {
                    StopSelMas();
                    kindAct = Act.atk;
                    AutoActOk(0);
                }
                break;
            case MODE.act:
                HideSts();
                ManualOk();
                delay = 0;
                switch(kindAct) {
                    case Act.atk:
                        // 攻撃
                        _passTurn = 0;
                        float delayAnimAtk = 0;
                        delay = 1.5f;
                        Data.WazaInf wazaInf = Data.getWazaInf(kindWaza);
                        if(AppSound.instance != null) {
                            switch(wazaInf.type) {
                                default:
                                    AppSound.playSe(AppSound.SE_ATTACK, 0);
                                    break;
                                case 3: // MosesTornado
                                    {
                                        float x, y;
                                        if(chrNow.IsEne()) {
                                            //ムーセルト領域幅対象
                                            x = (_mass[haniLeft][1].X + _mass[5][1].X) / 2;
                                            y = (_mass[haniLeft][1].Y + _mass[5][1].Y) / 2;
                                        } else {
                                            //パル側領域幅対象
                                            x = (_mass[0][1].X + _mass[haniRight][1].X) / 2;
                                            y = (_mass[0][1].Y + _mass[haniRight][1].Y) / 2;
                                        }
                                        if(Save.AriAnmWaza) {
                                            StartAnimEffect(Effect.parentBaku, x, y, 0, 3.5f);
                                            delayAnimAtk = 2; //最初の爆発まで待機
                                            delay += delayAnimAtk;
                                        }
                                        AppSound.playSe(AppSound.SE_FIRE, 0);
                                        break;
                                    }
                            }
                        }
                        // The cost is paid before the hits are resolved, so the CP shown in the
                        // status panel already reflects it.
                        chrNow.addCp(-wazaInf.mp);
                        SetMessage("" + chrNow.getStsNmWithColor() + " 使用 <b>" + wazaInf.nm + "</b>", 0.4f);
                        chrNow.mons.AnimAct(0, 0.4f);
                        // Each target is staggered by 0.1 s after the effect delay, and the list
                        // stops at the first (-1, -1) entry. Empty cells still get the target
                        // marker and hit effect.
                        for(int i = 0; i < aiteMass.Length; i++) {
                            float delayAi = delayAnimAtk + i * 0.1f;
                            int line = (int)aiteMass[i].x;
                            if(line < 0) {
                                break;
                            }
                            int row = (int)aiteMass[i].y;
                            Mas mas = _mass[line][row];
                            ViewTarget(line, row);
                            if(Save.AriAnmWaza) {
                                AnimEffectAtk(mas.X, mas.Y, 0.2f + delayAi, 0.5f);
                            }
                            delay += 0.1f;
                            Chara chr = getChrOfPos(line, row);
                            if(chr == null) {
                                continue;
                            }
                            //ダメージ処理
                            int dmg = getDamage(chrNow, wazaInf, chr);
                            DmgHp(chr, dmg, delayAi);
                            // A hit unit gains CP in proportion to the share of max HP it lost,
                            // rounded down. With 50 max HP, 20 max CP and 10 damage it gains 4 CP.
                            float rateDmg = (float)dmg / chr.getStsMhp();
                            chr.addCp(Mathf.FloorToInt(chr.getStsMcp() * rateDmg));
                            //ステータス異常
                            if(chr.isEnabled() && wazaInf.zoku != 0) {
                                Data.SICK kindSick = Data.Zoku2Sick(wazaInf.zoku);
                                int ixKindSick = (int)kindSick;
                                if(kindSick != 0 && dmg > 0 && UnityEngine.Random.Range(0, 100) <= Data.SICK_PER[ixKindSick]) {
                                    //yami plnt
                                    bool mukou = (kindSick == Data.SICK.yami && chr.getStsDef(true) <= 0) ||
                                        (kindSick == Data.SICK.plnt && chr.getStsSpd(true) <= 0);
                                    if(!mukou) {
                                        //遅延
                                        WaitStartSick(chr, kindSick, delayAi);
                                        //表示
                                        SetMessage("　" + chr.getStsNmWithColor() + " は <b>" + Data.SICK_MSG_START[ixKindSick] + "</b>", delay);
                                        AppSound.playSe(AppSound.SE_SICK_START, delayAi);
                                        //溺れは即CPクリア
                                        if(kindSick == Data.SICK.water) {
                                            chr.cp = 0;
                                        }
                                        //植物なら ターンを即時とる
                                        if(kindSick == Data.SICK.plnt) {
                                            chr.InitZanTime(maxSpd);
                                        }
                                    }
                                }
                                // An element that inflicts one ailment can also cure another,
                                // given by Data.KaijoSick; the cure adds its time to the wait.
                                Data.SICK kindKaijo = Data.KaijoSick(kindSick);
                                if(kindKaijo != 0 && chr.IsSick(kindKaijo)) {
                                    delay += KaijoSick(chr, kindKaijo, delayAi);
                                }
                            }
                            delay += 0.1f;
                        }
                        waitTime(delay);
                        break;
                    case Act.move:
                        // 移動
                        _passTurn = 0;
                        moveChr(chrNow, _autoToX, _autoToY);
                        SetMessage("" + chrNow.getStsNmWithColor() + " 进行移动", 0);
                        ViewMark(chrNow);
                        wait(50);
                        break;
                    default:
                        // PASS
                        _passTurn++;
                        SetMessage("" + chrNow.getStsNmWithColor() + " 跳过", 0);
                        wait(20);
                        break;
                }
                next(MODE.act_result);
                break;
            // Looks targets up with type 2, so units defeated by this attack are still found. Each
            // defeat awards experience unless the quest has a level limit or the attacker is at
            // its level cap (GetExpNext below 0). A survivor with the water ailment loses that
            // ailment after the hit.
            case MODE.act_result:
                HideMark();
                switch(kindAct) {
                    case Act.atk:
                        delay = 0.1f;
                        bool soundIsDie = false;
                        for(int i = 0; i < aiteMass.Length; i++) {
                            int line = (int)aiteMass[i].x;
                            if(line < 0) {
                                break;
                            }
                            int row = (int)aiteMass[i].y;
                            Mas mas = _mass[line][row];
                            HideTarget(line, row);
                            Chara chr = getChrOfPos(line, row, 2);
                            if(chr == null) {
                                continue;
                            }
                            if(!chr.isEnabled()) {
                                //やられた
                                DieChr(chr, 0);
                                delay = 0.7f;
                                if(_noStg != -3 || !Save.NowQuestInf().isJknLv()) {
                                    if(chrNow.GetExpNext() >= 0) {
                                        int exp = GetExp(chrNow, chr);
                                        chrNow.ex += exp;
                                        SetMessage("" + chrNow.getStsNmWithColor() + " " + exp + "EXP到手");
                                    }
                                }
                                soundIsDie = true;
                            } else if(chr.IsSick(Data.SICK.water)) {
                                chr.SickStop(Data.SICK.water);
                            }
                            //HP表示消去
                            chr.mini.HideHp();
                        }
                        waitTime(delay);
                        if(soundIsDie) {
                            AppSound.playSe(AppSound.SE_ERASE, 0);
                        }
                        break;
                    case Act.move:
                        //味方移動後の演出
                        chrNow.ReposMini(chrNow.posMonsNext);
                        break;
                }
                EndTurn();
                break;
            case MODE.endWin:
                //勝利後の選択待ち
                if(_noStg == -2) {
                    StartBtnR(_btnCenter0, "下一关");
                    StartBtnR(_btnCenter1, "结束");
                    next(MODE.endSurv);
                } else if(_noStg == -3) {
                    if(Save.qno >= 0) {
                        StartBtnR(_btnCenter0, "下一关");
                        StartBtnR(_btnCenter1, "结束");
                        next(MODE.endQuest);
                    } else {
                        StartBtnR(_btnCenter1, "结束");
                        next(MODE.endWait);
                    }
                } else {
                    // Shows the area completion dialog once, clears the flag and parks in neutral.
                    // The OK handler re-enters endWin, which then shows the normal buttons.
                    if(_flgComplete) {
                        //クリア報酬
                        _flgComplete = false;
                        string extMsg = Data.AREA_NM[_area] + "恭喜您通关！";
                        extMsg += "\n作为奖励，再增加1个队员空位";
                        if(Data.AREA2KEI[_area] != -1) {
                            extMsg += "\n已解锁化险为夷";
                        }
                        AlertViewController.Show("区域 lv1 通关", extMsg, new AlertViewOptions {
                            cancelButtonTitle = null,
                            okButtonTitle = "OK",
                            okButtonDelegate = () => {
                                next(MODE.endWin);
                            }
                        });
                        next(MODE.neutral);
                        return;
                    }
                    // The next-stage button reloads with _noStg already raised by one. On a stage
                    // won before, a replay button is offered as well, and OnClickBtn2 lowers the
                    // index back. On the last stage the index is raised only when that replay
                    // button is shown.
                    int maxStg = Data.GetSuuStg(_area) - 1;
                    if(_noStg < maxStg) {
                        if(Save.areas[_area][_noStg].suuWin > 1) {
                            //既にクリアしているので回数稼ぎOK
                            StartBtnR(_btnCenter2, "提升难度");
                        }
                        _noStg++;
                        Save.SaveSceneBattle();
                        StartBtnR(_btnCenter0, "下一关");
                        StartBtnR(_btnCenter1, "结束");
                    } else {
                        if(Save.areas[_area][_noStg].suuWin > 1) {
                            //既にクリアしているので回数稼ぎOK
                            StartBtnR(_btnCenter2, "提升难度");
                            _noStg++;
                        }
                        StartBtnR(_btnCenter1, "结束");
                    }
                    next(MODE.endWait);
                }
                break;
            // Survival and quest progress is cleared on any loss or draw, and only leaving
            // remains. Normal stages offer a retry with the same _noStg.
            case MODE.endLose:
            case MODE.end:
                //敗北後の選択待ち
                if(_noStg < 0) {
                    EndSurv();
                    EndQuest();
                    StartBtnR(_btnCenter1, "结束");
                } else {
                    StartBtnR(_btnCenter0, "再挑战");
                    StartBtnR(_btnCenter1, "结束");
                }
                next(MODE.endWait);
                break;
        }
    }

    /// <summary>
    /// Levels are gained while experience covers the next step, up to level 4. Each level adds 0.3
    /// s to the animation offset and 20 frames to the wait; two levels give a 60-frame wait. The
    /// unit then gets a fresh countdown and the state machine returns to turn.
    /// </summary>
    void EndTurn() {
        int oldLv = chrNow.lv;
        float delayAnim = 0;
        int retWait = 20;
        while(chrNow.lv < 4 && chrNow.ex >= chrNow.GetExpNext()) {
            chrNow.ex -= chrNow.GetExpNext();
            chrNow.lv++;
            AnimLvup(chrNow, delayAnim, 0.7f);
            delayAnim += 0.3f;
            retWait += 20;
        }
        if(chrNow.lv > oldLv) {
            AppSound.playSe(AppSound.SE_LVUP, 0);
            SetMessage("" + chrNow.getStsNmWithColor() + " 已升到 " + chrNow.StrLv() + " 级了！", delayAnim);
            chrNow.ViewMini();
            wait(retWait);
        }
        //zanTime設定
        chrNow.InitZanTime(maxSpd);
        //次ターンへ移行
        next(MODE.turn);
    }

    /// <summary>
    /// If the mode is still ready3 at the end of the frame, a press that did not start a drag picks
    /// the origin cell, which Ready4 treats as a cancel. A press that SelMas already handled this
    /// frame has moved the mode on to ready4, so this case no longer matches.
    /// </summary>
    void LateUpdate() {
        UpdateDrag();
        switch(_mode) {
            case MODE.ready3:
                if(Input.GetMouseButtonDown(0) && !IsDrag) {
                    if(Util.isMobile()) {
                        HideSelMas(_masDrag);
                    }
                    SelMas(_masSeled0);
                }
                break;
        }
    }

    public void Restart() {
        StopBtns();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Battle");
    }

    private void BackToCamp() {
        //もどる
        UnityEngine.SceneManagement.SceneManager.LoadScene("camp");
    }

    /// <summary>
    /// Experience is the target's level times 100 divided by the attacker's level, plus 3 for each
    /// max HP point above 15. A level 3 target with 20 max HP hit by a level 2 attacker gives 150 +
    /// 15 = 165. The division is integer.
    /// </summary>
    int GetExp(Chara chr, Chara aite) {
        if(chr.GetExpNext() < 0) {
            return 0;
        }
        int ret = aite.lv * 100 / chr.lv;
        Data.ChrInf inf = Data.getChrInf(aite.kind);
        int mhpBonus = (inf.mhp - 15) * 3;
        if(mhpBonus > 0) {
            //mhp15超えボーナス
            ret += mhpBonus;
        }
        Debug.Log("Main#GetExp MHP=" + inf.mhp + " bonus=" + mhpBonus + " ret=" + ret);
        return ret;
    }

    /// <summary>
    /// Only living units are dimmed or brightened, through the monster's alpha.
    /// </summary>
    void SetBrightnessChr(Chara chr, float val) {
        if(chr == null || !chr.isEnabled()) {
            return;
        }
        chr.mons.Alpha = val;
    }

    /// <summary>
    /// Type 0 touches only the players, 1 only the enemies, and 2 both teams.
    /// </summary>
    void SetBrightnessAllChr(float val, int type = 2) {
        for(int i = 0; i < chrs.Length; i++) {
            if(type == 0 && i == 1 || type == 1 && i == 0) {
                continue;
            }
            for(int j = 0; j < MAX_SUU_MEMBER; j++) {
                Chara chr = chrs[i][j];
                SetBrightnessChr(chr, val);
            }
        }
    }

    void DarkAllChr(int type) {
        SetBrightnessAllChr(0.3f, type);
    }

    void BrightAllChr() {
        SetBrightnessAllChr(1f);
    }

    void BrightChr(Chara chr) {
        SetBrightnessChr(chr, 1f);
    }

    /// <summary>
    /// Any living unit whose countdown is already at or below 0 acts first, in slot order with
    /// players first. Otherwise the smallest countdown wins, ties going to the earlier slot, and it
    /// is subtracted from every living unit. Countdowns of 7, 4 and 9 pick the second unit and
    /// leave 3, 0 and 5.
    /// </summary>
    Chara GetNextChr() {
        //前のターンにガラ空き宣言されてないか確認
        for(int i = 0; i < chrs.Length; i++) {
            for(int j = 0; j < MAX_SUU_MEMBER; j++) {
                Chara chr = chrs[i][j];
                if(chr == null) {
                    continue;
                }
                if(!chr.isEnabled()) {
                    continue;
                }
                if(chr.zanTime <= 0) {
                    return chr;
                }
            }
        }
        //ガラ空き宣言は続かないので
        int minTime = maxSpd;
        Chara retChr = null;
        for(int i = 0; i < chrs.Length; i++) {
            for(int j = 0; j < MAX_SUU_MEMBER; j++) {
                Chara chr = chrs[i][j];
                if(chr == null) {
                    continue;
                }
                if(!chr.isEnabled()) {
                    continue;
                }
                if(chr.zanTime < minTime) {
                    minTime = chr.zanTime;
                    retChr = chr;
                }
            }
        }
        for(int i = 0; i < chrs.Length; i++) {
            for(int j = 0; j < MAX_SUU_MEMBER; j++) {
                Chara chr = chrs[i][j];
                if(chr == null) {
                    continue;
                }
                if(!chr.isEnabled()) {
                    continue;
                }
                chr.zanTime -= minTime;
            }
        }
        Debug.Log("Main#GetNextChr minChr=" + retChr);
        return retChr;
    }

    /// <summary>
    /// Returns twice the highest current speed among living units plus one; a fastest speed of 12
    /// gives 25.
    /// </summary>
    int MaxSpd() {
        int maxSpd = 0;
        for(int i = 0; i < chrs.Length; i++) {
            for(int j = 0; j < MAX_SUU_MEMBER; j++) {
                Chara chr = chrs[i][j];
                if(chr == null || !chr.isEnabled()) {
                    continue;
                }
                int spd = chr.getStsSpd(true);
                if(spd > maxSpd) {
                    maxSpd = spd;
                }
            }
        }
        return maxSpd * 2 + 1;
    }

    int[] getWazaMasX_back(Chara chr, Data.WazaInf inf) {
        int range = inf.dist;
        int range2 = 0;
        if(chr.IsEne()) {
            return new int[] { chr.masX + range, chr.masX + range + range2 };
        }
        return new[] { chr.masX - range - range2, chr.masX - range };
    }

    int getWazaMasX(Chara chr, Data.WazaInf inf) {
        int range = inf.dist;
        return chr.masX + (chr.IsEne() ? range : -range);
    }

    /// <summary>
    /// Type 1 lists row 0 of every line from the aimed line to the far edge. Type 3 lists all three
    /// rows of every line in the opposing territory. Any other type lists the three cells of the
    /// aimed line. The caller substitutes the row it needs for type 1.
    /// </summary>
    Vector2[] getWazaMass(Chara chr, Data.WazaInf inf) {
        ArrayList list = new ArrayList();
        int range = inf.dist;
        int masX = chr.masX + (chr.IsEne() ? range : -range);
        switch(inf.type) {
            case 1://gyo
                if(chr.IsEne()) {
                    for(int i = masX; i < 6; i++) {
                        list.Add(new Vector2(i, 0));
                    }
                } else {
                    for(int i = masX; i >= 0; i--) {
                        list.Add(new Vector2(i, 0));
                    }
                }
                break;
            case 3://cross
                if(chr.IsEne()) {
                    for(int i = haniLeft; i < 6; i++) {
                        list.Add(new Vector2(i, 0));
                        list.Add(new Vector2(i, 1));
                        list.Add(new Vector2(i, 2));
                    }
                } else {
                    for(int i = haniRight; i >= 0; i--) {
                        list.Add(new Vector2(i, 0));
                        list.Add(new Vector2(i, 1));
                        list.Add(new Vector2(i, 2));
                    }
                }
                break;
            default://retsu
                list.Add(new Vector2(masX, 0));
                list.Add(new Vector2(masX, 1));
                list.Add(new Vector2(masX, 2));
                break;
        }
        return (Vector2[])list.ToArray(typeof(Vector2));
    }

    /// <summary>
    /// Recomputes both fronts by scanning toward the middle from each edge, then recolours the
    /// cells. During preparation it also refreshes the quest constraint panel, since the placement
    /// may have changed.
    /// </summary>
    void updateHani() {
        haniRight = 5;
        while(haniRight >= 0) {
            if(getSuuGrpHani(true, haniRight) > 0) {
                break;
            }
            haniRight--;
        }
        haniLeft = 0;
        while(haniLeft <= 5) {
            if(getSuuGrpHani(false, haniLeft) > 0) {
                break;
            }
            haniLeft++;
        }
        ViewMass();
        if(_mode <= MODE.readyEnd) {
            PaintInf2CpKei();
        }
    }

    /// <summary>
    /// Colours each cell by territory, skipping cells already resting. Cells marked to rest start
    /// their 0.5 s rest animation here.
    /// </summary>
    void ViewMass() {
        for(int i = 0; i < _mass.Length; i++) {
            for(int j = 0; j < _mass[i].Length; j++) {
                Mas mas = _mass[i][j];
                if(mas.IsRest()) {
                    continue;
                }
                Renderer renderer = mas.GetComponent<Renderer>();
                if(i <= haniRight) {
                    renderer.material = _matMass[1];
                } else if(i >= haniLeft) {
                    renderer.material = _matMass[0];
                } else {
                    renderer.material = _matMass[2];
                }
                if(mas.IsToRest()) {
                    mas.AnimToRest(0.5f);
                }
            }
        }
    }

    void HideMass() {
        for(int i = 0; i < _mass.Length; i++) {
            for(int j = 0; j < _mass[i].Length; j++) {
                Mas mas = _mass[i][j];
                if(mas.IsRest()) {
                    mas.gameObject.SetActive(false);
                }
            }
        }
    }

    bool isHaniPal(int masX, bool isEne) {
        return (isEne && masX >= 0 && masX < haniLeft) || (!isEne && masX > haniRight && masX < 6);
    }

    bool isHaniEnemy(int masX, bool isEne) {
        return (!isEne && masX >= 0 && masX < haniLeft) || (isEne && masX > haniRight && masX < 6);
    }

    /// <summary>
    /// Counts living units of both teams on one line.
    /// </summary>
    int getSuuChrHani(int masX) {
        int suuChr = 0;
        for(int row = 0; row < 3; row++) {
            Chara chr = getChrOfPos(masX, row);
            if(chr != null && chr.isEnabled()) {
                suuChr++;
            }
        }
        return suuChr;
    }

    int getSuuGrpHani(bool isEne, int masX) {
        int suuChr = 0;
        for(int row = 0; row < 3; row++) {
            Chara chr = getChrOfPos(masX, row);
            if(chr != null && chr.isEnabled() && chr.IsEne() == isEne) {
                suuChr++;
            }
        }
        return suuChr;
    }

    int getSuuZan(bool isEne) {
        int zan = 0;
        int i0 = isEne ? 0 : haniLeft;
        int i1 = isEne ? haniRight : 6 - 1;
        for(int i = i0; i <= i1; i++) {
            zan += getSuuChrHani(i);
        }
        return zan;
    }

    /// <summary>
    /// Counts every living unit of both teams, for comparison with the pass counter.
    /// </summary>
    int GetSuuZan() {
        int zan = 0;
        for(int i = 0; i < chrs.Length; i++) {
            for(int j = 0; j < MAX_SUU_MEMBER; j++) {
                Chara chr = chrs[i][j];
                if(chr == null || !chr.isEnabled()) {
                    continue;
                }
                zan += 1;
            }
        }
        return zan;
    }

    /// <summary>
    /// Takes every living unit of the team off the board with 0 HP and plays its defeat animation,
    /// then recomputes the fronts.
    /// </summary>
    void EscapeAll(int team) {
        for(int i = 0; i < MAX_SUU_MEMBER; i++) {
            Chara chr = chrs[team][i];
            if(chr == null || !chr.isEnabled()) {
                continue;
            }
            chr.masX = -1;
            chr.hp = 0;
            chr.mons.AnimDie(0, 0.6f);
        }
        updateHani();
    }

    /// <summary>
    /// Type 0 finds only living units, type 1 only defeated ones and any other value both. The
    /// first match in slot order, players first, is returned.
    /// </summary>
    Chara getChrOfPos(int masX, int masY, int type = 0) {
        for(int i = 0; i < chrs.Length; i++) {
            for(int j = 0; j < MAX_SUU_MEMBER; j++) {
                Chara chr = chrs[i][j];
                if(chr == null) {
                    continue;
                }
                if(type == 0 && !chr.isEnabled()) {
                    continue;
                }
                if(type == 1 && chr.isEnabled()) {
                    continue;
                }
                if(chr.masX == masX && chr.masY == masY) {
                    return chr;
                }
            }
        }
        return null;
    }

    Chara getChrOfMas(Mas mas, int type = 0) {
        return getChrOfPos(mas.PosX, mas.PosY, type);
    }

    /// <summary>
    /// The same element as the target's deals 0. Otherwise damage is attack plus technique power. A
    /// physical technique then subtracts the target's defence with a floor of 1, and the sei
    /// ailment halves the result. With attack 10, power 5, defence 6 and sei, the result is 15,
    /// then 9, then 4.
    /// </summary>
    int getDamage(Chara chrNow, Data.WazaInf waza, Chara chrSel) {
        int par = getZoubunPar(chrNow, waza, chrSel);
        if(par <= -100) {
            return 0;
        }
        int res = chrNow.getStsAtk() + waza.atk;
        if(par != 0) {
            // par is a percentage; getZoubunPar only returns 0 or
            // -100, and -100 has already returned.
            res += Mathf.FloorToInt(res * par / 100);
        }
        // 物理攻撃であり、対象は防御の影響を受ける
        if(waza.butsuri) {
            res -= chrSel.getStsDef();
            if(res <= 0) {
                res = 1;
            }
        }
        // >攻撃力半分（攻撃するとき）
        if(chrNow.IsSick(Data.SICK.sei)) {
            res = res >> 1;
        }
        return res;
    }

    int getZoubunPar(Chara chrNow, Data.WazaInf waza, Chara chrSel) {
        int par = 0;
        if(waza.zoku != 0 && waza.zoku == chrSel.getStsZoku()) {
            par = -100;
        }
        return par;
    }

    /// <summary>
    /// Closes the manual input: selection, technique panel and menu. All units are brightened again
    /// and mini status is hidden.
    /// </summary>
    void ManualOk() {
        StopSelMas();
        HideWaza();
        HideMenu();
        BrightAllChr();
        ActiveSts(false, 2);
    }

    /// <summary>
    /// Prefers an attack and falls back to a move; a pass remains when neither finds anything.
    /// autoAttack also leaves the chosen targets in aiteMass.
    /// </summary>
    void AutoAct(Chara chr) {
        kindAct = Act.pass;
        kindWaza = autoAttack(chr);
        if(kindWaza >= 0) {
            kindAct = Act.atk;
        } else if(autoMove(chr)) {
            kindAct = Act.move;
        }
    }

    /// <summary>
    /// Schedules the act mode after tm seconds and plays the action sound at once.
    /// </summary>
    void AutoActOk(float tm = 0.5f) {
        waitTime(tm);
        next(MODE.act);
        AppSound.playSe(AppSound.SE_BEHAVE, 0);
    }

    /// <summary>
    /// Scores each affordable technique's target groups and keeps the best one, with ties going to
    /// the earlier choice. Players score the damage summed over the group, multiplied by one plus
    /// the number of kills, so 5 + 7 with one kill scores 24. Enemies count damage only until a hit
    /// adds some and score a random 1–8, so any group with damage can be picked.
    /// </summary>
    int autoAttack(Chara chrNow) {
        int res = -999;
        int waza = -1;
        for(int i = 0; i < 4; i++) {
            // 技があるなら
            int ixWaza = chrNow.GetWaza(i);
            if(ixWaza < 0) {
                continue;
            }
            // MPが足りるなら
            Data.WazaInf wazaInf = Data.getWazaInf(ixWaza);
            if(wazaInf.mp > chrNow.cp) {
                continue;
            }
            // 技の範囲回数だけチェックする
            ArrayList listAiteMass = GetAiteMass(chrNow, wazaInf);
            for(int j = 0; j < listAiteMass.Count; j++) {
                Mas[] masAry = (Mas[])listAiteMass[j];
                int tmpDmg = 0;
                int hitNum = 0; //キルしたら倍変える用
                Vector2[] tmpAiteMass = new Vector2[masAry.Length];
                for(int l = 0; l < tmpAiteMass.Length; l++) {
                    tmpAiteMass[l] = new Vector2(-1, -1);
                }
                for(int k = 0; k < masAry.Length; k++) {
                    Mas mas = masAry[k];
                    if(mas == null) {
                        break;
                    }
                    tmpAiteMass[k] = new Vector2(mas.PosX, mas.PosY);
                    Chara chr = getChrOfPos(mas.PosX, mas.PosY);
                    if(chr != null) {
                        int dmg = getDamage(chrNow, wazaInf, chr);
                        if(!chrNow.IsEne() || tmpDmg == 0) {
                            tmpDmg += dmg;
                        }
                        if(chr.hp <= dmg) {
                            hitNum++;
                        }
                    }
                }
                //味方はキル倍加にすると無駄打ちしないので良い
                //敵はキル補正いれると攻め込んでくるので標的をランダムにする
                if(tmpDmg > 0) {
                    int tmp = tmpDmg;
                    if(chrNow.IsEne()) {
                        tmp = UnityEngine.Random.Range(1, 9);
                    } else if(hitNum > 0) {
                        tmp += tmp * hitNum;
                    }
                    if(tmp > res) {
                        res = tmp;
                        waza = ixWaza;
                        aiteMass = tmpAiteMass;  //アニメ用に取っておく
                    }
                }
            }
        }
        if(waza >= 0) {
            // ダメージがマイナスでない場合は無条件で攻撃を選ぶ
            return waza;
        }
        return -1;
    }

    /// <summary>
    /// Type 0 gives one single-cell group for each row of the aimed line. Type 1 gives one group
    /// per row, running along that row through the listed lines and stopping at the first
    /// switched-off cell; the rest of the array stays null. Other types give one group of all
    /// listed cells. The list is empty when the first aimed line lies outside the unit's target
    /// range.
    /// </summary>
    private ArrayList GetAiteMass(Chara chrNow, Data.WazaInf infWaza) {
        ArrayList list = new ArrayList();
        if(infWaza.type == 0) {
            int masX = getWazaMasX(chrNow, infWaza);
            if(!isHaniEnemy(masX, chrNow.IsEne())) {
                return list;
            }
            for(int row = 0; row < 3; row++) {
                Mas mas = _mass[masX][row];
                Mas[] masAry = new Mas[] { mas };
                list.Add(masAry);
            }
        } else if(infWaza.type == 1) {
            Vector2[] masXY = getWazaMass(chrNow, infWaza);
            if(masXY.Length <= 0 || !isHaniEnemy((int)masXY[0].x, chrNow.IsEne())) {
                return list;
            }
            for(int row = 0; row < 3; row++) {
                Mas[] masAry = new Mas[masXY.Length];
                int i;
                for(i = 0; i < masXY.Length; i++) {
                    int masX = (int)masXY[i].x;
                    Mas mas = _mass[masX][row];
                    if(!mas.Active) {
                        break;
                    }
                    masAry[i] = mas;
                }
                if(i > 0) { //一個もセルやすみ
                    list.Add(masAry);
                }
            }
        } else {
            Vector2[] masXY = getWazaMass(chrNow, infWaza);
            if(masXY.Length <= 0 || !isHaniEnemy((int)masXY[0].x, chrNow.IsEne())) {
                return list;
            }
            Mas[] masAry = new Mas[masXY.Length];
            for(int i = 0; i < masXY.Length; i++) {
                int masX = (int)masXY[i].x;
                int masY = (int)masXY[i].y;
                masAry[i] = _mass[masX][masY];
            }
            list.Add(masAry);
        }
        return list;
    }

    /// <summary>
    /// For each technique and each living target in range with positive damage, it scores damage
    /// times (type + 1), so 6 damage with a type 1 technique scores 12. A target already on the
    /// aimed line needs no move. Otherwise it steps one line toward the target, trying the same row
    /// first, then the rows above and below. Enemies treat an affordable technique as unaffordable
    /// half the time, and once a move for an affordable technique is found, unaffordable ones are
    /// no longer considered.
    /// </summary>
    bool autoMove(Chara chrNow) {
        int dmgAtk = -999;
        int waza = -1;
        int tmpX = 0;
        int tmpY = 0;
        bool isMp = false;  //mpが足りるか足りないかの判定
        for(int i = 0; i < 4; i++) {
            int ixWaza = chrNow.GetWaza(i);
            if(ixWaza < 0) {
                continue;
            }
            Data.WazaInf wazaInf = Data.getWazaInf(ixWaza);
            bool tmpIsMp = wazaInf.mp <= chrNow.cp;
            if(tmpIsMp && chrNow.IsEne()) {
                tmpIsMp = UnityEngine.Random.Range(0, 2) == 1;
            }
            if(!tmpIsMp && isMp) {
                continue;
            }
            for(int masX = 0; masX < 6; masX++) {
                if(!isHaniEnemy(masX, chrNow.IsEne())) {
                    continue;
                }
                for(int masY = 0; masY < 3; masY++) {
                    Chara chr = getChrOfPos(masX, masY);
                    if(chr != null) {
                        int dmg = getDamage(chrNow, wazaInf, chr);
                        if(dmg > 0) {
                            int dmgTmp = dmg * (wazaInf.type + 1);
                            if(dmgTmp <= dmgAtk) {
                                continue;
                            }
                            //もし一番近い敵が味方より後方に居る場合は移動は無い
                            int wazaMasX = chrNow.IsEne() ? chrNow.masX + wazaInf.dist : chrNow.masX - wazaInf.dist;
                            if(wazaMasX == chr.masX) {
                                continue;
                            }
                            int moveX = chr.masX > wazaMasX ? 1 : -1;
                            int autoX = chrNow.masX + moveX;
                            if(!isHaniPal(autoX, chrNow.IsEne())) {
                                continue;
                            }
                            int[] sortYs = new int[] { 0, -1, 1, -2, 2 }; // 同じ高さで歩く優先->上side
                            for(int j = 0; j < sortYs.Length; j++) {
                                int autoY = chrNow.masY + sortYs[j];
                                if(autoY < 0 || autoY >= 3) {
                                    continue;
                                }
                                if(!_mass[autoX][autoY].Active) {
                                    continue;
                                }
                                Chara chr2 = getChrOfPos(autoX, autoY);
                                if(chr2 != null) {
                                    continue;
                                }
                                dmgAtk = dmgTmp;
                                waza = ixWaza;
                                tmpX = autoX;
                                tmpY = autoY;
                                isMp = tmpIsMp;
                                break;
                            }
                        }
                    }
                }
            }
        }
        if(waza >= 0) {
            _autoToX = tmpX;
            _autoToY = tmpY;
            return true;
        }
        return false;
    }

    /// <summary>
    /// The coordinates are updated before updateHani so the new fronts include the move. The walk
    /// animation takes 0.5 s.
    /// </summary>
    void moveChr(Chara chr, int tx, int ty) {
        chr.masX = tx;
        chr.masY = ty;
        chr.posMonsNext = GetGroundPos2D(tx, ty);
        updateHani();
        chr.mons.AnimMove(chr.posMonsNext, 0, 0.5f);
    }

    /// <summary>
    /// Rewrites the current deck from the board. Each living player unit goes to slot (line - 3) *
    /// 3 + row, so a unit at (4,2) goes to slot 5. Members of the old deck that are not on the
    /// board, such as rested or defeated units, then fill the first free slots (value 255), so they
    /// stay in the deck.
    /// </summary>
    void DeckHanei() {
        int[] deckOld = new int[Save.decks[_deck].Length];
        Save.decks[_deck].CopyTo(deckOld, 0);
        for(int i = 0; i < Save.decks[_deck].Length; i++) {
            Save.decks[_deck][i] = 255;
        }
        int sz = chrs[0].Length;
        for(int i = 0; i < sz; i++) {
            Chara chr = chrs[0][i];
            if(chr == null || !chr.isEnabled()) {
                continue;
            }
            Save.decks[_deck][(chr.masX - 3) * 3 + chr.masY] = chr.ixPal;
        }
        //ダブっていたものを再登録
        for(int i = 0; i < deckOld.Length; i++) {
            int val = deckOld[i];

            bool flg = false;
            for(int j = 0; j < Save.decks[_deck].Length; j++) {
                if(Save.decks[_deck][j] == val) {
                    flg = true;
                    break;
                }
            }
            if(flg) {
                continue;
            }
            for(int j = 0; j < Save.decks[_deck].Length; j++) {
                if(Save.decks[_deck][j] == 255) {
                    Save.decks[_deck][j] = val;
                    break;
                }
            }
        }
        print("Main#DeckHanei deck=" + _deck + " suu=" + Save.GetSuuOfDeck(_deck) );
    }

    void SetArea(int group, int type) {
        if(type == 0) {
            return;             // 指定無しなら全部立っているので何もしなくて良い
        }
        int line0 = (group == 0 ? 3 : 0);
        int line1 = (group == 0 ? 6 - 1 : 2);
        int pnt1 = (group == 0 ? 1 : -1);
        int[] tbl = Data.FIELDS[type - 1];
        int ix = (group == 0 ? 0 : (tbl.Length - 1));
        for(int line = line0; line <= line1; line++) {
            for(int i = 0; i < _mass[line].Length; i++) {
                _mass[line][i].Active = (tbl[ix] == 0) ? false : true;
                ix += pnt1;
            }
        }
    }

    /// <summary>
    /// Starts the rest animation on every cell of one side; the Mas decides which cells actually
    /// rest.
    /// </summary>
    void StartRest(int group, float time) {
        int line0 = (group == 0 ? 3 : 0);
        int line1 = (group == 0 ? 6 - 1 : 2);
        for(int line = line0; line <= line1; line++) {
            for(int i = 0; i < _mass[line].Length; i++) {
                _mass[line][i].Rest(time);
            }
        }
    }

    /// <summary>
    /// Players standing on switched-off cells leave the battle and the board. Other units are left
    /// in place.
    /// </summary>
    void RestChrs(int group) {
        for(int i = 0; i < MAX_SUU_MEMBER; i++) {
            Chara chr = chrs[group][i];
            if(chr == null || !chr.isEnabled()) {
                continue;
            }
            Mas mas = _mass[chr.masX][chr.masY];
            if(!mas.Active) {
                //戦闘終了
                chr.Battling = false;
                chr.masX = -1;
                chr.mons.AnimRest(0, 0.6f);
            }
        }
    }

    private Text subScreenGUIText;
    private void MsgInit() {
        // Fills the panel with MAX_ROW_COUNT empty lines, so new text appears at the bottom and
        // scrolls up.
        subScreenGUIText = GameObject.Find("TxtMsg").GetComponent<Text>();
        subScreenGUIText.text = string.Empty;
        for(int i = 0; i < MAX_ROW_COUNT; i++) {
            subScreenGUIText.text += "\n";
        }
    }
    bool isPrinting = false;
    /// <summary>
    /// Starts at most one typing coroutine at a time; isPrinting stays set until that message is
    /// done.
    /// </summary>
    private void MsgUpdate() {
        if(messages.Count > 0 && !isPrinting) {
            isPrinting = true;
            string message = messages[0] as string;
            messages.RemoveAt(0);
            StartCoroutine("PlayMessage", message);
        }
    }
    /// <summary>
    /// A delayed message joins the queue only when its timer runs out, so messages queue in order
    /// of their due time, not of the calls.
    /// </summary>
    public void SetMessage(string message, float delay = 0) {
        delay = Save.GetWeightBtlFloat(delay);
        if(delay > 0) {
            StartCoroutine(DelayMessage(delay, () => {
                messages.Add(message);
            }));
        } else {
            messages.Add(message);
        }
    }
    IEnumerator DelayMessage(float waitTime, System.Action action) {
        yield return new WaitForSeconds(waitTime);
        action();
    }
    /// <summary>
    /// Types the message in chunks of ADDITION_NUM plus the current queue length, so a backlog
    /// prints faster: with 3 messages waiting each step adds 103 characters. A trailing cursor is
    /// drawn after each chunk and removed before the next. Only the last MAX_ROW_COUNT lines are
    /// kept.
    /// </summary>
    IEnumerator PlayMessage(string message) {
        char[] charactors = new char[256];
        if(message.Length > 255) {
            message = message.Substring(0, 254);
        }
        charactors = message.ToCharArray();
        string subScreenText = subScreenGUIText.text;
        subScreenText += "\n";
        int additionNum = ADDITION_NUM + messages.Count;
        for(int i = 0; i < charactors.Length; i += additionNum) {
            if(subScreenText.EndsWith(CURSOR_STR)) {
                subScreenText = subScreenText.Remove(subScreenText.Length - 1);
            }
            for(int j = 0; j < additionNum; j++) {
                if(i + j >= charactors.Length) {
                    break;
                }
                subScreenText += charactors[i + j];
            }
            subScreenText += CURSOR_STR;
            string[] lines = subScreenText.Split('\n');
            if(lines.Length > MAX_ROW_COUNT) {
                subScreenText = string.Empty;
                for(int j = lines.Length - MAX_ROW_COUNT; j < lines.Length; j++) {
                    subScreenText += lines[j];
                    if(j < lines.Length - 1) {
                        subScreenText += "\n";
                    }
                }
            }
            subScreenGUIText.text = subScreenText;
            yield return new WaitForSeconds(0.001f);
        }
        if(subScreenText.EndsWith(CURSOR_STR)) {
            subScreenText = subScreenText.Remove(subScreenText.Length - 1);
            subScreenGUIText.text = subScreenText;
        }
        isPrinting = false;
    }
}
