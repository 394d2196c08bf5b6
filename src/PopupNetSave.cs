/*
 * Popup for cloud save and load. Show loads the prefab from Resources on the first call and keeps
 * it in the static field for later calls, then opens it through PopupBase.Show. Start fills the ID
 * label and the input field from Save.GetStrPswd. The save and load buttons each ask for
 * confirmation in an alert. On OK they call Camp.Instance.NetSave or NetLoad with this popup's
 * Canvas.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupNetSave : PopupBase {
	[SerializeField]
	private Text	_txtID;
	[SerializeField]
	private InputField	_inputID;

    static GameObject prefab = null;

    public static PopupBase Show(PopupBtnOptions options = null)
    {
        if (prefab == null)
        {
            prefab = Resources.Load("Prefabs/UI/PopupNetSave") as GameObject;
        }

        // The as-cast yields null if the opened instance is not a PopupNetSave. The result is
        // returned typed as PopupBase.
        var popup = PopupBase.Show(prefab, options) as PopupNetSave;
        return popup;
    }

    //============================================================
	//セーブボタン
	//============================================================
	public	void	OnClickBtnSave(){
        AlertViewController.Show(
            "保存到云端",
            "将为您保存现在的进度。\n确定要保存吗？",
            new AlertViewOptions
            {
                cancelButtonTitle = "否",
                cancelButtonDelegate = delegate { },
                okButtonTitle = "是",
                okButtonDelegate = delegate
                {
		        	// NetSave gets this popup's Canvas and null for its second argument.
		        	Camp.Instance.NetSave( GetComponent<Canvas>(), null );
                }
            }
        );
	}
	
	//============================================================
	//ロードボタン
	//============================================================
	public	void	OnClickBtnLoad(){
        AlertViewController.Show(
                    "读取云存档",
                    "会覆盖现有的进度。\n确定要读取吗？",
                    new AlertViewOptions
                    {
                        cancelButtonTitle = "否",
                        cancelButtonDelegate = delegate { },
                        okButtonTitle = "是",
                        okButtonDelegate = delegate
                        {
                            // The ID is read from the input field when OK is pressed, not when the
                            // load button was clicked.
                            var id = _inputID.text;
                            Camp.Instance.NetLoad(id, GetComponent<Canvas>());
                        }
                    }
            );
	}

	// Use this for initialization
	void Start () {
		string p = Save.GetStrPswd();
		_txtID.text = "ID:" + p;
		_inputID.text = p;
	}
	
	// Update is called once per frame
	void Update () {
	}
}
