using UnityEngine;
using UnityEngine.UI;
using static Host.Ui;

namespace Host {
	// The scene "Battle": root "Main" (Main), the two cameras, the board's tile template, the mark, the trash area and
	// the battle UI, bound by field name as a scene file binds them.
	static class BattleScene {
		public static void Register() => EngineHost.RegisterScene("Battle", Build);

		static Material Mat(string name) => new Material(Shader.Find(name));

		static void Build() {
			var main = new GameObject("Main").AddComponent<Main>();
			var cam3 = Cam("Camera3D");
			var cam2 = Cam("Camera2D");

			// tile template (it is also tile 3,1): Mas + renderer; "Target" takes the mouse, 12 lines show skill ranges
			var mats = new[] { Mat("MasPlayer"), Mat("MasEnemy"), Mat("MasNeutral") };
			var ground = Obj(null, "Ground");
			ground.AddComponent<Mas>();
			ground.AddComponent<Renderer>().sharedMaterial = mats[2];
			var target = Obj(ground, "Target");
			target.AddComponent<SpriteRenderer>();
			target.AddComponent<Target>();
			var lines = Obj(ground, "TargetLines");
			for (int i = 0; i < 12; i++) Obj(lines, "TargetLine" + i).AddComponent<Renderer>().sharedMaterial = Mat("Line");

			var mark = Obj(null, "Mark", 0, 0, -1);
			mark.AddComponent<SpriteRenderer>();
			var gomi = Obj(null, "Gomi", 2.5f, -2.5f).AddComponent<Gomi>();
			gomi.gameObject.AddComponent<SpriteRenderer>();

			var canvas = Canvas();
			var cv = canvas.gameObject;
			var bg = Img(cv, "ImgBg");
			var infArea = Inf(cv, "InfArea");
			var infTurn = Inf(cv, "InfTurn");
			var inf2 = Inf(cv, "Inf2");

			// a unit's mini status: HP bar, LV, the damage number and the level-up text (shown when they play)
			var minis = Go(cv, "Minis");
			var mini = Go(minis, "BaseMini");
			Sld(mini, "BarHp", 1);
			Txt(mini, "TxtLv");
			var num = Go(mini, "Num", false);
			Txt(num, "Txt");
			var lvup = Go(mini, "Lvup", false);
			Txt(lvup, "Txt");
			mini.AddComponent<MiniSts>().Set("_num", num.AddComponent<Num>()).Set("_lvup", lvup.AddComponent<AnmLvup>());

			var sts = Prefabs.Sts(cv);
			var wazas = Prefabs.Wazas(cv, main);
			Txt(cv, "TxtMsg");
			var menuTgl = Menu(cv, "MenuTgl");

			var menu = Go(cv, "Menu");
			Btn(menu, "BtnAuto", "自动", main, "OnMenuAuto");
			Btn(menu, "BtnPass", "跳过", main, "OnMenuPass");
			Btn(menu, "BtnQuit", "逃走", main, "OnMenuQuit");

			main.Set("_imgBg", bg).Set("_infArea", infArea).Set("_infTurn", infTurn).Set("_inf2", inf2).Set("_menuTgl", menuTgl)
				.Set("Camera3D", cam3).Set("Camera2D", cam2).Set("_baseGround", ground).Set("_matMass", mats).Set("_mark", mark)
				.Set("_gomi", gomi).Set("_canvas", canvas)
				.Set("_btnTop", Btn(cv, "BtnTop", "战斗开始", main, "OnClickRestart", null, false))
				.Set("_btnBottom", Btn(cv, "BtnBottom", "结束", main, "OnClickBtn1", null, false))
				.Set("_btnCenter0", Btn(cv, "BtnCenter0", "下一关", main, "OnClickRestart", null, false))
				.Set("_btnCenter1", Btn(cv, "BtnCenter1", "结束", main, "OnClickBtn1", null, false))
				.Set("_btnCenter2", Btn(cv, "BtnCenter2", "提升难度", main, "OnClickBtn2", null, false))
				.Set("_btnItm", Btn(cv, "BtnItm", "灵药", main, "OnClickBtnItm", null, false))
				.Set("_tglAuto", Tgl(cv, "TglAuto", "自动", false, null, main, "OnChgTglAuto"))
				.Set("_menu", menu).Set("_txtWin0", Txt(cv, "TxtWin0")).Set("_txtWin1", Txt(cv, "TxtWin1"))
				.Set("_baseMini", mini).Set("_sts0", sts).Set("_wazas", wazas);
		}
	}
}
