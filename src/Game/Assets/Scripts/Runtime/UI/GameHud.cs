/*
 * On each doUpdate the HUD takes the player's nearest raycast hit, if it is within tooltipRange,
 * and finds a TooltipProvider on the hit collider or its parents. The raycast must have been
 * updated earlier in the frame. A tooltip element is created and added to the document root only
 * when the provider changes, and the current one is refreshed on every call.
 */
using UnityEngine;
using UnityEngine.UIElements;

// Shows the tooltip of what the player looks at.
public class GameHud : MonoBehaviour
{
    public UIDocument document;
    public float tooltipRange = 10f;
    TooltipProvider current;
    TooltipElement tooltip;

    public unsafe void doUpdate()
    {
        FirstPersonController player = SystemHolder.instance.playerObject;
        TooltipProvider provider = null;
        if (player.raycastHitsCount > 0 && player.raycastHits[0].distance <= tooltipRange)
        {
            provider = player.raycastHits[0].collider.GetComponentInParent<TooltipProvider>();
        }
        // A PropBehaviour whose prop no longer exists counts as no provider, so no tooltip is
        // shown for it.
        if (provider is PropBehaviour behaviour && behaviour.tryGetProp() == null)
        {
            provider = null;
        }

        if (provider != current)
        {
            // Removes the old tooltip before current changes, so at most one tooltip stays
            // attached.
            tooltip?.RemoveFromHierarchy();
            tooltip = null;
            current = provider;
            if (current != null)
            {
                tooltip = current.createTooltip();
                tooltip.name = "tooltip";
                document.rootVisualElement.Add(tooltip);
            }
        }
        // Runs every call, including right after creation, so new tooltips are filled in at once.
        current?.updateTooltip(tooltip);
    }
}
