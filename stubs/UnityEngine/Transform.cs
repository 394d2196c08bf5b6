// Stands in for the Unity engine's Transform and RectTransform (hierarchy, local/world placement, UI rect layout).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Transform : Component {
		[NonSerialized] internal Transform _parent;
		[NonSerialized] internal List<Transform> _children = new List<Transform>();
		Vector3 _localPosition;
		Quaternion _localRotation = Quaternion.identity;
		Vector3 _localScale = Vector3.one;

		internal Transform() { }

		public virtual Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
		public Quaternion localRotation { get => _localRotation; set => _localRotation = value; }
		public Vector3 localScale { get => _localScale; set => _localScale = value; }
		public Vector3 localEulerAngles { get => _localRotation.eulerAngles; set => _localRotation = Quaternion.Euler(value); }

		public Vector3 position {
			get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
			set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
		}
		public Quaternion rotation {
			get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
			set => _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);

		public Vector3 TransformPoint(Vector3 p) {
			Vector3 v = localPosition + _localRotation * Vector3.Scale(_localScale, p);
			return _parent == null ? v : _parent.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p) {
			if (_parent != null) p = _parent.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(_localRotation) * (p - localPosition);
			return new Vector3(Div(v.x, _localScale.x), Div(v.y, _localScale.y), Div(v.z, _localScale.z));
		}
		static float Div(float a, float b) => b == 0 ? 0 : a / b;

		public Transform parent => _parent;
		public int childCount => _children.Count;
		public Transform GetChild(int index) => _children[index];
		public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t._parent) if (t == p) return true; return false; }

		/// <summary>worldPositionStays keeps the world position, rotation and scale (the local ones change).</summary>
		public void SetParent(Transform p, bool worldPositionStays = true) {
			if (p == _parent) return;
			if (p != null && p.IsChildOf(this)) { Debug.LogError("SetParent: a parent can't be its own child"); return; }
			bool was = gameObject.activeInHierarchy;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			_parent?._children.Remove(this);
			_parent = p;
			p?._children.Add(this);
			if (worldPositionStays) {
				position = pos;
				rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			gameObject._keep = false;
			EngineHost.ActivityChanged(gameObject, was);
		}

		/// <summary>A direct child by name, or a path "a/b" down through children (inactive ones too); null if none.</summary>
		public Transform Find(string n) {
			Transform t = this;
			foreach (var part in n.Split('/')) {
				t = t._children.FirstOrDefault(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}
		public Transform FindChild(string n) => Find(n);

	}

	/// <summary>UI placement: anchoredPosition is the pivot's offset from the anchor point (between anchorMin and
	/// anchorMax, weighted by pivot, in the parent's rect); the rect is the parent's size times the anchor spread plus
	/// sizeDelta, placed around the pivot.</summary>
	public sealed class RectTransform : Transform {
		Vector2 _anchorMin = new Vector2(0.5f, 0.5f), _anchorMax = new Vector2(0.5f, 0.5f), _pivot = new Vector2(0.5f, 0.5f);
		Vector2 _sizeDelta = new Vector2(100, 100), _anchoredPosition;
		float _z;

		public Vector2 sizeDelta { get => _sizeDelta; set => _sizeDelta = value; }
		public Vector2 anchoredPosition { get => _anchoredPosition; set => _anchoredPosition = value; }

		Rect ParentRect => _parent is RectTransform p ? p.rect : default;
		Vector2 AnchorPoint {
			get {
				Rect pr = ParentRect;
				Vector2 a = _anchorMin + Vector2.Scale(_anchorMax - _anchorMin, _pivot);
				return pr.min + Vector2.Scale(pr.size, a);
			}
		}
		public override Vector3 localPosition {
			get { Vector2 p = AnchorPoint + _anchoredPosition; return new Vector3(p.x, p.y, _z); }
			set { _anchoredPosition = (Vector2)value - AnchorPoint; _z = value.z; }
		}
		public Rect rect {
			get {
				Vector2 size = Vector2.Scale(ParentRect.size, _anchorMax - _anchorMin) + _sizeDelta;
				return new Rect(-_pivot.x * size.x, -_pivot.y * size.y, size.x, size.y);
			}
		}
		/// <summary>Lower-left corner relative to the lower-left anchor; setting it keeps the upper-right corner.</summary>
		public Vector2 offsetMin {
			get => _anchoredPosition - Vector2.Scale(_sizeDelta, _pivot);
			set { Vector2 max = offsetMax; _sizeDelta = max - value; _anchoredPosition = value + Vector2.Scale(_sizeDelta, _pivot); }
		}
		/// <summary>Upper-right corner relative to the upper-right anchor; setting it keeps the lower-left corner.</summary>
		public Vector2 offsetMax {
			get => _anchoredPosition + Vector2.Scale(_sizeDelta, Vector2.one - _pivot);
			set { Vector2 min = offsetMin; _sizeDelta = value - min; _anchoredPosition = min + Vector2.Scale(_sizeDelta, _pivot); }
		}
		/// <summary>Bottom-left, top-left, top-right, bottom-right of the rect, in local space.</summary>
		public void GetLocalCorners(Vector3[] corners) {
			Rect r = rect;
			corners[0] = new Vector3(r.xMin, r.yMin);
			corners[1] = new Vector3(r.xMin, r.yMax);
			corners[2] = new Vector3(r.xMax, r.yMax);
			corners[3] = new Vector3(r.xMax, r.yMin);
		}
	}
}
