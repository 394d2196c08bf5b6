/*
 * Shows a heading and a value in two serialized UI Text fields, and can recolor either field or
 * both at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class Inf1 : MonoBehaviour {
	[SerializeField] private Text _txtHead;
	[SerializeField] private Text _txtVal;

	public void View(string head, string val) {
		_txtHead.text = head;
		_txtVal.text = val;
	}
	public void SetHeadColor(Color col) {
		_txtHead.color = col;
	}
	public void SetValColor(Color col) {
		_txtVal.color = col;
	}
	public void SetColor(Color col) {
		SetHeadColor(col);
		SetValColor(col);
	}
	private void Start () {}
	private void Update () {}
}
