using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The app's sound, made once per run by Manager.Init0 and kept across scene loads: one looping
/// BGM and the sound effects (SE_*, and the ME_WIN jingle), each group on its own AudioSource (fm).
/// Volumes come from Save.VolBgm / Save.VolSe; nothing plays while Save.FlgSound is off.
/// Clips are read from Resources/Sounds/&lt;name&gt;.
/// </summary>
public class AppSound : MonoBehaviour {
	public static AppSound instance;

	public const string SE_ON = "se_on";
	public const string SE_OFF = "se_off";
	public const string SE_BEHAVE = "se_behave";
	public const string SE_ATTACK = "se_attack";
	public const string SE_FIRE = "se_fire";
	public const string SE_SICK_START = "se_sick_start";
	public const string SE_SICK = "se_sick";
	public const string SE_KAIJO = "se_kaijo";
	public const string SE_ERASE = "se_erase";
	public const string SE_LVUP = "se_lvup";
	public const string SE_SHOUKAN = "se_shoukan";
	public const string SE_KENKYUU = "se_kenkyuu";
	public const string SE_HAKKEN = "se_hakken";
	public const string ME_WIN = "me_win";

	const string BGM = "BGM";
	const string SE = "SE";

	public AudioClip BGM_CAMP;
	public AudioClip BGM_READY_BTL;
	public AudioClip BGM_MAIN;
	public AudioClip BGM_MAIN2;

	/// <summary>The sources by group name; fm.Stop("SE") cuts every effect.</summary>
	public SoundGroups fm;

	bool _pausedBgm;
	Dictionary<string, AudioClip> _clips = new Dictionary<string, AudioClip>();

	void Awake() {
		if (instance != null && instance != this) {
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
		fm = new SoundGroups(gameObject);
		BGM_CAMP = Clip("bgm_camp");
		BGM_READY_BTL = Clip("bgm_ready_btl");
		BGM_MAIN = Clip("bgm_main");
		BGM_MAIN2 = Clip("bgm_main2");
	}

	AudioClip Clip(string nm) {
		AudioClip clip;
		if (!_clips.TryGetValue(nm, out clip)) {
			clip = Resources.Load<AudioClip>("Sounds/" + nm);
			if (clip == null) {
				clip = AudioClip.Create(nm, 1, 1, 44100, false);
			}
			_clips[nm] = clip;
		}
		return clip;
	}

	/// <summary>
	/// Plays an effect over the others at the SE volume, after delay seconds when given.
	/// </summary>
	public static void playSe(string se, float delay = 0f) {
		if (instance == null || !Save.FlgSound) {
			return;
		}
		if (delay > 0f) {
			instance.StartCoroutine(instance.PlaySeLater(se, delay));
		} else {
			instance.fm.Src(SE).PlayOneShot(instance.Clip(se), Save.VolSe);
		}
	}

	IEnumerator PlaySeLater(string se, float delay) {
		yield return new WaitForSeconds(delay);
		playSe(se);
	}

	/// <summary>
	/// Loops the clip from its start; the same clip already playing just goes on. While muted the
	/// clip is kept for RestartBgm.
	/// </summary>
	public void StartBgm(AudioClip clip) {
		AudioSource src = fm.Src(BGM);
		if (src.clip == clip && src.isPlaying) {
			return;
		}
		src.Stop();
		src.clip = clip;
		src.loop = true;
		src.volume = Save.VolBgm;
		_pausedBgm = false;
		if (Save.FlgSound) {
			src.Play();
		}
	}

	public void StopBgm() {
		fm.Stop(BGM);
		fm.Src(BGM).clip = null;
		_pausedBgm = false;
	}

	public void PauseBgm() {
		AudioSource src = fm.Src(BGM);
		if (src.isPlaying) {
			src.Pause();
			_pausedBgm = true;
		}
	}

	/// <summary>
	/// Goes on from where PauseBgm stopped, or starts the kept clip (one set while muted).
	/// </summary>
	public void RestartBgm() {
		AudioSource src = fm.Src(BGM);
		if (!Save.FlgSound || src.clip == null || src.isPlaying) {
			return;
		}
		if (_pausedBgm) {
			src.UnPause();
		} else {
			src.Play();
		}
		_pausedBgm = false;
	}

	public void SetBgmVolume(float val) {
		fm.Src(BGM).volume = val;
	}
}

/// <summary>
/// Sound groups by name ("BGM", "SE"), one AudioSource each on the owner, made on first use.
/// </summary>
public class SoundGroups {
	GameObject _owner;
	Dictionary<string, AudioSource> _srcs = new Dictionary<string, AudioSource>();

	public SoundGroups(GameObject owner) {
		_owner = owner;
	}

	public AudioSource Src(string group) {
		AudioSource src;
		if (!_srcs.TryGetValue(group, out src)) {
			src = _owner.AddComponent<AudioSource>();
			_srcs[group] = src;
		}
		return src;
	}

	public void Stop(string group) {
		Src(group).Stop();
	}
}
