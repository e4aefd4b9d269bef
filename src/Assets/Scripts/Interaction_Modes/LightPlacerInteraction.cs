/*
 * Interaction mode that places a lamp on the surface under the cursor by queuing a paid placement
 * action, and removes a lamp under the cursor by disintegrating it at once. Both prompts are
 * rewritten every update, so each one is empty when its action is unavailable.
 */
using UnityEngine;

public class LightPlacerInteraction : InteractionMode
{
    public override ResearchId requiredResearch => ResearchId.Lights;

    public override string GetUIID()
    {
        return "light-mode";
    }

    public override string GetEnglishName()
    {
        return "Spawn Light mode";
    }

    public override void ModeUpdate()
    {
        // place lights
        Utils.PlacementInfo placeInfo = Utils.GetAttachSurfaceAtCursor(interactDistance);
        PlaceableLampBehavior lampUnderCursor = null;
        // The left prompt appears only when the cursor is over a surface that can take an
        // attachment.
        ChangeLeftClickPrompt(placeInfo.valid ? "(LMB) Place Light" : "");
        
        if (SystemHolder.instance.playerObject.raycastHitsCount > 0 && SystemHolder.instance.playerObject.raycastHits[0].distance <= interactDistance)
        {
            // A lamp counts only when the nearest raycast hit is within interactDistance and the
            // prop lookup on its transform finds a PlaceableLampBehavior.
            lampUnderCursor = Utils.getPropBehaviour<PlaceableLampBehavior>(SystemHolder.instance.playerObject.raycastHits[0].transform);
        }

        ChangeRightClickPrompt(lampUnderCursor != null ? "(RMB) Remove Lamp" : "");

        // Placement is queued as an input action rather than spawned here, and it needs at least
        // one LightUnit in the inventory. The else makes a left-click that places take priority
        // over removal in the same step.
        if (InputFixed.GetMouseButtonDown(0) && placeInfo.valid && SystemHolder.instance.world.data.inventory.getCount(InventoryItemPrototypeId.LightUnit) > 0)
        {
            SystemHolder.instance.inputActionManager.add(new PlacePropWithCostData()
            {
                propPrototypeId = PropPrototypeId.PlaceableLamp,

                position = placeInfo.position,
                eulerRotation = Utils.alignObjectToSurface(placeInfo.normal),

                cost = 16
            });
        }
        else if (InputFixed.GetMouseButtonDown(1) && lampUnderCursor != null)
        {
            // Removal acts directly through IDisintegrate and does not go through the input action
            // queue.
            lampUnderCursor.GetComponent<IDisintegrate>().Disintegrate(this);
        }
    }
}
