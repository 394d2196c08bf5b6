/// <summary>
/// Told by a PagingViewController which of its cells is selected now; -1 means none.
/// </summary>
public interface IChangeCell {
	void OnChangeCell(int ixCell);
}
