using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Helper on a UI Button (its label is the child "Text"): shows it with a label, hides it, greys
/// it out. The Button's onClick goes to the owner's OnClickBtn.
/// </summary>
public class Btn : MonoBehaviour {

	public void StartBtn(string str) {
		SetText(str);
		SetInteractive(true);
		gameObject.SetActive(true);
	}

	public void StopBtn() {
		gameObject.SetActive(false);
	}

	public void SetText(string str) {
		transform.FindChild("Text").GetComponent<Text>().text = str;
	}

	public void SetInteractive(bool val) {
		GetComponent<Button>().interactable = val;
	}
}
