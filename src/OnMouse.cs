/*
 * Unity mouse callbacks; all bodies are empty, so no mouse input is handled.
 */
using UnityEngine;

public class OnMouse : MonoBehaviour {

	void OnMouseEnter() {
	}
	
	void OnMouseExit() {
	}
	
	void OnMouseDown() {
	}

	void OnMouseUp() {
	}

}
