/*
 * Drives a door animation from world state. A door is open when it needs an item and slot 0 is
 * upgraded, or when it needs fluid and any of its nodes is satisfied. With neither flag set it
 * stays closed. Update calls SetState only when the state differs from lastOpen.
 * resetVisualisation reinitialises the indicator straight to the current state.
 */
using UnityEngine;

public abstract class DoorBehaviour : PropBehaviour {
	public BaseIndicator doorAnimIndicator;

	protected bool lastOpen;

	public bool needsItem;

	public bool needsFluid;

	protected DoorBehaviour(PropPrototypeId propPrototypeId)
		: base(propPrototypeId) {
	}

	public unsafe override void resetVisualisation() {
		base.resetVisualisation();
		if (SystemHolder.instance.world.tryGet(propHandle, PropPrototypeId) != null) {
			lastOpen = ShouldBeOpen();
			doorAnimIndicator.Init(lastOpen);
		}
	}

	public unsafe override void Update() {
		// A missing prop leaves the door in its last shown state.
		if (SystemHolder.instance.world.tryGet(propHandle, PropPrototypeId) == null) {
			return;
		}
		bool shouldBeOpen = ShouldBeOpen();
		if (shouldBeOpen != lastOpen) {
			lastOpen = shouldBeOpen;
			doorAnimIndicator.SetState(lastOpen, false);
		}
	}

	private unsafe bool ShouldBeOpen() {
		Prop* prop = SystemHolder.instance.world.tryGet(propHandle, PropPrototypeId);
		if (prop == null) {
			return false;
		}
		bool fluidSatisfied = false;
		bool upgraded = false;
		if (needsFluid) {
			for (int i = 0; i < prop->nodeCount; i++) {
				NodeHandle node = prop->getNode(i);
				if (SystemHolder.instance.world.get(node)->satisfied) {
					fluidSatisfied = true;
				}
			}
		}
		if (needsItem) {
			upgraded = prop->getUpgraded(0);
		}
		return (needsItem && upgraded) || (needsFluid && fluidSatisfied);
	}
}
