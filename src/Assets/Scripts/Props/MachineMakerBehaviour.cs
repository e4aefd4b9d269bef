/*
 * Drives the machine maker prop's visuals and tooltip. Update refreshes sockets and parts on one
 * tick in twelve per object. createTooltip adds a "charge" status. updateTooltip fills it with
 * either a ready state or a countdown from PropLogic, based on how much goal juice is stored.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class MachineMakerBehaviour : PropBehaviour, IAmMovable, TooltipProvider
{
    InventoryItemPrototype lastRecipeSeen;

    public RecipeSelector[] recipeButtons;
    public MachineMakerBehaviour() : base(PropPrototypeId.MachineMaker)
    {
    }

    public override unsafe void Update()
    {
        // For example, instance ID 25 gives 25 mod 12 = 1, so this object runs on ticks 1, 13, 25
        // and so on.
        const ulong SLICES = 12;
        if ((ulong)gameObject.GetInstanceID() % SLICES != SystemHolder.instance.world.data.currentTick % SLICES)
        {
            return;
        }
        // Returns null for a stale handle, and the update is then skipped.
        Prop* prop = SystemHolder.instance.world.tryGet(propHandle, PropPrototypeId.MachineMaker);
        if(prop == null)
        {
            return;
        }
        // The base FixedUpdate also calls updateVisualisation on every physics step.
        updateVisualisation();
    }
    public unsafe PropHandle GetHandle()
    {
        return propHandle;
    }

    public override TooltipElement createTooltip()
    {
        TooltipElement tooltip = base.createTooltip();
        tooltip.Add(new StatusElement() { name = "charge", title="Status:"});
        return tooltip;
    }

    

    public override unsafe void updateTooltip(TooltipElement tooltip)
    {
        base.updateTooltip(tooltip);
        Prop* prop = SystemHolder.instance.world.tryGet(propHandle, PropPrototypeId.MachineMaker);
        if (prop == null)
        {
            return;
        }
        // Ready only when the stored juice equals the needed amount exactly; any other value shows
        // the countdown. The "correct" class is added or removed so the styling follows the state.
        if (prop->data.machineMaker.storedGoalJuice == Constants.machineMakerGoalJuiceNeeded)
        {
            tooltip.Q<StatusElement>("charge").status = "Ready to Make";
            tooltip.Q<StatusElement>("charge").AddToClassList("correct");
        }
        else
        {
            tooltip.Q<StatusElement>("charge").status = "Ready in " + Utils.formatSecondsAsTime(PropLogic.getSecondsUntilNextMachine(SystemHolder.instance.world, prop));
            tooltip.Q<StatusElement>("charge").RemoveFromClassList("correct");
        }
    }
}
