using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Dialog with a title, a message, an optional picture and cancel / ok buttons, made from the prefab
/// "Prefabs/UI/AlertView" (a root with a Canvas and this component). Prefab fields: _txtTitle,
/// _txtMsg (Text), _img (Image), _btnCancel, _btnOk (Button, label in child "Text"); Show wires their onClick.
/// </summary>
public class AlertViewController : ViewController {
	[SerializeField] private Text _txtTitle;
	[SerializeField] private Text _txtMsg;
	[SerializeField] private Image _img;
	[SerializeField] private Button _btnCancel;
	[SerializeField] private Button _btnOk;
	private AlertViewOptions _options;
	private bool _closed;

	/// <summary>
	/// Without options there is only an "OK" button; a null cancelButtonTitle hides the cancel
	/// button. A button closes the dialog and then runs its delegate, which may open the next one.
	/// </summary>
	public static AlertViewController Show(string title, string msg, AlertViewOptions options = null) {
		GameObject prefab = Resources.Load("Prefabs/UI/AlertView") as GameObject;
		AlertViewController alert = Instantiate(prefab).GetComponent<AlertViewController>();
		alert.Init(title, msg, options ?? new AlertViewOptions());
		return alert;
	}

	private void Init(string title, string msg, AlertViewOptions options) {
		_options = options;
		_txtTitle.text = title;
		_txtMsg.text = msg;
		InitBtn(_btnOk, options.okButtonTitle ?? "OK", () => {Close(_options.okButtonDelegate);});
		InitBtn(_btnCancel, options.cancelButtonTitle, () => {Close(_options.cancelButtonDelegate);});
		_img.gameObject.SetActive(options.spr != null);
		if (options.spr != null) {
			_img.sprite = options.spr;
			_img.SetNativeSize();
			// himg above 0 is the height the picture is scaled to, keeping its proportions.
			if (options.himg > 0) {
				Vector2 size = _img.rectTransform.sizeDelta;
				_img.rectTransform.sizeDelta = size * (options.himg / size.y);
			}
		}
	}

	private void InitBtn(Button btn, string str, UnityEngine.Events.UnityAction act) {
		btn.gameObject.SetActive(str != null);
		if (str == null) {return;}
		btn.transform.FindChild("Text").GetComponent<Text>().text = str;
		btn.onClick.AddListener(act);
	}

	private void Close(System.Action dlg) {
		if (_closed) {return;}
		_closed = true;
		Destroy(gameObject);
		if (dlg != null) {dlg();}
	}
}
