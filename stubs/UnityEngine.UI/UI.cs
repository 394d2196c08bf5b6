// Stands in for the Unity engine's UI (UnityEngine.UI): graphics, buttons, toggles and groups, sliders, input
// fields, scroll rects, layout and effects, canvases. No drawing: the state and the events are real.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.UI {
	[RequireComponent(typeof(RectTransform))]
	public class Graphic : MonoBehaviour {
		[SerializeField] Color _color = Color.white;
		public virtual Color color { get => _color; set => _color = value; }
		public RectTransform rectTransform => transform as RectTransform;
	}

	public class Text : Graphic {
		[SerializeField] string _text = "";
		public int fontSize = 14;
		public virtual string text { get => _text; set => _text = value ?? ""; }
	}

	public class Image : Graphic {
		public Sprite sprite;
		/// <summary>Sizes the rect to the sprite's pixels (at 100 pixels per unit, as a canvas's reference).</summary>
		public void SetNativeSize() {
			if (sprite != null) rectTransform.sizeDelta = sprite.rect.size * (100f / sprite.pixelsPerUnit);
		}
	}

	[RequireComponent(typeof(RectTransform))]
	public class Selectable : MonoBehaviour {
		[SerializeField] bool _interactable = true;
		public bool interactable { get => _interactable; set => _interactable = value; }
	}

	public class Button : Selectable {
		[SerializeField] UnityEvent _onClick = new UnityEvent();
		public UnityEvent onClick => _onClick;
	}

	/// <summary>Setting isOn fires onValueChanged when it changes. In a group, turning one on turns the others off
	/// first; with allowSwitchOff false the last one on stays on.</summary>
	public class Toggle : Selectable {
		internal static readonly List<Toggle> all = new List<Toggle>();
		[SerializeField] bool _isOn;
		[SerializeField] ToggleGroup _group;
		public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

		public Toggle() { all.Add(this); }

		public ToggleGroup group { get => _group; set { _group = value; if (value && _isOn) value.NotifyToggleOn(this); } }
		public bool isOn {
			get => _isOn;
			set {
				if (_isOn == value) return;
				if (!value && _group && !_group.allowSwitchOff && !_group.ActiveToggles().Any(t => t != this)) return;
				_isOn = value;
				if (value && _group) _group.NotifyToggleOn(this);
				onValueChanged.Invoke(value);
			}
		}
		internal void SetOff() { if (!_isOn) return; _isOn = false; onValueChanged.Invoke(false); }
	}

	public class ToggleGroup : MonoBehaviour {
		public bool allowSwitchOff;
		IEnumerable<Toggle> Members { get { Toggle.all.RemoveAll(t => !t); return Toggle.all.Where(t => t.group == this).ToList(); } }
		public void NotifyToggleOn(Toggle toggle) { foreach (var t in Members) if (t != toggle) t.SetOff(); }
		/// <summary>Turns every toggle of the group off, whatever allowSwitchOff says.</summary>
		public void SetAllTogglesOff() { foreach (var t in Members) t.SetOff(); }
		public IEnumerable<Toggle> ActiveToggles() => Members.Where(t => t.isOn);
	}

	/// <summary>value stays within 0..1; a change fires onValueChanged.</summary>
	public class Slider : Selectable {
		[SerializeField] float _value;
		public UnityEvent<float> onValueChanged = new UnityEvent<float>();
		public float value {
			get => _value;
			set {
				float v = Mathf.Clamp(value, 0f, 1f);
				if (v == _value) return;
				_value = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	/// <summary>onEndEdit is the caller's to fire.</summary>
	public class InputField : Selectable {
		[SerializeField] string _text = "";
		public UnityEvent<string> onEndEdit = new UnityEvent<string>();
		public string text { get => _text; set => _text = value ?? ""; }
	}

	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : MonoBehaviour {
		public RectTransform content;
		public bool horizontal = true, vertical = true;
	}

	public class ContentSizeFitter : MonoBehaviour { }

	public class Shadow : MonoBehaviour {
		public Color effectColor = new Color(0, 0, 0, 0.5f);
	}

	public class Outline : Shadow { }
}
