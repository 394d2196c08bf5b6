using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Screen overlay: an Image on this object. FadeIn shows it and tweens its alpha from one value to
/// another; it is hidden again when it ends clear.
/// </summary>
public class Fade : MonoBehaviour {

	public void FadeIn(float time, float from, float to) {
		gameObject.SetActive(true);
		UpdateFade(from);
		iTween.ValueTo(gameObject, iTween.Hash(
			"time", time,
			"from", from,
			"to", to,
			"onupdate", "UpdateFade",
			"oncomplete", "CompleteFade",
			"oncompleteparams", to));
	}

	private void UpdateFade(float val) {
		Image img = GetComponent<Image>();
		Color col = img.color;
		col.a = val;
		img.color = col;
	}

	private void CompleteFade(float val) {
		UpdateFade(val);
		if (val <= 0) {gameObject.SetActive(false);}
	}
}
