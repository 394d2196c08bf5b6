/*
 * Base for table cells, giving a table controller size and edge access on the cell's
 * RectTransform, plus do-nothing hooks for content and selection. Edge properties convert between
 * anchoredPosition and an edge by adding that corner's local offset from the pivot.
 */
using UnityEngine;

public class TableViewCell<T> : ViewController {

	/// <summary>
	/// Position of this cell's item in the controller's data.
	/// </summary>
	public int DataIndex {
		get;
		set;
	}

	/// <summary>
	/// Changes only the y of sizeDelta, so the width is kept.
	/// </summary>
	public float Height {
		set {
			Vector2 sizeDelta = CachedRectTransform.sizeDelta;
			sizeDelta.y = value;
			CachedRectTransform.sizeDelta = sizeDelta;
		}
		get {
			return CachedRectTransform.sizeDelta.y;
		}
	}

	/// <summary>
	/// Uses corner 1 (top-left) of GetLocalCorners. For example, with height 100 and pivot y 0.5
	/// the corner is at y 50, so setting Top to (0,-10) gives anchoredPosition (0,-60). The x of
	/// value replaces the x position.
	/// </summary>
	public Vector2 Top {
		set {
			Vector3[] localCorners = new Vector3[4];
			CachedRectTransform.GetLocalCorners(localCorners);
			CachedRectTransform.anchoredPosition = value - new Vector2(0, localCorners[1].y);
		}
		get {
			Vector3[] localCorners = new Vector3[4];
			CachedRectTransform.GetLocalCorners(localCorners);
			return CachedRectTransform.anchoredPosition + new Vector2(0, localCorners[1].y);
		}
	}

	/// <summary>
	/// Uses corner 3 (bottom-right) and works like Top, with the bottom edge's y offset.
	/// </summary>
	public Vector2 Bottom {
		set {
			Vector3[] localCorners = new Vector3[4];
			CachedRectTransform.GetLocalCorners(localCorners);
			CachedRectTransform.anchoredPosition = value - new Vector2(0, localCorners[3].y);
		}
		get {
			Vector3[] localCorners = new Vector3[4];
			CachedRectTransform.GetLocalCorners(localCorners);
			return CachedRectTransform.anchoredPosition + new Vector2(0, localCorners[3].y);
		}
	}

	public float Width {
		set {
			Vector2 sizeDelta = CachedRectTransform.sizeDelta;
			sizeDelta.x = value;
			CachedRectTransform.sizeDelta = sizeDelta;
		}
		get {
			return CachedRectTransform.sizeDelta.x;
		}
	}

	/// <summary>
	/// Uses corner 0 (bottom-left) x. Right below uses corner 2 (top-right) x.
	/// </summary>
	public Vector2 Left {
		set {
			Vector3[] localCorners = new Vector3[4];
			CachedRectTransform.GetLocalCorners(localCorners);
			CachedRectTransform.anchoredPosition = value - new Vector2(localCorners[0].x, 0);
		}
		get {
			Vector3[] localCorners = new Vector3[4];
			CachedRectTransform.GetLocalCorners(localCorners);
			return CachedRectTransform.anchoredPosition + new Vector2(localCorners[0].x, 0);
		}
	}

	public Vector2 Right {
		set {
			Vector3[] localCorners = new Vector3[4];
			CachedRectTransform.GetLocalCorners(localCorners);
			CachedRectTransform.anchoredPosition = value - new Vector2(localCorners[2].x, 0);
		}
		get {
			Vector3[] localCorners = new Vector3[4];
			CachedRectTransform.GetLocalCorners(localCorners);
			return CachedRectTransform.anchoredPosition + new Vector2(localCorners[2].x, 0);
		}
	}

	/// <summary>
	/// Both hooks do nothing here; subclasses fill in the cell and show selection.
	/// </summary>
	public virtual void UpdateContent(T itemData) {}


    public virtual void OnChgSel(bool sel) {
    }
}
