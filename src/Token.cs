using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the moving pieces (Monster, Num, AnmLvup, Effect): position and scale helpers, a
/// velocity, and the sprite and colour of the SpriteRenderer on the same object. Vanish hides the
/// piece, which gives it back to its TokenMgr pool.
/// </summary>
public class Token : MonoBehaviour {
	Vector2 _v;	// 速度(1秒あたり)

	public float X {
		get {return transform.position.x;}
		set {
			Vector3 pos = transform.position;
			pos.x = value;
			transform.position = pos;
		}
	}
	public float Y {
		get {return transform.position.y;}
		set {
			Vector3 pos = transform.position;
			pos.y = value;
			transform.position = pos;
		}
	}
	public float ScaleX {
		get {return transform.localScale.x;}
		set {
			Vector3 sc = transform.localScale;
			sc.x = value;
			transform.localScale = sc;
		}
	}
	public float ScaleY {
		get {return transform.localScale.y;}
		set {
			Vector3 sc = transform.localScale;
			sc.y = value;
			transform.localScale = sc;
		}
	}
	public float Alpha {
		get {return GetComponent<SpriteRenderer>().color.a;}
		set {
			SpriteRenderer sr = GetComponent<SpriteRenderer>();
			Color col = sr.color;
			col.a = value;
			sr.color = col;
		}
	}

	public void SetSprite(Sprite spr) {
		GetComponent<SpriteRenderer>().sprite = spr;
	}

	/// <summary>
	/// Sets the tint; the alpha stays.
	/// </summary>
	public void SetColor(float r, float g, float b) {
		GetComponent<SpriteRenderer>().color = new Color(r, g, b, Alpha);
	}

	/// <summary>
	/// dir in degrees (0 = right, 90 = up), speed in units per second.
	/// </summary>
	public void SetVelocity(float dir, float speed) {
		float rad = dir * Mathf.Deg2Rad;
		_v = new Vector2(Mathf.Cos(rad), Mathf.Sin(rad)) * speed;
	}

	// LateUpdate: the subclasses have their own Update.
	protected void LateUpdate() {
		if (_v == Vector2.zero) {return;}
		X += _v.x * Time.deltaTime;
		Y += _v.y * Time.deltaTime;
	}

	public void Vanish() {
		_v = Vector2.zero;
		gameObject.SetActive(false);
	}

	public void DestroyObj() {
		Destroy(gameObject);
	}
}

/// <summary>
/// Pool of at most size pieces made from the prefab "Prefabs/" + prefabName (a GameObject with a T
/// on its root). Add reuses a vanished piece or makes a new one; null when all are in use.
/// </summary>
public class TokenMgr<T> where T : Token {
	GameObject _prefab;
	int _size;
	List<T> _tokens = new List<T>();

	public TokenMgr(string prefabName, int size) {
		_prefab = Resources.Load("Prefabs/" + prefabName) as GameObject;
		_size = size;
	}

	public T Add(float x, float y, float dir, float speed) {
		// Pieces destroyed with their scene drop out of the pool.
		_tokens.RemoveAll(t => (Token)t == null);
		T tk = _tokens.Find(t => !t.gameObject.activeSelf);
		if (tk == null) {
			if (_prefab == null || _tokens.Count >= _size) {return null;}
			tk = Object.Instantiate(_prefab).GetComponent<T>();
			_tokens.Add(tk);
		}
		tk.gameObject.SetActive(true);
		tk.X = x;
		tk.Y = y;
		tk.SetVelocity(dir, speed);
		return tk;
	}
}
