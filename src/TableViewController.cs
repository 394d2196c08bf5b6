using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Table with one cell per row of tableData, each a clone of cellBase placed one after the other
/// in the ScrollRect content: top to bottom, or left to right when the ScrollRect scrolls only
/// horizontally (CellSizeAtIndex is then a width). Cells are reused when the rows are loaded again.
/// Scene: a ScrollRect on this object (horizontal/vertical set); cellBase = the cell template, an
/// inactive child of the content. A Button on the cell's root sends OnPressCell(cell) to this object
/// (wired here in code, not in the scene).
/// </summary>
[RequireComponent(typeof(ScrollRect))]
public class TableViewController<T> : ViewController {

	[SerializeField] protected TableViewCell<T> cellBase;
	protected List<T> tableData;
	/// <summary>
	/// Made on first use, not in an initializer, so a clone of a prefab never shares its list.
	/// </summary>
	private List<TableViewCell<T>> _cells;
	protected List<TableViewCell<T>> Cells {
		get {
			if (_cells == null) {_cells = new List<TableViewCell<T>>();}
			return _cells;
		}
	}

	protected bool IsHorizontal {
		get {
			ScrollRect sr = GetComponent<ScrollRect>();
			return sr.horizontal && !sr.vertical;
		}
	}
	protected RectTransform Content {
		get {return cellBase.transform.parent.GetComponent<RectTransform>();}
	}

	/// <summary>
	/// Height of row index, or its width in a horizontal table; the template's by default.
	/// </summary>
	protected virtual float CellSizeAtIndex(int index) {
		return IsHorizontal ? cellBase.Width : cellBase.Height;
	}

	/// <summary>
	/// Lays out one cell per row and fills each; cells past the last row are destroyed. first is
	/// the row to select (-1: keep the selection), see PagingViewController.
	/// </summary>
	public void UpdateContents(int first = -1) {
		if (tableData == null) {tableData = new List<T>();}
		bool hz = IsHorizontal;
		float pos = 0;
		for (int i=0; i<tableData.Count; i++) {
			TableViewCell<T> cell = i < Cells.Count ? Cells[i] : AddCell();
			float size = CellSizeAtIndex(i);
			// The size is set first: Top and Left read the corners, which depend on it.
			if (hz) {
				cell.Width = size;
				cell.Left = new Vector2(pos, 0);
			} else {
				cell.Height = size;
				cell.Top = new Vector2(0, -pos);
			}
			cell.DataIndex = i;
			cell.UpdateContent(tableData[i]);
			pos += size;
		}
		while (Cells.Count > tableData.Count) {
			Destroy(Cells[Cells.Count-1].gameObject);
			Cells.RemoveAt(Cells.Count-1);
		}
		Vector2 sz = Content.sizeDelta;
		if (hz) {sz.x = pos;} else {sz.y = pos;}
		Content.sizeDelta = sz;
		OnUpdateContents(first);
	}

	protected virtual void OnUpdateContents(int first) {
		if (first >= 0) {ScrollTo(first);}
	}

	private TableViewCell<T> AddCell() {
		GameObject obj = Instantiate(cellBase.gameObject);
		obj.transform.SetParent(Content, false);
		obj.SetActive(true);
		TableViewCell<T> cell = obj.GetComponent<TableViewCell<T>>();
		Button btn = obj.GetComponent<Button>();
		if (btn != null) {
			btn.onClick.AddListener(() => {SendMessage("OnPressCell", cell);});
		}
		Cells.Add(cell);
		return cell;
	}

	public virtual void DelCellAll() {
		foreach (TableViewCell<T> cell in Cells) {
			Destroy(cell.gameObject);
		}
		Cells.Clear();
		Content.anchoredPosition = Vector2.zero;
	}

	/// <summary>
	/// null when no cell is at ix.
	/// </summary>
	public TableViewCell<T> GetTableViewCellAtIx(int ix) {
		return (ix >= 0 && ix < Cells.Count) ? Cells[ix] : null;
	}

	/// <summary>
	/// Scrolls the content so the cell at ix is centred in the view, as far as the content reaches.
	/// </summary>
	protected void ScrollTo(int ix) {
		TableViewCell<T> cell = GetTableViewCellAtIx(ix);
		if (cell == null) {return;}
		bool hz = IsHorizontal;
		float view = hz ? CachedRectTransform.sizeDelta.x : CachedRectTransform.sizeDelta.y;
		float all = hz ? Content.sizeDelta.x : Content.sizeDelta.y;
		float mid = hz ? cell.Left.x + cell.Width / 2 : -cell.Top.y + cell.Height / 2;
		float ofs = Mathf.Clamp(mid - view / 2, 0, Mathf.Max(0, all - view));
		Vector2 p = Content.anchoredPosition;
		if (hz) {p.x = -ofs;} else {p.y = ofs;}
		Content.anchoredPosition = p;
	}

	protected virtual void Awake() {
		cellBase.gameObject.SetActive(false);
	}

	/// <summary>
	/// Rows loaded before the table started get their cells now.
	/// </summary>
	protected virtual void Start() {
		if (tableData != null && Cells.Count < tableData.Count) {
			UpdateContents();
		}
	}
}
