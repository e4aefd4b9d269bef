/// <summary>
/// Input door behaviour tied to the DoorSingle prop prototype.
/// </summary>
public class DoorSingleBehaviour : InputDoorBehaviour {
	public DoorSingleBehaviour()
		: base(PropPrototypeId.DoorSingle) {
	}
}
