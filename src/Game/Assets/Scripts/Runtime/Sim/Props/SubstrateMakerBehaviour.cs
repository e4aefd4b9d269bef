/*
 * Scene view and interaction for the substrate maker. Its indicators and tooltip visibility follow
 * the world's count of available substrates and the progress toward the next one. Taking a
 * substrate is only queued as an input action.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UIElements;

public class SubstrateMakerBehaviour : PropBehaviour, IInteractable, TooltipProvider
{
    public BaseIndicator substrateReadyIndicator;
    public BaseContinuousIndicator substrateProgressIndicator;

    public SubstrateMakerBehaviour() : base(PropPrototypeId.SubstrateMaker)
    {

    }

    public void GetPrimaryVerb(out string text, out bool actionEnabled)
    {
        text = "Take Tech Substrate";
        actionEnabled = PropLogic.getAvailableSubstrates(SystemHolder.instance.world) > 0;
    }

    public void Interact(InteractionMode interactionMode)
    {
        // Queues the action instead of changing the world directly; SystemHolder applies queued
        // actions during its next FixedUpdate.
        SystemHolder.instance.inputActionManager.add(new CollectSubstrateData());

    }

    public bool IsInteractable(InteractionMode interactionMode)
    {
        return PropLogic.getAvailableSubstrates(SystemHolder.instance.world) > 0;
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }


    public override void Update()
    {
        base.Update();

        bool substrateReady = PropLogic.getAvailableSubstrates(SystemHolder.instance.world) > 0;
        // Shows full progress while a substrate is waiting, otherwise the completion fraction of
        // the next one.
        float progress = substrateReady ? 1 : PropLogic.GetNextSubstrateCompletion(SystemHolder.instance.world);

        substrateReadyIndicator.SetState(substrateReady);
        substrateProgressIndicator.SetState(substrateReady ? 1 : progress);
    }

    public override void resetVisualisation()
    {
        base.resetVisualisation();

        bool substrateReady = PropLogic.getAvailableSubstrates(SystemHolder.instance.world) > 0;

        substrateReadyIndicator.Init(substrateReady);
    }

    public override TooltipElement createTooltip()
    {
        TooltipElement tooltip = new TooltipElement();
        InventoryItemPrototypes.instance.addItemTooltip(tooltip, InventoryItemPrototypeId.Substrate);

        return tooltip;
    }

    public override void updateTooltip(TooltipElement tooltip)
    {
        bool substrateReady = PropLogic.getAvailableSubstrates(SystemHolder.instance.world) > 0;

        // The whole tooltip is hidden while no substrate is available.
        tooltip.style.display  = substrateReady ? DisplayStyle.Flex : DisplayStyle.None;
    }
}
