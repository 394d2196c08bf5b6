using System;

/// <summary>
/// The ok button of a popup: its label (null keeps the prefab's) and what it does before the popup
/// closes.
/// </summary>
public class PopupBtnOptions {
	public string okButtonTitle;
	public Action okButtonDelegate;
}
