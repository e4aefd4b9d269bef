/*
 * Scene view of a vending machine prop. It refreshes on the one-in-twelve tick schedule keyed by
 * instance id, and skips the refresh when its handle no longer names a vending machine.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UIElements;

public class VendingMachineBehaviour : PropBehaviour, IAmMovable, TooltipProvider
{
    public RecipeSelector[] recipeButtons;

    public VendingMachineBehaviour() : base(PropPrototypeId.VendingMachine)
    {
    }

    public override unsafe void Update()
    {
        if ((ulong)gameObject.GetInstanceID() % 12 != SystemHolder.instance.world.data.currentTick % 12)
            return;

        if (SystemHolder.instance.world.tryGet(propHandle, PropPrototypeId.VendingMachine) == null)
            return;

        foreach (RecipeSelector i in recipeButtons)
        {
            // Each recipe button is reset to no recipe before the visualisation update.
            i.setOwnerRecipe(InventoryItemPrototypeId.None);
        }

        updateVisualisation();
    }

    public PropHandle GetHandle() { return propHandle; }
}
