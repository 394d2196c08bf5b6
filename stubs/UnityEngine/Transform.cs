// Stands in for the Unity engine's Transform and RectTransform (hierarchy, local/world placement, UI rect layout).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Transform : Component {
		[NonSerialized] internal Transform m_parent;
		[NonSerialized] internal List<Transform> m_children = new List<Transform>();
		Vector3 m_LocalPosition;
		Quaternion m_LocalRotation = Quaternion.identity;
		Vector3 m_LocalScale = Vector3.one;

		internal Transform() { }

		public virtual Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
		public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
		public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
		public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => m_LocalRotation = Quaternion.Euler(value); }

		public Vector3 position {
			get => m_parent == null ? localPosition : m_parent.TransformPoint(localPosition);
			set => localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value);
		}
		public Quaternion rotation {
			get => m_parent == null ? m_LocalRotation : m_parent.rotation * m_LocalRotation;
			set => m_LocalRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => m_parent == null ? m_LocalScale : Vector3.Scale(m_parent.lossyScale, m_LocalScale);

		public Vector3 TransformPoint(Vector3 p) {
			Vector3 v = localPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
			return m_parent == null ? v : m_parent.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p) {
			if (m_parent != null) p = m_parent.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(m_LocalRotation) * (p - localPosition);
			return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
		}
		static float Div(float a, float b) => b == 0 ? 0 : a / b;

		public Transform parent => m_parent;
		public int childCount => m_children.Count;
		public Transform GetChild(int index) => m_children[index];
		public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.m_parent) if (t == p) return true; return false; }

		/// <summary>worldPositionStays keeps the world position, rotation and scale (the local ones change).</summary>
		public void SetParent(Transform p, bool worldPositionStays = true) {
			if (p == m_parent) return;
			if (p != null && p.IsChildOf(this)) { Debug.LogError("SetParent: a parent can't be its own child"); return; }
			bool was = gameObject.activeInHierarchy;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			m_parent?.m_children.Remove(this);
			m_parent = p;
			p?.m_children.Add(this);
			if (worldPositionStays) {
				position = pos;
				rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			gameObject.m_keep = false;
			EngineHost.ActivityChanged(gameObject, was);
		}

		/// <summary>A direct child by name, or a path "a/b" down through children (inactive ones too); null if none.</summary>
		public Transform Find(string n) {
			Transform t = this;
			foreach (var part in n.Split('/')) {
				t = t.m_children.FirstOrDefault(c => c.name == part);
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
		Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f), m_Pivot = new Vector2(0.5f, 0.5f);
		Vector2 m_SizeDelta = new Vector2(100, 100), m_AnchoredPosition;
		float m_Z;

		public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
		public Vector2 anchoredPosition { get => m_AnchoredPosition; set => m_AnchoredPosition = value; }

		Rect ParentRect => m_parent is RectTransform p ? p.rect : default;
		Vector2 AnchorPoint {
			get {
				Rect pr = ParentRect;
				Vector2 a = m_AnchorMin + Vector2.Scale(m_AnchorMax - m_AnchorMin, m_Pivot);
				return pr.min + Vector2.Scale(pr.size, a);
			}
		}
		public override Vector3 localPosition {
			get { Vector2 p = AnchorPoint + m_AnchoredPosition; return new Vector3(p.x, p.y, m_Z); }
			set { m_AnchoredPosition = (Vector2)value - AnchorPoint; m_Z = value.z; }
		}
		public Rect rect {
			get {
				Vector2 size = Vector2.Scale(ParentRect.size, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
				return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
			}
		}
		/// <summary>Lower-left corner relative to the lower-left anchor; setting it keeps the upper-right corner.</summary>
		public Vector2 offsetMin {
			get => m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot);
			set { Vector2 max = offsetMax; m_SizeDelta = max - value; m_AnchoredPosition = value + Vector2.Scale(m_SizeDelta, m_Pivot); }
		}
		/// <summary>Upper-right corner relative to the upper-right anchor; setting it keeps the lower-left corner.</summary>
		public Vector2 offsetMax {
			get => m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot);
			set { Vector2 min = offsetMin; m_SizeDelta = value - min; m_AnchoredPosition = min + Vector2.Scale(m_SizeDelta, m_Pivot); }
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
