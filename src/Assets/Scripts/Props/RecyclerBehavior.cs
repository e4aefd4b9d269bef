/*
 * Mirrors a recycler prop's input and output counts onto two stack slots and builds its tooltip.
 * Update runs on one tick in twelve per object. It copies counts and capacities from the prop's
 * itemMaker data into the slots, then refreshes visuals. The tooltip adds a "scrap" row and
 * reports Active only when the node is satisfied and input is present.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class RecyclerBehavior : PropBehaviour, IAmMovable, TooltipProvider
{
    public StackOutputSlotContinuous outputSlot;
    public StackInputSlot inputSlot;
    public RecyclerBehavior() : base(PropPrototypeId.Recycler)
    {
    }

    public unsafe PropHandle GetHandle()
    {
        return propHandle;
    }

    public override unsafe void Update()
    {
        base.Update();
        // For example, instance ID 30 gives 30 mod 12 = 6, so this object runs on ticks 6, 18, 30
        // and so on.
        const ulong SLICES = 12;
        if ((ulong)gameObject.GetInstanceID() % SLICES != SystemHolder.instance.world.data.currentTick % SLICES)
        {
            return;
        }
        Prop* prop = SystemHolder.instance.world.tryGet(propHandle, PropPrototypeId.Recycler);
        if (prop == null)
        {
            return;
        }
        // The slot values are rewritten from world data on every sliced update, so the world data
        // stays the source.
        outputSlot.SetAmount(prop->data.itemMaker.storedCount);
        inputSlot.SetAmount(prop->data.itemMaker.inputCount);
        outputSlot.maxAmount = prop->data.itemMaker.maxStored;
        inputSlot.maxAmount = prop->data.itemMaker.maxInput;
        updateVisualisation();

    }

    public override TooltipElement createTooltip()
    {
        TooltipElement tooltip = base.createTooltip();
        addActiveStatusTooltip(tooltip);
        addFluidOnlyNeedTooltip(tooltip);
        StatusElement makerStatus;
        // Named "scrap" so updateTooltip can find it with Q.
        tooltip.Add(makerStatus = new StatusElement() { name = "scrap", title="Item Scrap"});
        makerStatus.AddToClassList("tooltip_list_item");
        return tooltip;
    }

    

    public override unsafe void updateTooltip(TooltipElement tooltip)
    {
        base.updateTooltip(tooltip);
        updateFluidOnlyNeedTooltip(tooltip);
        World world = SystemHolder.instance.world;
        Prop* prop = tryGetProp();
        if (prop == null)
        {
            return;
        }
        Node* node = world.get(prop->getNode(0));

        // Shows input against capacity, such as "3 / 10", and is marked correct whenever any input
        // is held.
        tooltip.Q<StatusElement>("scrap").status = prop->data.itemMaker.inputCount + " / " + prop->data.itemMaker.maxInput;
        tooltip.Q<StatusElement>("scrap").SetCorrectness(prop->data.itemMaker.inputCount>0);
        // A satisfied node with zero input still reads Inactive.
        tooltip.Q<StatusElement>("satisfied").status = node->satisfied && prop->data.itemMaker.inputCount > 0 ? "Active" : "Inactive";
        tooltip.Q<StatusElement>("satisfied").SetCorrectness(node->satisfied && prop->data.itemMaker.inputCount >0);
    }
}
