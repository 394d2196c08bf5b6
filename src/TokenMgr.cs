/*
 * Loads comma-separated tables from Resources into typed records, and defines a fading effect
 * token. MasterTableBase reads a text asset, takes its first row as column names and builds one T
 * for each later row. MasterBase assigns each column to the property with the same name by
 * reflection. Effect spawns from static TokenMgr pools and fades out through iTween.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class MasterBase {
	public void Load(Dictionary<string, string> param) {
		foreach (string key in param.Keys) {
			SetField(key, param[key]);
		}
	}

	private void SetField(string key, string value) {
		var target = this.GetType().GetProperty(key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		// Only int, string and double properties are filled; values for other property types are
		// ignored.
		if (target.PropertyType == typeof(int)) {
			target.SetValue(this, int.Parse(value), null);
		} else if (target.PropertyType == typeof(string)) {
			target.SetValue(this, value, null);
		} else if (target.PropertyType == typeof(double)) {
			target.SetValue(this, double.Parse(value), null);
		}
	}
}

public class MasterTableBase<T> where T : MasterBase, new() {
	protected List<T> masters;
	public List<T> All {
		get {return this.masters;}
	}

	public void Load(string filePath) {
		var resource = (TextAsset)Resources.Load(filePath, typeof(TextAsset));

		string srcText = resource.text;
		// Carriage returns are removed and a trailing newline is added, so splitting yields a
		// final empty line that ParseLine drops.
		srcText = srcText.Trim().Replace("\r", string.Empty) + "\n";
		List<string> lines = srcText.Split('\n').ToList();
		string[] headerElements = lines[0].Split(',');
		lines.RemoveAt(0);

		this.masters = new List<T>();
		foreach (var line in lines) {
			ParseLine(line, headerElements);
		}
	}

	private void ParseLine(string line, string[] headerElements) {
		var lineElements = line.Split(',');
		// A line with no commas, such as that trailing empty line, is skipped.
		if (lineElements.Length == 1) {return;}
		Dictionary<string, string> param = new Dictionary<string, string>();
		for (int i=0; i<lineElements.Length; i++) {
			// An empty header cell ends the row, so unnamed columns after it are not loaded.
			if (headerElements[i].Equals(string.Empty)) {break;}
			param.Add(headerElements[i], lineElements[i]);
		}
		T t = new T();
		t.Load(param);
		this.masters.Add(t);
	}
}

// エフェクト
public class Effect : Token {
	public static TokenMgr<Effect> parentAtk = null;
	public static TokenMgr<Effect> parentFire;
	public static TokenMgr<Effect> parentBaku;

	public static Effect Add(TokenMgr<Effect> parent, float x, float y) {
		// Returns null when the pool is unset, and also passes on a null from the pool without
		// calling Init.
		if (parent == null) {return null;}
		Effect eff = parent.Add(x, y, 0, 0);
		if (eff != null) {eff.Init();}
		return eff;
	}
	public static Effect AddAtk(float x, float y) {
		return Add(parentAtk, x, y);
	}
	public static Effect AddFire(float x, float y) {
		return Add(parentFire, x, y);
	}

	public void Init() {
	}
	// エフェクトを奔らせる
	// delay: 待ち時間, time: 消滅時間
	public void Anim(float delay, float time) {
		// Both durations are scaled by the battle weight setting before the fade; Vanish runs by
		// name once alpha reaches 0.
		delay = Save.GetWeightBtlFloat(delay);
		time = Save.GetWeightBtlFloat(time);
		iTween.FadeTo(
			gameObject,
			iTween.Hash(
				"delay", delay,
				"time", time,
				"alpha", 0f,
				"oncomplete", "Vanish"));
	}
	private void Start () {}
	private void Update () {}
}
