/// <summary>
/// Collectable item behaviour tied to the CollectableStruct prop prototype.
/// </summary>
public class CollectableStructBehavior : CollectableItemBehavior {
	public CollectableStructBehavior()
		: base(PropPrototypeId.CollectableStruct) {
	}
}
