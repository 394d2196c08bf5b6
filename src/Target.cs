using UnityEngine;

/// <summary>
/// The marker of a board tile (the child "Target" of each Mas, with the collider): it spins while
/// the tile can be picked and passes the pointer events on to its Mas, as Gomi does for Main.
/// </summary>
public class Target : MonoBehaviour {
	Mas _mas;

	public void Init(Mas mas) {
		_mas = mas;
	}

	public void StartRotate() {
		StopRotate();
		iTween.RotateTo(gameObject, iTween.Hash("z", 180, "time", 1f, "easeType", "linear", "loopType", "loop"));
	}

	public void StopRotate() {
		iTween.Stop(gameObject);
		transform.localRotation = Quaternion.identity;
	}

	void OnMouseEnter() {
		_mas.MouseEnter();
	}

	void OnMouseExit() {
		_mas.MouseExit();
	}

	void OnMouseDown() {
		_mas.MouseDown();
	}

	void OnMouseUp() {
		_mas.MouseUp();
	}
}
