/// <summary>
/// Input door behaviour tied to the DoorGarage prop prototype.
/// </summary>
public class DoorGarageBehaviour : InputDoorBehaviour {
	public DoorGarageBehaviour()
		: base(PropPrototypeId.DoorGarage) {
	}
}
