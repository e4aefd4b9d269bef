/// <summary>
/// Door behaviour for the DoorSingleItem prototype, with an item socket field.
/// </summary>
public class DoorSingleItemBehaviour : DoorBehaviour {
	public ItemSocket openSocket;

	public DoorSingleItemBehaviour()
		: base(PropPrototypeId.DoorSingleItem) {
	}
}
