/*
 * Forwards Unity's mouse events on this object's collider to the Main passed to Init. Enter, exit,
 * down and up each call the matching SelGomi method.
 */
using UnityEngine;

public class Gomi : MonoBehaviour {
	Main _main;
	
	//============================================================
	public	void	Init( Main main ){
		// Init has to run before any mouse event arrives, because every handler dereferences
		// _main.
		_main = main;
		
	}

	//============================================================
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	//============================================================
	void OnMouseEnter(){
		_main.SelGomiEnter();
	}

	//============================================================
	void OnMouseExit(){
		_main.SelGomiExit();
	}

	//============================================================
	void OnMouseDown(){
		_main.SelGomiDown();
	}

	//============================================================
	void OnMouseUp(){
		_main.SelGomiUp();
	}
}
