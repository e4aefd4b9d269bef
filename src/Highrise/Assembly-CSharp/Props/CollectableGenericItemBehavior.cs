/*
 * Shows the model for the prop's given item: it enables the child whose name equals the item id's
 * name and disables child 0. visSet then stops any further searching.
 */
using UnityEngine;

public class CollectableGenericItemBehavior : CollectableItemBehavior {
	public bool visSet;

	public CollectableGenericItemBehavior()
		: base(PropPrototypeId.CollectableGeneric) {
	}

	public unsafe override void Update() {
		base.Update();
		if (visSet) {
			return;
		}
		Prop* prop = tryGetProp();
		if (prop == null) {
			return;
		}
		InventoryItemPrototypeId givenItem = prop->data.collectable.givenItem;
		for (int i = 0; i < transform.childCount; i++) {
			Transform child = transform.GetChild(i);
			if (child.gameObject.name == givenItem.ToString()) {
				transform.GetChild(0).gameObject.SetActive(false);
				transform.GetChild(i).gameObject.SetActive(true);
				break;
			}
		}
		// Set even when no child matches, so the search runs at most once after the prop exists.
		visSet = true;
	}
}
