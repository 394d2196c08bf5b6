/*
 * A board square that can show a rotating target marker and up to twelve guide lines, and passes
 * pointer events to Main while it is in selection mode. Awake finds the Target and TargetLines
 * children and hides both. Init then links the square to Main and its grid position and marks it
 * active. Once Active is cleared, the Rest methods hide it, either directly or after a tween moves
 * it along z, and IsRest reports the hidden state.
 */
using UnityEngine;

public class Mas : MonoBehaviour {
	public static int[] LINE_GYOU_0 = {9}; // 行のみ
	public static int[] LINE_GYOU_1 = {8, 9}; // 行のみ
	public static int[] LINE_GYOU_2 = {8}; // 行のみ
	public static int[] LINE_RETSU_0 = {10}; // 列のみ
	public static int[] LINE_RETSU_1 = {11, 10}; // 列のみ
	public static int[] LINE_RETSU_2 = {11}; // 列のみ
	public static int[] LINE_CROSS = {8, 9, 10, 11}; // 行列

	private bool _active; // 駒のためのフラグ
	public bool Active {
		set {this._active = value;}
		get {return this._active;}
	}

	private float x;
	public float X {
		set {this.x = value;}
		get {return this.x;}
	}
	private float y;
	public float Y {
		set {this.y = value;}
		get {return this.y;}
	}
	// Target
	private GameObject _targetObj;
	private Target _target;
	// Lines
	private GameObject _linesBase;
	private GameObject[] _lines;
	private Renderer[] _lineRenderers;
	public void StartTarget() {
		_targetObj.SetActive(true);
		StartRotate();
	}
	public void StopTarget() {
		_targetObj.SetActive(false);
		StopRotate();
	}
	public void StartRotate() {
		_target.StartRotate();
	}
	public void StopRotate() {
		_target.StopRotate();
	}

	// 1行／1列だけ残す感じ
	public void StartLines(int[] aris) {
		for (int i=0; i<aris.Length; i++) {
			// This loop only switches lines on, so a caller who wants a different set calls
			// StopLines first; each chosen line is reset to green.
			_lines[aris[i]].SetActive(true);
			_lineRenderers[aris[i]].material.color = Color.green;
		}
		_linesBase.SetActive(true);
	}
	public void StopLines() {
		for (int i=0; i<_lines.Length; i++) {
			_lines[i].SetActive(false);
		}
		_linesBase.SetActive(false);
	}
	// 表示している仮ラインの明暗を変える
	public void BrightLines(bool val) {
		for (int i=0; i<_lines.Length; i++) {
			// Hidden lines are skipped, so brightening leaves the set chosen by StartLines
			// unchanged.
			if (!_lines[i].activeSelf) {continue;}
			_lineRenderers[i].material.color = val ? Color.white : Color.green;
		}
	}

	// Mode
	enum MODE {
		none,
		sel,
		pause,
		end
	}
	private MODE _mode;

	private Main _main;
	private int _posX;
	public int PosX {
		get {return this._posX;}
	}
	private int _posY;
	public int PosY {
		get {return this._posY;}
	}

	// Called in Mgr
	public void Init(Main main, int i, int j) {
		_main = main;
		this._posX = i; this._posY = j;
		Active = true;
	}
	public void Rest() {
		// An active square is never rested; Init sets Active, so it must be cleared first.
		if (Active) {return;}
		gameObject.SetActive(false);
	}
	// x, yを退避させて
	public void Rest(float time) {
		if (Active) {return;}
		// When the move ends, iTween calls CompleteAnimRest by name, which hides the object
		// through Rest().
		iTween.MoveTo (gameObject, iTween.Hash (
			"time", time, "z", 3f,
			"easeType"	, "easeInQuart",
			"oncomplete", "CompleteAnimRest"));
	}
	private void CompleteAnimRest() {
		Rest();
	}
	public bool IsRest() {
		return !gameObject.activeSelf;
	}
	public void RestReady() {
	}
	public bool IsToRest() {
		return !Active && gameObject.activeSelf;
	}
	public void AnimToRest(float tm=0.5f) {
		// Loops between 0 and 1 without end in ping-pong fashion; each value becomes the material
		// alpha in UpdateAnimToRest.
		iTween.ValueTo (gameObject,iTween.Hash(
			"time", tm,
			"from", 0,
			"to", 1,
			"loopType", "pingPong",
			"onupdate", "UpdateAnimToRest"));
	}
	private void UpdateAnimToRest(float val) {
		string propName = "_Color";
		Color color = GetComponent<Renderer>().material.GetColor(propName);
		color.a = val;
		GetComponent<Renderer>().material.SetColor(propName, color);
	}

	public void StartSel() {
		// A hidden square cannot enter selection mode, so its mouse handlers stay silent.
		if (IsRest()) {return;}
		_mode = MODE.sel;
		StartTarget();
	}
	public void StopSel() {
		_mode = MODE.none;
		StopTarget();
	}

	void Awake() {
		_targetObj = transform.FindChild("Target").gameObject;
		_target = _targetObj.GetComponent<Target>();
		_target.Init(this);
		// Hides the target at startup; StopTarget also stops the rotation of the Target component
		// initialised just above.
		StopTarget();

		_linesBase = transform.FindChild("TargetLines").gameObject;
		_lines = new GameObject[12];
		_lineRenderers = new Renderer[12];
		for (int i=0; i<_lines.Length; i++) {
			_lines[i] = _linesBase.transform.FindChild("TargetLine"+i).gameObject;
			_lineRenderers[i] = _lines[i].GetComponent<Renderer>();
		}
		StopLines();
	}
	void Start () {
		_mode = MODE.none;
	}
	void Update () {}

	public void MouseEnter() {
		// Events reach Main only in selection mode and only while Main's BLockSelMas is false.
		if (_mode == MODE.sel && !_main.BLockSelMas) {
			_main.SelMasEnter(this);
		}
	}
	public void MouseExit() {
		if (_mode == MODE.sel && !_main.BLockSelMas) {
			_main.SelMasExit(this);
		}
	}
	public void MouseDown() {
		if (_mode == MODE.sel && !_main.BLockSelMas) {
			_main.SelMasDown(this);
		}
	}
	public void MouseUp() {
		if (_mode == MODE.sel && !_main.BLockSelMas) {
			_main.SelMasUp(this);
		}
	}
}
