/*
 * Declares what scene objects can implement: interaction with a verb and enabled flag returned
 * through out parameters, disintegration with an item cost, highlighting, a movable prop handle,
 * and tooltip creation and refresh. Interaction and disintegration calls take an InteractionMode.
 */
using UnityEngine;

public interface IInteractable
{
    void GetPrimaryVerb(out string text, out bool actionEnabled);
    void Interact(InteractionMode interactionMode);
    bool IsInteractable(InteractionMode interactionMode);
    GameObject GetGameObject();
}

public interface IDisintegrate
{
    void Disintegrate(InteractionMode m);
    bool CanBeDisintegrated(InteractionMode m);
    InventoryItemPrototypeId GetCost(InteractionMode m);
    GameObject GetGameObject();
}

public interface IGetHighlighted
{
    void HighlightOn();
    void HighlightOff();
}

public interface IAmMovable
{
    PropHandle GetHandle();
}

public interface TooltipProvider
{
    TooltipElement createTooltip();
    void updateTooltip(TooltipElement tooltip);
}
