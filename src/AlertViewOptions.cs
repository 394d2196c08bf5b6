/*
 * Plain settings for an alert dialog: two button captions with callbacks, an image and its height.
 */
using System;
using UnityEngine;

public class AlertViewOptions {

	public string cancelButtonTitle;
	public Action cancelButtonDelegate;
	public string okButtonTitle;
	public Action okButtonDelegate;
	public Sprite spr;
	public float himg; // 0までは1でそれ以上なら比率
}
