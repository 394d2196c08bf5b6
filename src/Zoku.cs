/*
 * Shows the icon Data.ZokuSpr returns for a ZOKU value, hiding it for ZOKU.none.
 */
using UnityEngine;
using UnityEngine.UI;

public class Zoku : MonoBehaviour {
	[SerializeField]	private Image _imgZoku;
	[SerializeField]	private Sprite[] _sprZokus;

	public void View(Data.ZOKU zoku){
		_imgZoku.gameObject.SetActive (zoku!=Data.ZOKU.none);
		_imgZoku.sprite = Data.ZokuSpr (zoku);
	}

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
