using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// New! ボタンのアニメーション
public class AnmNew : MonoBehaviour {

    // 目的表示場所から上に動くサイズ
    float NY = 8f;
    float _svY;
    /// <summary>
    /// The first enable stores the resting Y; later calls snap back to it, so tweens cut short by a
    /// hide don't leave the badge drifting.
    /// </summary>
    bool _sumiSv;   // 再表示時用

    //--------------------------
    
    void OnEnable() {
        // OnEnable restarts the bounce each time the badge is shown again, from its resting Y;
        // the coroutine stops when the object is disabled.
        if (_sumiSv) {
            InitAnim();
        }
        StartCoroutine("AnmProc");
    }

    // Use this for initialization
	void Start () {
        InitAnim();
	}
	
	// Update is called once per frame
	void Update () {

	}

    IEnumerator AnmProc() {
        while (true) {
            Anim0();
            // The 0.4 s wait covers the 0.3 s rise; the 2 s wait covers the 1 s drop plus a pause.
            // Shorter waits would let MoveBy tweens overlap and drift off the resting Y.
            yield return new WaitForSeconds(0.4f);
            Anim();
            yield return new WaitForSeconds(2f);
        }
    }

    // アニメーション１..アニメーション値の初期化
    public void InitAnim() {

        iTween.Stop(gameObject);

        if (! _sumiSv) {
            _svY = gameObject.transform.position.y;
            _sumiSv = true;
        } else {
            Vector3 v = gameObject.transform.position;
            v.y = _svY;
            gameObject.transform.position = v;
        }
    }

    // アニメーション２
    public void Anim0() {
        iTween.MoveBy(gameObject, iTween.Hash(
            "time", 0.3f,
            "y", NY,
            "easeType", "easeOutSine"
        ));
    }

    // アニメーション
    public void Anim() {

        iTween.MoveBy(gameObject, iTween.Hash(
            "time", 1f,
            "y", -NY,
            "easeType", "easeOutBounce"
        ));
    }
}
