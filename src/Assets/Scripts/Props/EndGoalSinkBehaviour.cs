/*
 * Builds and refreshes the hover tooltip for an end goal sink prop. createTooltip adds the shared
 * status and fluid-need sections and an "outputcount" label. updateTooltip later finds that label
 * and the "satisfied" status by name. It refreshes them from the prop's first node and that node's
 * first connection point, so both methods must agree on the element names.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UIElements;

public class EndGoalSinkBehaviour : PropBehaviour, IAmMovable, TooltipProvider
{
    /// <summary>
    /// FormerlySerializedAs lets Unity load values saved under the older field name
    /// "startingInput".
    /// </summary>
    [FormerlySerializedAs("startingInput")]
    public FluidPrototypeId editorOnly_startingInput = FluidPrototypeId.Matter;

    public EndGoalSinkBehaviour() : base(PropPrototypeId.EndGoalSink)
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

        Label l;
        tooltip.Add(l = new Label() { text = "Produces:" });
        l.AddToClassList("hudtext");
        l.AddToClassList("tooltipsection");
        tooltip.Add(l = new Label() { name = "outputcount", text = "Contributing 0 effort" });
        l.AddToClassList("hudtext");
        l.style.marginLeft = 5;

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
        // Assumes the prop's first node has at least one connection point; that point's static
        // item type selects the row of the value table.
        Node* node = world.get(prop->getNode(0));
        ConnectionPoint* cp = world.get(node->getConnectionPoint(0));

        tooltip.Q<StatusElement>("satisfied").status = node->satisfied ? "Active" : "Inactive";
        tooltip.Q<StatusElement>("satisfied").SetCorrectness(node->satisfied);

        // The table value is divided by 1000 and then doubled once per fitted upgrade. For
        // example, 3000 gives 3, and 12 with both upgrades.
        float gainMultiplier = Constants.goalSinkNodeValues[(int)cp->staticItemType] / 1000;
        if(prop->getUpgraded(0))
        {
            gainMultiplier *= 2;
        }
        if(prop->getUpgraded(1))
        {
            gainMultiplier *= 2;
        }
        // A satisfied node reads as contributing now; otherwise the text gives what it would
        // contribute.
        tooltip.Q<Label>("outputcount").text = node->satisfied ? "Contributing "+gainMultiplier+" effort" : "Would contribute "+gainMultiplier+" effort";
    }
}
