using UnityEngine;
using UnityEngine.UI;
using static Host.Ui;

namespace Host {
	// The scene "Camp": root "Camp" (Camp) and its canvas: the tab bar, the five tab contents (battle with its
	// challenge tab, units, items, encyclopedia, titles), the settings panel and the loading cover.
	static class CampScene {
		public static void Register() => EngineHost.RegisterScene("Camp", Build);

		static void Build() {
			// The Camp root comes first, as the tab toggles bind their handler to it.
			var camp = new GameObject("Camp").AddComponent<Camp>();
			Cam("Camera");
			var canvas = Canvas();
			var cv = canvas.gameObject;
			var bg = Img(cv, "ImgBg");

			var bar = Go(cv, "Tabs");
			var grp = bar.AddComponent<ToggleGroup>();
			string[] names = { "TglBtl", "TglUnit", "TglItm", "TglZkn", "TglSg" }, labels = { "战斗", "队员", "道具", "图鉴", "称号" };
			var tabs = new Toggle[5];
			var news = new AnmNew[5];
			for (int i = 0; i < 5; i++) {
				// The tab index goes to OnChgTab; the units tab (1) starts on.
				tabs[i] = Tgl(bar, names[i], labels[i], i == 1, grp, camp, "OnChgTab", i);
				// Items and titles get no badge; their slots in _newTabs stay null.
				if (i != 2 && i != 4) news[i] = New(tabs[i].gameObject, "IconNew", false);
			}
			var btnOpt = Btn(cv, "BtnOption", "设置", camp, "OnClickOption");

			var btl = Battle(cv);
			var unit = Units(cv, btl);
			var itm = Go(cv, "TabItm");
			var itmTable = Prefabs.ItmTable(itm);
			var zkn = Zkn(cv);
			var sg = Sg(cv);
			var opt = Option(cv, camp);

			var loading = Img(cv, "Loading");
			var lc = loading.gameObject.AddComponent<Canvas>();
			// An overriding Canvas with an Image: Game treats this as the cover that blocks clicks
			// on everything outside it.
			lc.overrideSorting = true;
			lc.sortingOrder = 20;
			Txt(loading.gameObject, "Txt", "Loading...");

			camp.Set("_canvas", canvas).Set("_imgBg", bg).Set("_loading", loading).Set("_tabs", tabs)
				.Set("_contents", new[] { btl.gameObject, unit.gameObject, itm, zkn.gameObject, sg.gameObject })
				.Set("_newTabs", news).Set("_campUnit", unit).Set("_itmTable", itmTable).Set("_option", opt)
				.Set("_newOption", New(btnOpt.gameObject, "IconNew", false));
		}

		static Inf1[] Infs(GameObject parent, string name, int n) {
			var go = Go(parent, name);
			var a = new Inf1[n];
			// Children are named after the parent with its trailing s's trimmed, e.g. "InfStgs"
			// gives "InfStg0" to "InfStg2".
			for (int i = 0; i < n; i++) a[i] = Inf(go, name.TrimEnd('s') + i);
			return a;
		}

		// Battle tab: area menu, stage list, its record and reward, LV picker, start; the second inner tab is CampQuest.
		static CampBtl Battle(GameObject cv) {
			var go = Go(cv, "TabBtl");
			var b = go.AddComponent<CampBtl>();
			var infArea = Inf(go, "InfArea");
			var lvs = Go(go, "InfLvs");
			var infLvs = new SuuPerInf[4];
			for (int i = 0; i < 4; i++) infLvs[i] = SuuPer<SuuPerInf>(lvs, "InfLv" + i);
			var bar = Go(go, "Tabs");
			var grp = bar.AddComponent<ToggleGroup>();
			// The stage tab starts on and its Quest content starts inactive.
			var t0 = Tgl(bar, "TglStg", "关卡", true, grp, b, "OnChgTab", 0);
			var t1 = Tgl(bar, "TglQuest", "挑战", false, grp, b, "OnChgTab", 1);
			var anNew = New(t1.gameObject);

			var stg = Go(go, "Stages");
			var menuArea = Menu(stg, "MenuArea", false, true);
			var table = Prefabs.BtlTable(stg);
			var infStgs = Infs(stg, "InfStgs", 3);
			var menuLv = Menu(stg, "MenuLv");
			var btn = BtnH(stg, "Btn", "战斗开始", b, "OnClickBtn", false);

			var qgo = Go(go, "Quest", false);
			var q = qgo.AddComponent<CampQuest>();
			var qMenu = Menu(qgo, "MenuQuest", false);
			var qTable = Prefabs.QuestTable(qgo);
			var qInfs = Infs(qgo, "InfStgs", 3);
			// _infStgsBase is the "InfStgs" parent that Infs made.
			q.Set("_table", qTable).Set("_infStgs", qInfs).Set("_infStgsBase", qInfs[0].transform.parent.gameObject).Set("_tglMenu", qMenu)
				.Set("_btn", BtnH(qgo, "Btn", "开始", q, "OnClickBtn", false));

			return b.Set("_infArea", infArea).Set("_infLvs", infLvs).Set("_infStgs", infStgs).Set("_infStgsBase", infStgs[0].transform.parent.gameObject)
				.Set("_contents", new[] { stg, qgo }).Set("_tabs", new[] { t0, t1 }).Set("_new", anNew).Set("_table", table)
				.Set("_menuArea", menuArea).Set("_menuTgl", menuLv).Set("_btn", btn);
		}

		// Units tab: filters, the unit list, a unit's stats/skills/teams, release / summon / add-slot buttons.
		static CampUnit Units(GameObject cv, CampBtl btl) {
			var go = Go(cv, "TabUnit");
			var u = go.AddComponent<CampUnit>();
			var cap = Prefabs.Capital(go);
			var menuTgl = Menu(go, "MenuTgl");
			var menuLv = Menu(go, "MenuLv", false);
			var menuSort = Menu(go, "MenuSort", false);
			var table = Prefabs.UnitTable(go);
			var sts = Prefabs.Sts(go);
			var wazas = Prefabs.Wazas(go);

			var deck = Go(go, "MenuDeck");
			// The deck row is an inactive template.
			var row = Go(deck, "Row", false);
			var rowTgl = Tgl(row, "Tgl", "");
			var md = deck.AddComponent<MenuDeck>().Set("_rowBase", row.AddComponent<MenuDeckRow>()
				.Set("_txt", Txt(row, "Txt")).Set("_txtTgl", rowTgl.transform.Find("Label").GetComponent<Text>()).Set("_tgl", rowTgl));

			var btn = BtnH(go, "Btn", "舍弃", u, "OnClickBtn", false);
			// Both buttons call the same OnClickBtn handler.
			var btn2 = BtnH(go, "Btn2", "进行召唤", u, "OnClickBtn", false);
			var fade = Img(go, "Fade", false).gameObject.AddComponent<Fade>();
			return u.Set("_sts0", sts).Set("_wazas", wazas).Set("_campBtl", btl).Set("_capital", cap).Set("_fade", fade).Set("_menuDeck", md)
				.Set("_menuTgl", menuTgl).Set("_menuLv", menuLv).Set("_menuSort", menuSort).Set("_unitTable", table)
				.Set("_btn", btn).Set("_btn2", btn2).Set("_newBtn2", New(btn2.gameObject, "IconNew", false));
		}

		// Encyclopedia tab: tribe count, filters, the list, a monster's stats/skills/records, research.
		static CampZkn Zkn(GameObject cv) {
			var go = Go(cv, "TabZkn");
			var z = go.AddComponent<CampZkn>();
			var kei = SuuPer<KeitouInf>(go, "KeitouInf");
			var menuTgl = Menu(go, "MenuTgl");
			var menuKei = Menu(go, "MenuKei", false);
			var menuSort = Menu(go, "MenuSort", false);
			var table = Prefabs.ZknTable(go, "ZknTable");
			var sts = Prefabs.Sts(go);
			var wazas = Prefabs.Wazas(go);
			var rekis = Infs(go, "Rekis", 4);
			var btn = BtnH(go, "Btn", "研究", z, "OnClickBtn", false);
			return z.Set("_sts0", sts).Set("_wazas", wazas).Set("_rekiBase", rekis[0].transform.parent.gameObject).Set("_unitTable", table)
				.Set("_keitouInf", kei).Set("_btn", btn).Set("_menuSort", menuSort).Set("_menuTgl", menuTgl).Set("_menuKei", menuKei)
				.Set("_newKenkyuu", New(menuTgl.gameObject, "IconNewKenkyuu", false)).Set("_rekis", rekis);
		}

		// Titles tab: earned count, category filter, "earned only", the list and the selected title's description.
		static CampSg Sg(GameObject cv) {
			var go = Go(cv, "TabSg");
			var s = go.AddComponent<CampSg>();
			return s.Set("_infHead", Inf(go, "InfHead")).Set("_tglMenu", Menu(go, "MenuSg", false))
				.Set("_tglSumi", Tgl(go, "TglSumi", "只显示已获得", false, null, s, "OnChgTglSumi"))
				.Set("_table", Prefabs.SgTable(go)).Set("_txtEx", Txt(go, "TxtEx"));
		}

		// Settings panel (the script binds its sliders and toggle itself).
		static GameObject Option(GameObject cv, Camp camp) {
			var go = Go(cv, "Option");
			var o = go.AddComponent<CampOption>();
			var rk = BtnH(go, "BtnRanking", "排行榜", o, "OnClickBtnRanking");
			o.Set("_slideBgm", Sld(go, "SlideBgm")).Set("_slideSe", Sld(go, "SlideSe")).Set("_slideSpd", Sld(go, "SlideSpd"))
				.Set("_tglAnm", Tgl(go, "TglAnm", "技能动画")).Set("_btnEnd", BtnH(go, "BtnEnd", "结束游戏", o, "OnClickBtnEnd"))
				.Set("_btnSupport", BtnH(go, "BtnSupport", "客服支援", o, "OnClickBtnSupport")).Set("_btnRanking", rk)
				.Set("_newRanking", New(rk.gameObject, "IconNew", false));
			Btn(go, "BtnNetSave", "云端保存", o, "OnClickBtnNetSave");
			Btn(go, "BtnAllDelete", "从最初开始", o, "OnClickBtnAllDelete");
			// Closing calls the same Camp handler as BtnOption.
			Btn(go, "BtnClose", "关闭", camp, "OnClickOption");
			return go;
		}
	}
}
