using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the player's CP (Save.Capital). Scene: _txt = the Text it writes.
/// </summary>
public class Capital : MonoBehaviour {
	[SerializeField] private Text _txt;

	public void Repaint() {
		_txt.text = Save.Capital + " CP";
	}
}
