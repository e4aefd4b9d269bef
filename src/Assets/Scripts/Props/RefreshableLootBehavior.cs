/*
 * Base for loot props that refill over time and can be collected or disintegrated.
 * resetVisualisation sizes the output slot from the prop's max amount and initialises the optional
 * ready indicator. The tick-sliced Update copies the stored amount into the slot, refreshes the
 * optional open socket and sets the indicator to one of three states. The tooltip shows a respawn
 * countdown or that loot is ready. Disintegrate queues a network action and is gated on holding a
 * disintegrator charge.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UIElements;

public class RefreshableLootBehavior : PropBehaviour, TooltipProvider,IDisintegrate
{
    public ItemSocket openSocket;
    public StackOutputSlot outputSlot;
    /// <summary>
    /// FormerlySerializedAs keeps values saved under the old names. The runtime code here reads
    /// amounts from the prop's refreshable data, not from these fields.
    /// </summary>
    [FormerlySerializedAs("itemGiven")]
    public InventoryItemPrototypeId editorOnly_itemGiven= InventoryItemPrototypeId.Scrap;
    [FormerlySerializedAs("maxAmount")]
    public int editorOnly_maxAmount=1;
    [FormerlySerializedAs("amountPerPull")]
    public int editorOnly_amountPerPull=1;
    /// <summary>
    /// Optional; every method that uses it returns early when it is null.
    /// </summary>
    public BaseStep readyIndicator;
    public RefreshableLootBehavior(PropPrototypeId id) : base(id)
    {
    }

    public override unsafe void resetVisualisation()
    {
        base.resetVisualisation();
        // Uses getProp, so the prop must exist when visuals are reset.
        outputSlot.SetSlotMaxSize(getProp()->data.refreshable.maxAmount);
        if (readyIndicator == null)
        {
            return;
        }
        readyIndicator.Init();
    }

    public override unsafe void Update()
    {
        // For example, instance ID 14 gives 14 mod 12 = 2, so this object runs on ticks 2, 14, 26
        // and so on.
        const ulong SLICES = 12;
        if ((ulong)gameObject.GetInstanceID() % SLICES != SystemHolder.instance.world.data.currentTick % SLICES)
        {
            return;
        }
        Prop* prop = SystemHolder.instance.world.tryGet(propHandle, PropPrototypeId);
        if(prop == null)
        {
            return;
        }
        outputSlot.SetAmount(prop->data.refreshable.storedAmount);
        if(openSocket != null)
        {
            openSocket.UpdateVisuals();
        }
        updateStatusIndicator();
    }

    unsafe void updateStatusIndicator()
    {
        if(readyIndicator == null)
        {
            return;
        }
        Prop* prop = SystemHolder.instance.world.tryGet(propHandle, PropPrototypeId);
        if (prop == null)
        {
            return;
        }

        // Full is checked before empty, so a prop whose max amount is 0 shows state 2. Otherwise
        // state 0 means empty and state 1 means partly filled.
        bool isFull = prop->data.refreshable.storedAmount == prop->data.refreshable.maxAmount;
        bool isEmpty = prop->data.refreshable.storedAmount == 0;

        if(isFull)
        {
            readyIndicator.SetState(2);
            return;
        }
        if(isEmpty)
        {
            readyIndicator.SetState(0);
            return;
        }
        readyIndicator.SetState(1);

    }

    public override TooltipElement createTooltip()
    {
        TooltipElement tooltip = base.createTooltip();
        
        Label l;

        tooltip.Add(l = new Label() { name = "time" });
        l.AddToClassList("hudtext");

        return tooltip;
    }

    public override unsafe void updateTooltip(TooltipElement tooltip)
    {
        base.updateTooltip(tooltip);
        Prop* prop = SystemHolder.instance.world.tryGet(propHandle, PropPrototypeId);
        if (prop == null)
        {
            return;
        }

        // The default is the full refill time for one pull, with ticks divided by 60 to give
        // seconds. For example, 600 ticks per amount and 2 per pull give 1200 ticks, shown as 20
        // seconds.
        string timeStatus = "Respawns in " + Utils.formatSecondsAsTime(PropLogic.ticksPerRefreshPerAmount * (ulong)prop->data.refreshable.amountPerPull / 60);

        // UInt64.MaxValue marks that no refresh is scheduled. Otherwise the remaining ticks are
        // divided by 60 with truncation, so 90 ticks show as 1 second.
        if(prop->data.refreshable.nextRefreshTick < UInt64.MaxValue)
        {
            timeStatus = "Respawns in " + Utils.formatSecondsAsTime((prop->data.refreshable.nextRefreshTick - SystemHolder.instance.world.data.currentTick) / 60);
        }
        // The class is cleared on every update so the label loses the correct style once the loot
        // is taken.
        tooltip.Q<Label>("time").RemoveFromClassList("correct");
        // Any stored amount overrides the countdown text.
        if(prop->data.refreshable.storedAmount > 0)
        {
            tooltip.Q<Label>("time").AddToClassList("correct");
            timeStatus = "Ready for Collection";
        }
        tooltip.Q<Label>("time").text = timeStatus;

    }

    public unsafe void Disintegrate(InteractionMode interactionMode)
    {
        if (tryGetProp() == null)
        {
            return;
        }

        SystemHolder.instance.inputActionManager.add(
           new DisintegrateData()
           {
               prop = new PropNetworkIdentifier(this),
           });
    }
    public bool CanBeDisintegrated(InteractionMode interactionMode)
    {
        // Only checks that at least one charge is held; the action queued by Disintegrate is what
        // follows.
        return SystemHolder.instance.world.data.inventory.getCount(InventoryItemPrototypeId.DisintegratorCharge) > 0;
    }
    public InventoryItemPrototypeId GetCost(InteractionMode interactionMode)
    {
        return InventoryItemPrototypeId.DisintegratorCharge;
    }

    public UnityEngine.GameObject GetGameObject()
    {
        return gameObject;
    }
}
