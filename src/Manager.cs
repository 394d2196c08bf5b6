using UnityEngine;

/// <summary>
/// Base of the scene roots (Main for Battle, Camp for the camp) and of the screens built on them.
/// </summary>
public class Manager : MonoBehaviour {

	/// <summary>
	/// The app-wide start, done once per run after Data.Load and Save.Init: the saved profile
	/// replaces the new one Save.Init made (LoadDt also builds the clear and title tables), the
	/// mute setting is read, and AppSound is made. AppSound lives across scene loads, so finding
	/// it means this run has already started; later scenes keep the profile in memory.
	/// </summary>
	protected void Init0() {
		if (AppSound.instance != null) {
			return;
		}
		Save.LoadDt();
		Save.LoadConfig();
		new GameObject("AppSound").AddComponent<AppSound>();
	}

	public void ConfEnd() {
		isConfEnd = true;
		AlertViewController.Show("确认", "要退出游戏吗？", new AlertViewOptions {
			cancelButtonTitle = "否",
			cancelButtonDelegate = () => {
				isConfEnd = false;
			},
			okButtonTitle = "是",
			okButtonDelegate = () => {
				Application.Quit();
			}
		});
	}

	/// <summary>
	/// Guards the exit dialog so holding the back key does not open it repeatedly.
	/// </summary>
	protected bool isConfEnd;
}
