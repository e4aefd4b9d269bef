/*
 * Represents an upgrade slot on a machine: the prompt, interaction and highlight read the owner
 * prop's upgrade flag at upgradeIndex and the prototype's item type for that slot. Interacting
 * queues a SetPropUpgradeSlotData that flips the flag, so inserting and taking go through the
 * input action manager. hasItem is a cached copy refreshed only by UpdateVisuals and
 * resetVisualization. When latching is set and the slot is filled, the socket offers no verb and
 * ignores interaction.
 */
using UnityEngine;

public class ItemSocket : MachinePart, IInteractable, IGetHighlighted
{
    public BaseIndicator lockedOnIndicator;
    public BaseIndicator lockedOffIndicator;
    public BaseIndicator filledIndicator;
    /// <summary>
    /// Indexes both the prop's upgrade flags and its prototype's upgradeSlots array.
    /// </summary>
    public int upgradeIndex;
    /// <summary>
    /// Used as is when the slot has no item type, and for inserts when not empty, with "{itemName}"
    /// replaced by the item's name.
    /// </summary>
    public string customInsertText = "";
    public GameObject highlightGO;
    public bool latching = false;
    private bool hasItem;

    public unsafe void GetPrimaryVerb(out string text, out bool actionEnabled) {
        var world = SystemHolder.instance.world;
        actionEnabled = true;

        // Uses the cached hasItem, so this follows the last visual refresh, not the live prop.
        if (hasItem && this.latching) {
            text = "";
            return;
        }

        Prop* prop = world.get(owner.GetComponent<PropBehaviour>().propHandle);
        InventoryItemPrototypeId itemType = PropPrototypes.instance[prop->prototypeId].upgradeSlots[upgradeIndex].itemType;
        if (itemType == InventoryItemPrototypeId.Null) {
            text = this.customInsertText;
            actionEnabled = true;
            return;
        }

        var itemName = InventoryItemPrototypes.instance[itemType].name;

        if (prop->getUpgraded(upgradeIndex)) {
            text = "Take " + itemName;
            actionEnabled = true;
        } else {
            if (this.customInsertText != "") {
                text = this.customInsertText.Replace("{itemName}", itemName);
            } else {
                text = "Insert " + itemName;
            }
            // Insert is enabled only when the inventory holds at least one of the slot's item;
            // taking is always enabled.
            actionEnabled = world.data.inventory.getCount(itemType) > 0;
        }
    }

    public unsafe void Interact(InteractionMode interactionMode) {
        var world = SystemHolder.instance.world;
        if (hasItem && this.latching) {
            return;
        }

        bool upgraded = world.get(owner.GetComponent<PropBehaviour>().propHandle)->getUpgraded(upgradeIndex);

        SetPropUpgradeSlotData setData = new SetPropUpgradeSlotData();
        setData.prop = new PropNetworkIdentifier(owner.GetComponent<PropBehaviour>());
        setData.index = upgradeIndex;
        // Requests the opposite of the current state, so the same interaction inserts into an
        // empty slot and takes from a filled one.
        setData.upgraded = !upgraded;
        SystemHolder.instance.inputActionManager.add(setData);
    }

    public bool IsInteractable(InteractionMode interactionMode) {
        if (hasItem && this.latching) {
            return false;
        }

        return true;
    }

    public unsafe void HighlightOn() {
        var world = SystemHolder.instance.world;
        if (highlightGO != null) {
            highlightGO.SetActive(true);

            var prop = world.get(owner.GetComponent<PropBehaviour>().propHandle);
            // The highlight stays shown, but indicators are left alone when the prop can't be
            // resolved.
            if (prop == null) {
                return;
            }

            bool canInsert = world.data.inventory.getCount(
                PropPrototypes.instance[prop ->prototypeId].upgradeSlots[upgradeIndex].itemType
            ) > 0;
            // Passing true includes inactive children, so every indicator under the highlight
            // shows whether the player can insert.
            var indicators = highlightGO.GetComponentsInChildren<BaseIndicator>(true);
            foreach (BaseIndicator i in indicators) {
                i.SetState(canInsert, false);
            }
        }
    }

    public void HighlightOff() {
        if (highlightGO != null)
        {
            highlightGO.SetActive(false);
        }
    }

    public GameObject GetGameObject() {
        return gameObject;
    }


    public unsafe void UpdateVisuals() {
        var world = SystemHolder.instance.world;

        var prop = world.get(owner.GetComponent<PropBehaviour>().propHandle);
        hasItem = prop->getUpgraded(upgradeIndex);
        this.filledIndicator.SetState(hasItem, false);
    }

    public override unsafe void resetVisualization()
    {
        base.resetVisualization();

        // Without a filled indicator the cached hasItem is not refreshed either.
        if (this.filledIndicator == null) {
            return;
        }

        var world = SystemHolder.instance.world;
        var prop = world.get(owner.GetComponent<PropBehaviour>().propHandle);
        hasItem = prop->getUpgraded(upgradeIndex);
        this.filledIndicator.Init(hasItem);

        if (this.highlightGO != null) {
            // Highlight indicators start off; unlike HighlightOn, this lookup only finds active
            // children.
            var indicators = highlightGO.GetComponentsInChildren<BaseIndicator>();
            foreach (BaseIndicator i in indicators) {
                i.Init(false);
            }
        }
    }
}
