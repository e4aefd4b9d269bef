/*
 * A clickable part that asks its owning machine to craft one recipe. Its prompt shows the price in
 * Obtainium when the owner is a vending machine. Otherwise the prompt is enabled only when the
 * machine maker's goal juice is full. Interacting only queues a CraftRecipeData action, and
 * whether the craft takes place is decided when that action is applied.
 */
using UnityEngine;

public class RecipeSelector : MachinePart, IInteractable
{
    public InventoryItemPrototypeId recipe;
    public BaseIndicator selectedIndicator;

    public void setOwnerRecipe(InventoryItemPrototypeId current) {
        // The indicator is optional. When present it lights only on the selector whose recipe
        // matches current.
        if (selectedIndicator != null) {
            selectedIndicator.SetState(current == recipe);
        }
    }

    public unsafe void GetPrimaryVerb(out string text, out bool actionEnabled) {
        var world = SystemHolder.instance.world;
        InventoryItemPrototype item = InventoryItemPrototypes.instance[recipe];
        // The cost comes from the building that the recipe item places, not from the item itself.
        int cost = PropPrototypes.instance[item.placedBuildingId].craftCost;
        bool vending = owner.GetComponent<VendingMachineBehaviour>() != null;
        text = "Make " + item.name + (vending ? " (" + cost + " Obtainium)" : "");

        if (vending) {
            actionEnabled = world.data.inventory.getCount(InventoryItemPrototypeId.Obtainium) >= cost;
        } else {
            Prop* prop = owner.GetComponent<PropBehaviour>().tryGetProp();
            // Requires exactly machineMakerGoalJuiceNeeded, the level the simulation clamps
            // storage to. It stays disabled if the prop can't be resolved.
            actionEnabled = prop != null && prop->data.machineMaker.storedGoalJuice == Constants.machineMakerGoalJuiceNeeded;
        }
    }

    public void Interact(InteractionMode interactionMode) {
        SystemHolder.instance.inputActionManager.add(new CraftRecipeData {
            machine = new PropNetworkIdentifier(owner.GetComponent<PropBehaviour>()),
            recipe = recipe
        });
    }

    /// <summary>
    /// Always true. The prompt's actionEnabled is what shows whether the action can succeed.
    /// </summary>
    public bool IsInteractable(InteractionMode interactionMode) {
        return true;
    }

    public GameObject GetGameObject() {
        return gameObject;
    }
}
