// Stands in for AdMobManager, the game's wrapper of the AdMob ads plug-in (interstitial and rewarded video ads).
// No ads: an ad "plays" for a few seconds of game time on a hidden DontDestroyOnLoad object, printed (as the host shows),
// then the callback runs (interstitial: closed = true; rewarded: RESULT_REWARD.ok). While one plays, another is
// refused (the Display* call returns false and its callback never runs).
using System;
using System.Collections;
using UnityEngine;

public class AdMobManager : MonoBehaviour {
	public enum RESULT_REWARD { ok, cancel, notready }

	const float AD_SECONDS = 2f;
	static AdMobManager _inst;
	bool _playing;

	static AdMobManager Inst {
		get {
			if (_inst == null) {
				var go = new GameObject("AdMobManager");
				DontDestroyOnLoad(go);
				_inst = go.AddComponent<AdMobManager>();
			}
			return _inst;
		}
	}

	/// <summary>Shows an interstitial ad; callback(true) when it is closed. False if it cannot be shown now.</summary>
	public static bool DisplayInterstitial(Action<bool> callback) {
		return Inst.Play("interstitial", () => { if (callback != null) callback(true); });
	}

	/// <summary>Shows a rewarded video ad; callback(RESULT_REWARD.ok) when it was watched to the end.</summary>
	public static bool DisplayReward(Action<RESULT_REWARD> callback) {
		return Inst.Play("rewarded", () => { if (callback != null) callback(RESULT_REWARD.ok); });
	}

	bool Play(string kind, Action done) {
		if (_playing) {
			Debug.Log("AdMob: " + kind + " ad not ready (another ad is playing)");
			return false;
		}
		_playing = true;
		Console.WriteLine("AdMob: showing " + kind + " ad (" + AD_SECONDS + " s)");
		StartCoroutine(Run(kind, done));
		return true;
	}

	IEnumerator Run(string kind, Action done) {
		yield return new WaitForSeconds(AD_SECONDS);
		_playing = false;
		Console.WriteLine("AdMob: " + kind + " ad finished");
		done();
	}
}
