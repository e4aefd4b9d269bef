/// <summary>
/// Door behaviour for the DoorGarageItem prototype, with an item socket field.
/// </summary>
public class DoorGarageItemBehaviour : DoorBehaviour {
	public ItemSocket openSocket;

	public DoorGarageItemBehaviour()
		: base(PropPrototypeId.DoorGarageItem) {
	}
}
