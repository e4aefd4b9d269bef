/// <summary>
/// Door behaviour for the DoorMaint prototype, with an item socket field.
/// </summary>
public class DoorMaintBehaviour : DoorBehaviour {
	public ItemSocket openSocket;

	public DoorMaintBehaviour()
		: base(PropPrototypeId.DoorMaint) {
	}
}
