/*
 * An input slot that inserts scrap into its owning machine. The prompt is enabled only while the
 * player holds scrap and the slot's shown amount is below its maximum. Interacting queues a
 * FillStackInputData action for the owner.
 */
using UnityEngine;

public class StackInputSlot : StackOutputSlot, IInteractable
{
    public void GetPrimaryVerb(out string text, out bool actionEnabled) {
        text = "Insert Scrap";
        // Uses the slot's cached amount and maxAmount, so it is only as current as the last
        // SetAmount and SetSlotMaxSize calls.
        actionEnabled = SystemHolder.instance.world.data.inventory.getCount(InventoryItemPrototypeId.Scrap) > 0 && amount < maxAmount;
    }

    public void Interact(InteractionMode interactionMode) {
        SystemHolder.instance.inputActionManager.add(new FillStackInputData { prop = new PropNetworkIdentifier(owner.GetComponent<PropBehaviour>()) });
    }

    public bool IsInteractable(InteractionMode interactionMode) {
        return true;
    }

    public GameObject GetGameObject() {
        return gameObject;
    }
}
