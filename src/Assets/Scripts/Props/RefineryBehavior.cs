/*
 * Builds the refinery prop's tooltip. createTooltip adds the shared status and fluid-need
 * sections. updateTooltip refreshes the fluid rows, then marks the status from the satisfied flag
 * of the prop's first node. It returns early when the prop no longer exists.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class RefineryBehavior : PropBehaviour, IAmMovable, TooltipProvider
{

    public RefineryBehavior() : base(PropPrototypeId.Refinery)
    {
    }


    public unsafe PropHandle GetHandle()
    {
        return propHandle;
    }

    public override TooltipElement createTooltip()
    {
        TooltipElement tooltip = base.createTooltip();
        addActiveStatusTooltip(tooltip);
        addFluidOnlyNeedTooltip(tooltip);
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
        // Node 0 is used without a null check, so the prop must own at least one node.
        Node* node = world.get(prop->getNode(0));

        tooltip.Q<StatusElement>("satisfied").status = node->satisfied ? "Active" : "Inactive";
        tooltip.Q<StatusElement>("satisfied").SetCorrectness(node->satisfied);
    }
}
