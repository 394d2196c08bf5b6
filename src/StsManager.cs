using UnityEngine;

/// <summary>
/// A Manager whose screen shows one unit's stats (StsBtl) and skills (Wazas); the units screen
/// (CampUnit) is one.
/// </summary>
public class StsManager : Manager {
	[SerializeField] protected StsBtl _sts0;
	[SerializeField] protected Wazas _wazas;

	/// <summary>
	/// Both panels take their saved open/closed state.
	/// </summary>
	protected void InitSts() {
		_sts0.Init();
		_wazas.Init();
	}

	protected void ViewSts(Chara chr) {
		_sts0.View(chr);
	}

	protected void HideSts() {
		_sts0.Hide();
	}

	protected void ViewWaza(Chara chr) {
		_wazas.View(chr, null);
	}

	protected void HideWaza() {
		_wazas.Hide();
	}

	/// <summary>
	/// Skill toggles pick an attack only in battle; elsewhere they are shown but not pressable.
	/// </summary>
	protected void SetEnableWazas(bool val) {
		_wazas.Interactable(val);
	}
}
