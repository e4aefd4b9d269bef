/*
 * An output slot that hands its whole stack to the player. The prompt names the shown amount and
 * the item the owner's prop type produces, and interacting queues a TakeStackOutputData action for
 * the owner.
 */
using UnityEngine;

public class StackOutputSlotContinuous : StackOutputSlot, IInteractable
{
    public void GetPrimaryVerb(out string text, out bool actionEnabled) {
        // The item is derived from the owner's prop type, not stored on the slot.
        InventoryItemPrototypeId item = InputActionManager.stackOutputItem(owner.GetComponent<PropBehaviour>().PropPrototypeId);
        text = "Take " + amount + " " + InventoryItemPrototypes.instance[item].name;
        // Enabled only while the cached amount is positive, so an empty slot shows "Take 0 ..."
        // greyed out.
        actionEnabled = amount > 0;
    }

    public void Interact(InteractionMode interactionMode) {
        SystemHolder.instance.inputActionManager.add(new TakeStackOutputData { prop = new PropNetworkIdentifier(owner.GetComponent<PropBehaviour>()) });
    }

    public bool IsInteractable(InteractionMode interactionMode) {
        return true;
    }

    public GameObject GetGameObject() {
        return gameObject;
    }
}
