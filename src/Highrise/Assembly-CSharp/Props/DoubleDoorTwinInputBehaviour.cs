/*
 * Input door for the DoorDoubleTwinInput prototype, with an editor-only second fluid field.
 */
using UnityEngine.Serialization;

public class DoubleDoorTwinInputBehaviour : InputDoorBehaviour {
	[FormerlySerializedAs("secondNeeded")]
	public FluidPrototypeId editorOnly_secondNeeded;

	public DoubleDoorTwinInputBehaviour()
		: base(PropPrototypeId.DoorDoubleTwinInput) {
	}
}
