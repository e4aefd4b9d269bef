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
		if ((ulong)prop == 0L) {
			return;
		}
		InventoryItemPrototypeId givenItem = prop->data.collectable.givenItem;
		for (int i = 0; i < ((Component)this).transform.childCount; i++) {
			Transform child = ((Component)this).transform.GetChild(i);
			if (((Object)((Component)child).gameObject).name == givenItem.ToString()) {
				((Component)((Component)this).transform.GetChild(0)).gameObject.SetActive(false);
				((Component)((Component)this).transform.GetChild(i)).gameObject.SetActive(true);
				break;
			}
		}
		visSet = true;
	}
}
