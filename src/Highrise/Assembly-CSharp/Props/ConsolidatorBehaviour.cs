/*
 * Visuals and tooltip for the consolidator prop. Update runs on one tick in twelve per instance.
 * It counts satisfied nodes, copies stored and maximum counts onto the output slot, and turns the
 * working indicator on when any node is satisfied. The tooltip repeats the connection and storage
 * figures. It then estimates time until full, treating each satisfied node as adding one item per
 * consolidation cycle.
 */
using System;
using UnityEngine;
using UnityEngine.UIElements;

public class ConsolidatorBehaviour : PropBehaviour, IAmMovable, TooltipProvider {
	public StackOutputSlotContinuous outputSlot;

	public BaseIndicator workingIndicator;

	public ConsolidatorBehaviour()
		: base(PropPrototypeId.Consolidator) {
	}

	public PropHandle GetHandle() {
		return propHandle;
	}

	public unsafe override void Update() {
		base.Update();
		ulong tickDivisor = 12ul;
		// Instance id modulo 12 picks which tick this object refreshes on, spreading the work
		// across frames.
		if ((ulong)gameObject.GetInstanceID() % tickDivisor != SystemHolder.instance.world.data.currentTick % tickDivisor) {
			return;
		}
		Prop* prop = SystemHolder.instance.world.tryGet(propHandle, PropPrototypeId.Consolidator);
		if (prop == null) {
			return;
		}
		int satisfiedCount = 0;
		for (int i = 0; i < prop->nodeCount; i++) {
			if (SystemHolder.instance.world.get(prop->getNode(i))->satisfied) {
				satisfiedCount++;
			}
		}
		outputSlot.SetAmount(prop->data.itemMaker.storedCount);
		outputSlot.maxAmount = prop->data.itemMaker.maxStored;
		if (workingIndicator != null) {
			workingIndicator.SetState(satisfiedCount > 0, false);
		}
	}

	public override TooltipElement createTooltip() {
		TooltipElement tooltipElement = base.createTooltip();
		Label countLabel = new Label
		{
			name = "count"
		};
		countLabel.AddToClassList("hudtext");
		tooltipElement.Add(countLabel);
		Label storedLabel = new Label
		{
			name = "stored"
		};
		storedLabel.AddToClassList("hudtext");
		tooltipElement.Add(storedLabel);
		Label fullLabel = new Label
		{
			name = "full"
		};
		fullLabel.AddToClassList("hudtext");
		tooltipElement.Add(fullLabel);
		return tooltipElement;
	}

	public unsafe override void updateTooltip(TooltipElement tooltip) {
		base.updateTooltip(tooltip);
		World world = SystemHolder.instance.world;
		Prop* prop = tryGetProp();
		if (prop == null) {
			return;
		}
		int satisfiedCount = 0;
		for (int i = 0; i < prop->nodeCount; i++) {
			if (world.get(prop->getNode(i))->satisfied) {
				satisfiedCount++;
			}
		}
		// Both counts are recomputed on every tooltip update, independent of the staggered Update.
		tooltip.Q<Label>("count").text = string.Format("Connected: {0} / {1}", satisfiedCount, prop->nodeCount);
		tooltip.Q<Label>("stored").text = string.Format("Stored: {0} / {1}", prop->data.itemMaker.storedCount, prop->data.itemMaker.maxStored);
		string text = "Time until full: Never";
		if (satisfiedCount > 0) {
			int missing = prop->data.itemMaker.maxStored - prop->data.itemMaker.storedCount;
			// Ceiling division: 7 missing with 3 satisfied nodes gives (7 + 2) / 3 = 3 cycles; it
			// is at least 1 even when nothing is missing.
			int cycles = Math.Max(1, (missing + satisfiedCount - 1) / satisfiedCount);
			// Ticks left in the current cycle, e.g. with a 600-tick period at tick 1450: 600 − 250
			// = 350.
			ulong ticksToNextCycle = PropLogic.ticksPerConsolidation - world.data.currentTick % PropLogic.ticksPerConsolidation;
			// Whole cycles after the current one plus the partial one: 3 cycles with 350 left
			// gives 2 × 600 + 350 = 1550 ticks.
			ulong ticksUntilFull = PropLogic.ticksPerConsolidation * (ulong)(cycles - 1) + ticksToNextCycle;
			// A full store shows Output Full; otherwise ticks are divided by 60 and formatted as
			// seconds.
			text = ((prop->data.itemMaker.storedCount == prop->data.itemMaker.maxStored) ? "Output Full" : ("Time until full: " + Utils.formatSecondsAsTime(ticksUntilFull / 60)));
		}
		tooltip.Q<Label>("full").text = text;
	}

	public override void resetVisualisation() {
		base.resetVisualisation();
		if (workingIndicator != null) {
			// Resets the indicator to off; the next matching Update tick sets it from the nodes.
			workingIndicator.Init(false);
		}
	}
}
