/*
 * Tooltip for the bio vat prop. It adds an active-status line and a fluid-need line. Each update
 * refreshes the fluid part, then shows Active or Inactive from whether node 0 is satisfied. If the
 * prop has gone, the status line is left unchanged.
 */
using UnityEngine.UIElements;

public class BioVatBehaviour : PropBehaviour, IAmMovable, TooltipProvider {
	public BioVatBehaviour()
		: base(PropPrototypeId.BioVat) {
	}

	public PropHandle GetHandle() {
		return propHandle;
	}

	public override TooltipElement createTooltip() {
		TooltipElement tooltipElement = base.createTooltip();
		addActiveStatusTooltip(tooltipElement);
		addFluidOnlyNeedTooltip(tooltipElement);
		return tooltipElement;
	}

	public unsafe override void updateTooltip(TooltipElement tooltip) {
		base.updateTooltip(tooltip);
		updateFluidOnlyNeedTooltip(tooltip);
		World world = SystemHolder.instance.world;
		Prop* prop = tryGetProp();
		if (prop == null) {
			return;
		}
		Node* node = world.get(prop->getNode(0));
		tooltip.Q<StatusElement>("satisfied").status = (node->satisfied ? "Active" : "Inactive");
		tooltip.Q<StatusElement>("satisfied").SetCorrectness(node->satisfied);
	}
}
