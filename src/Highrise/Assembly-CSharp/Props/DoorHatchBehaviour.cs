/// <summary>
/// Door behaviour for the DoorHatch prototype, with an item socket field.
/// </summary>
public class DoorHatchBehaviour : DoorBehaviour {
	public ItemSocket openSocket;

	public DoorHatchBehaviour()
		: base(PropPrototypeId.DoorHatch) {
	}
}
