/// <summary>
/// Refreshable loot behaviour tied to the CanisterRack prop prototype.
/// </summary>
public class CanisterRackBehavior : RefreshableLootBehavior {
	public CanisterRackBehavior()
		: base(PropPrototypeId.CanisterRack) {
	}
}
