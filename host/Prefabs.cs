/*
 * Builds the prefabs that game scripts load by resource path and the UI parts several screens
 * share. Register maps each path to a builder that makes a fresh object when the prefab is asked
 * for. Builders make named child objects with the Ui helpers and hand them to the component's
 * fields through chained Set calls, so the object names are also what Game's paths address. Status
 * panels, skill lists and tables are public so the scene builders can reuse them.
 */
using UnityEngine;
using UnityEngine.UI;
using static Host.Ui;

namespace Host {
	// The prefabs the scripts Resources.Load, and the parts several screens share (status, skills, table cells).
	static class Prefabs {
		/// <summary>
		/// Must run before any scene loads; Game.Start calls it first.
		/// </summary>
		public static void Register() {
			EngineHost.RegisterPrefab("Prefabs/UI/AlertView", Alert);
			EngineHost.RegisterPrefab("Prefabs/Monster", () => Sprite<Monster>("Monster"));
			EngineHost.RegisterPrefab("Prefabs/EffectAtk", () => Sprite<Effect>("EffectAtk"));
			EngineHost.RegisterPrefab("Prefabs/EffectFire", () => Sprite<Effect>("EffectFire"));
			EngineHost.RegisterPrefab("Prefabs/EffectBaku", () => Sprite<Effect>("EffectBaku"));
			EngineHost.RegisterPrefab("Prefabs/UI/PopupKenkyuu", Kenkyuu);
			EngineHost.RegisterPrefab("Prefabs/UI/PopupNetSave", NetSave);
			EngineHost.RegisterPrefab("Prefabs/UI/PopupZknTableView", ZknTableView);
		}

		/// <summary>
		/// A bare object with a SpriteRenderer and the given component, for units and effects.
		/// </summary>
		static GameObject Sprite<T>(string name) where T : Component {
			var go = new GameObject(name);
			go.AddComponent<SpriteRenderer>();
			go.AddComponent<T>();
			return go;
		}

		// A popup/dialog root: its own Canvas over the screen, a dimming overlay.
		static GameObject Root(string name, out Image overlay) {
			// Sorting order 10 on a full-screen 720x1280 canvas; the overlay is black at 60%
			// alpha.
			var go = Go(null, name);
			go.AddComponent<Canvas>().sortingOrder = 10;
			go.Rect(720, 1280);
			overlay = Img(go, "Overlay");
			overlay.color = new Color(0, 0, 0, 0.6f);
			return go;
		}

		/// <summary>
		/// The alert's texts, image and buttons sit under Panel; AnswerAlert finds the buttons by
		/// the names BtnOk and BtnCancel.
		/// </summary>
		static GameObject Alert() {
			var go = Root("AlertView", out _);
			var a = go.AddComponent<AlertViewController>();
			var p = Go(go, "Panel");
			p.AddComponent<Image>();
			// Each Set names a field of the controller and gives the object it holds.
			a.Set("_txtTitle", Txt(p, "TxtTitle")).Set("_txtMsg", Txt(p, "TxtMsg")).Set("_img", Img(p, "Img", false))
				.Set("_btnCancel", Btn(p, "BtnCancel", "Cancel")).Set("_btnOk", Btn(p, "BtnOk", "OK"));
			return go;
		}

		// Popup: PopupBase's ok button sits in "Btns" with the popup's own buttons.
		static T Popup<T>(string name, out GameObject body, out GameObject btns) where T : PopupBase {
			// Every popup gets a Panel for its content and a Btns row holding BtnOk, so Game's ok
			// command works on popups too.
			var go = Root(name, out var overlay);
			var pop = go.AddComponent<T>();
			body = Go(go, "Panel");
			btns = Go(go, "Btns");
			pop.Set("_btnOk", Btn(btns, "BtnOk", "OK"));
			// PopupNetSave is the only popup that gets no _overlay or _btns.
			if (typeof(T) != typeof(PopupNetSave)) pop.Set("_overlay", overlay).Set("_btns", btns);
			return pop;
		}

		/// <summary>
		/// Two source tables and a result cell, all with the ZKN cell layout.
		/// </summary>
		static GameObject Kenkyuu() {
			var pop = Popup<PopupKenkyuu>("PopupKenkyuu", out var body, out var btns);
			var t0 = ZknTable(body, "TableMoto0");
			var t1 = ZknTable(body, "TableMoto1");
			pop.Set("_tables", new[] { t0, t1 }).Set("_cellResult", ZknCell(Go(body, "CellResult")))
				.Set("_btnGo", BtnH(btns, "BtnGo", "开始研究", pop, "OnClickBtnGo", false));
			return pop.gameObject;
		}

		/// <summary>
		/// The save and load buttons are created with the popup and a method name for their
		/// handler; only the ID text and input go into fields.
		/// </summary>
		static GameObject NetSave() {
			var pop = Popup<PopupNetSave>("PopupNetSave", out var body, out var btns);
			var inp = Go(body, "InputID").AddComponent<InputField>();
			pop.Set("_txtID", Txt(body, "TxtID")).Set("_inputID", inp);
			Btn(body, "BtnSave", "保存到云端", pop, "OnClickBtnSave");
			Btn(body, "BtnLoad", "读取云存档", pop, "OnClickBtnLoad");
			return pop.gameObject;
		}

		/// <summary>
		/// Status, skills, two menus, a unit table and the deciding button, all under the popup.
		/// </summary>
		static GameObject ZknTableView() {
			var pop = Popup<PopupZknTableView>("PopupZknTableView", out var body, out var btns);
			pop.Set("_capital", Capital(body)).Set("_sts0", Sts(body)).Set("_wazas", Wazas(body))
				.Set("_menuSort", Menu(body, "MenuSort", false)).Set("_menuKei", Menu(body, "MenuKei", false))
				.Set("_unitTable", ZknTable(body, "Table"))
				.Set("_btn", BtnH(btns, "Btn", "决定", pop, "OnClickBtn", false));
			return pop.gameObject;
		}

		// ---- shared parts
		public static Capital Capital(GameObject parent) {
			// A single text child named Txt.
			var go = Go(parent, "Capital");
			return go.AddComponent<Capital>().Set("_txt", Txt(go, "Txt"));
		}

		static Zoku ZokuIcon(GameObject parent) {
			var go = Go(parent, "Zoku");
			// The sprite array has nine empty slots.
			return go.AddComponent<Zoku>().Set("_imgZoku", Img(go, "Img")).Set("_sprZokus", new Sprite[9]);
		}

		/// <summary>
		/// The status bars are plain sliders.
		/// </summary>
		static Slider Bar(GameObject p, string name) => Sld(p, name);

		// StsBtl: name, element, LV/EXP/HP/MP with bars, ATK/DEF/SPD/COST, the challenge's cost; "TglOpen" opens the detail.
		public static StsBtl Sts(GameObject parent) {
			// The levels, HP and MP live under the Detail image that TglOpen opens, so in paths
			// they sit below "Sts/Detail".
			var go = Go(parent, "Sts");
			var s = go.AddComponent<StsBtl>();
			s.Set("_bg", go.AddComponent<Image>()).Set("_txtNm", Txt(go, "TxtNm"));
			ZokuIcon(go);
			var d = Img(go, "Detail");
			var cost = Go(go, "Cost");
			s.Set("_tglOpen", Tgl(go, "TglOpen", "详细", false, null, s, "OnChgTglOpen")).Set("_baseDetail", d)
				.Set("_txtLv", Txt(d.gameObject, "TxtLv")).Set("_txtExp", Txt(d.gameObject, "TxtExp")).Set("_txtExpMax", Txt(d.gameObject, "TxtExpMax"))
				.Set("_barExp", Bar(d.gameObject, "BarExp"))
				.Set("_txtHp", Txt(d.gameObject, "TxtHp")).Set("_txtHpMax", Txt(d.gameObject, "TxtHpMax")).Set("_barHp", Bar(d.gameObject, "BarHp"))
				.Set("_txtCp", Txt(d.gameObject, "TxtMp")).Set("_txtCpMax", Txt(d.gameObject, "TxtMpMax")).Set("_barCp", Bar(d.gameObject, "BarMp"))
				.Set("_txtStss", new[] { Txt(d.gameObject, "TxtAtk"), Txt(d.gameObject, "TxtDef"), Txt(d.gameObject, "TxtSpd"), Txt(d.gameObject, "TxtCostZkn") })
				.Set("_objCost", cost).Set("_txtCost", Txt(cost, "TxtCost"));
			return s;
		}

		// Wazas: four rows of a skill toggle (one group, may be all off) and its detail; battle binds the toggles.
		public static Wazas Wazas(GameObject parent, Component onWaza = null) {
			// Battle passes its Main so each skill toggle calls OnChgWaza with its row number;
			// without one no handler is set.
			var go = Go(parent, "Wazas");
			go.Rect(600, 180);
			var w = go.AddComponent<Wazas>();
			go.AddComponent<ContentSizeFitter>();
			var grp = go.AddComponent<ToggleGroup>();
			// Lets every skill toggle be off, so clicking the one that is on clears the choice.
			grp.allowSwitchOff = true;
			var head = Go(go, "DetailHead");
			Txt(head, "TxtAtk", "攻击"); Txt(head, "TxtMp", "MP"); Txt(head, "TxtDst", "距离");
			var rows = new GameObject[4];
			var tgls = new Toggle[4];
			var dets = new WazaDetail[4];
			for (int i = 0; i < 4; i++) {
				rows[i] = Go(go, "Row" + i);
				tgls[i] = Tgl(rows[i], "TglWaza" + i, "", false, grp, onWaza, onWaza == null ? null : "OnChgWaza", i);
				var dg = Go(rows[i], "Detail");
				dets[i] = dg.AddComponent<WazaDetail>().Set("_txtAtk", Txt(dg, "TxtAtk")).Set("_txtCp", Txt(dg, "TxtMp")).Set("_txtDst", Txt(dg, "TxtDst"))
					.Set("_imgPtn", Img(dg, "ImgPtn")).Set("_sprPtn", new Sprite[4]).Set("zoku", ZokuIcon(dg));
			}
			return w.Set("_tglGroup", grp).Set("_tgls", tgls).Set("_details", dets).Set("_detailHead", head).Set("_rows", rows)
				.Set("_tglOpen", Tgl(go, "TglOpen", "详细", false, null, w, "OnChgTglOpen"));
		}

		// ---- tables (a ScrollRect, its content and the inactive cell template; the table binds the cells itself)
		public static ZknTableViewController ZknTable(GameObject parent, string name) {
			// The template cell gets the ZKN cell layout and is stored in cellBase.
			var t = Table<ZknTableViewController>(parent, name, out var cell, true, 720, 160);
			return t.Set("cellBase", ZknCell(cell));
		}

		/// <summary>
		/// Shared by the tables and PopupKenkyuu's result cell; the middle text gets an outline.
		/// </summary>
		static ZknTableViewCell ZknCell(GameObject cell) {
			var mid = Txt(cell, "TxtMiddle");
			mid.gameObject.AddComponent<Outline>();
			return cell.AddComponent<ZknTableViewCell>().Set("_img", Img(cell, "Img")).Set("txtTop", Txt(cell, "TxtTop")).Set("txtMiddle", mid)
				.Set("txtBottom", Txt(cell, "TxtBottom")).Set("txtBottomRight", Txt(cell, "TxtBottomRight")).Set("_checkMark", Check(cell));
		}

		/// <summary>
		/// Unit cells show an image, two texts and a single deck text.
		/// </summary>
		public static UnitTableViewController UnitTable(GameObject parent) {
			var t = Table<UnitTableViewController>(parent, "UnitTable", out var c, true, 720, 160);
			return t.Set("cellBase", c.AddComponent<UnitTableViewCell>().Set("img", Img(c, "Img")).Set("txtTop", Txt(c, "TxtTop"))
				.Set("txtBottom", Txt(c, "TxtBottom")).Set("txtDeck", new[] { Txt(c, "TxtDeck") }).Set("_checkMark", Check(c)));
		}

		/// <summary>
		/// Stage cells add a level text to the image and texts.
		/// </summary>
		public static BtlTableViewController BtlTable(GameObject parent) {
			var t = Table<BtlTableViewController>(parent, "StgTable", out var c);
			return t.Set("cellBase", c.AddComponent<BtlTableViewCell>().Set("img", Img(c, "Img")).Set("txtTop", Txt(c, "TxtTop"))
				.Set("txtLv", Txt(c, "TxtLv")).Set("txtBottom", Txt(c, "TxtBottom")).Set("_checkMark", Check(c)));
		}

		/// <summary>
		/// Quest cells have many texts, a background image and a "New!" icon, which show prints as
		/// [New!].
		/// </summary>
		public static QuestTableViewController QuestTable(GameObject parent) {
			var t = Table<QuestTableViewController>(parent, "QuestTable", out var c);
			return t.Set("cellBase", c.AddComponent<QuestTableViewCell>().Set("imgBg", Img(c, "ImgClr")).Set("txtNo", Txt(c, "TxtNo"))
				.Set("txtTitle", Txt(c, "TxtTitle")).Set("txtSts", Txt(c, "TxtSts")).Set("txtEx", Txt(c, "TxtEx")).Set("txtCp", Txt(c, "TxtCp"))
				.Set("txtLimit", Txt(c, "TxtLimit")).Set("txtJkn", Txt(c, "TxtJkn")).Set("txtSuuStg", Txt(c, "TxtSuuStg"))
				.Set("_new", New(c, "IconNew").gameObject).Set("_checkMark", Check(c)));
		}

		/// <summary>
		/// Three texts, besides the check mark every cell gets.
		/// </summary>
		public static SgTableViewController SgTable(GameObject parent) {
			var t = Table<SgTableViewController>(parent, "SgTable", out var c);
			return t.Set("cellBase", c.AddComponent<SgTableViewCell>().Set("txt0", Txt(c, "Txt0")).Set("txt1", Txt(c, "Txt1"))
				.Set("txt2", Txt(c, "Txt2")).Set("_checkMark", Check(c)));
		}

		/// <summary>
		/// An image and three texts, with the same check mark as the other cells.
		/// </summary>
		public static ItmTableViewController ItmTable(GameObject parent) {
			var t = Table<ItmTableViewController>(parent, "ItmTable", out var c);
			return t.Set("cellBase", c.AddComponent<ItmTableViewCell>().Set("img", Img(c, "Img")).Set("txt0", Txt(c, "Txt0"))
				.Set("txt1", Txt(c, "Txt1")).Set("txt2", Txt(c, "Txt2")).Set("_checkMark", Check(c)));
		}
	}
}
