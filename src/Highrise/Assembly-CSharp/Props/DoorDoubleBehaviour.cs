/// <summary>
/// Input door behaviour tied to the DoorDouble prop prototype.
/// </summary>
public class DoorDoubleBehaviour : InputDoorBehaviour {
	public DoorDoubleBehaviour()
		: base(PropPrototypeId.DoorDouble) {
	}
}
