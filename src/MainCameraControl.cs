/*
 * Empty MonoBehaviour; its Awake, Start and Update do nothing.
 */
using UnityEngine;

public class MainCameraControl : MonoBehaviour {

	void Awake () {

	}

	void Start () {
	
	}

	void Update () {
	}
}
