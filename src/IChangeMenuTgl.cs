/// <summary>
/// Told by a MenuTgl which of its toggles the player turned on.
/// </summary>
public interface IChangeMenuTgl {
	void OnChgMenuTgl(int ix);
}
