/// <summary>
/// Openable crate behaviour tied to the BoxCrate prop prototype.
/// </summary>
public class BoxCrateBehavior : OpenableBehavior {
	public BoxCrateBehavior()
		: base(PropPrototypeId.BoxCrate) {
	}
}
