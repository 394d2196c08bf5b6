using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of the popups made from the prefabs "Prefabs/UI/Popup*" (each a root with a Canvas and the
/// popup's own component). Prefab: _btnOk = the ok Button (label in child "Text"); Show wires its onClick.
/// </summary>
public class PopupBase : MonoBehaviour {
	[SerializeField] protected Button _btnOk;
	private PopupBtnOptions _options;
	private bool _closed;

	/// <summary>
	/// Makes the popup from prefab, labels its ok button and opens it.
	/// </summary>
	public static PopupBase Show(GameObject prefab, PopupBtnOptions options) {
		PopupBase popup = Instantiate(prefab).GetComponent<PopupBase>();
		popup._options = options ?? new PopupBtnOptions();
		if (popup._options.okButtonTitle != null) {
			popup._btnOk.transform.FindChild("Text").GetComponent<Text>().text = popup._options.okButtonTitle;
		}
		popup._btnOk.onClick.AddListener(popup.OnClickBtnOk);
		popup.StartAnimOpen();
		return popup;
	}

	/// <summary>
	/// The popup grows to its size as it opens.
	/// </summary>
	protected virtual void StartAnimOpen() {
		iTween.ScaleFrom(gameObject, iTween.Hash("time", 0.3f, "x", 0.5f, "y", 0.5f, "easeType", "easeOutBack"));
	}

	/// <summary>
	/// The ok button runs the delegate, then closes the popup (once).
	/// </summary>
	public void OnClickBtnOk() {
		if (_closed) {return;}
		if (_options.okButtonDelegate != null) {_options.okButtonDelegate();}
		Dismiss(0);
	}

	public void Dismiss(float delay) {
		_closed = true;
		Destroy(gameObject, delay);
	}
}
