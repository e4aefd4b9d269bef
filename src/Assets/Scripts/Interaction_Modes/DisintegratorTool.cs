/*
 * Interaction mode that highlights the IDisintegrate object under the player's nearest raycast hit
 * within interactDistance, and disintegrates it on a left-click key-down. ModeUpdate works in a
 * fixed order each step: it refreshes the highlight, acts on the click, then rewrites the
 * left-click prompt, so the prompt matches the highlight left after any disintegration. Only one
 * object is highlighted at a time, and ChangeHighlight switches the old one off before the new one
 * on.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class DisintegratorTool : InteractionMode
{
    protected GameObject _highlighted;

    public override ResearchId requiredResearch => ResearchId.DisintegrationTool;

    public override string GetUIID()
    {
        return "disintegrator-mode";
    }
    
    public override string GetEnglishName()
    {
        return "Disintegrator mode";
    }

    /// <summary>
    /// Calling with no argument just clears the highlight. Objects without IGetHighlighted are
    /// still tracked but show no visual change.
    /// </summary>
    protected void ChangeHighlight(GameObject newHighlight = null)
    {
        if(_highlighted != null)
        {
            _highlighted.GetComponent<IGetHighlighted>()?.HighlightOff();
        }

        _highlighted = newHighlight;

        if(_highlighted != null)
        {
            _highlighted.GetComponent<IGetHighlighted>()?.HighlightOn();
        }
    }

    public override void ModeUpdate()
    {
        FirstPersonController player = SystemHolder.instance.playerObject;
        
        // Only the hit at index 0 is tested, and only when it lies within interactDistance;
        // otherwise any current highlight is dropped.
        if(player.raycastHitsCount > 0 && player.raycastHits[0].distance <= interactDistance)
        {
            RaycastHit rayHit = player.raycastHits[0];

            IDisintegrate disintInterface = rayHit.collider.GetComponent<IDisintegrate>();
            if(disintInterface != null)
            {
                // Compares against the GameObject the interface reports rather than the collider's
                // own object, and skips re-highlighting when it has not changed.
                if(_highlighted == null || _highlighted != disintInterface.GetGameObject())
                {
                    ChangeHighlight(disintInterface.GetGameObject());
                }
            }
            else if(_highlighted != null)
            {
                ChangeHighlight();
            }
        }
        else if(_highlighted != null)
        {
            ChangeHighlight();
        }

        // The component and CanBeDisintegrated(this) are checked again at click time. An object
        // that refuses is not disintegrated and keeps its highlight.
        if(InputFixed.GetKeyDown(KeyCode.Mouse0) && _highlighted != null && _highlighted.GetComponent<IDisintegrate>() != null && _highlighted.GetComponent<IDisintegrate>().CanBeDisintegrated(this))
        {
            DisintegrateHighlighted();
        }

        UpdateInteractionUI();
    }

    protected void UpdateInteractionUI()
    {
        if(_highlighted != null && _highlighted.GetComponent<IDisintegrate>() != null)
        {
            IDisintegrate disintInterface = _highlighted.GetComponent<IDisintegrate>();
            if(disintInterface != null)
            {
                if(disintInterface.CanBeDisintegrated(this))
                {
                    ChangeLeftClickPrompt("Disintegrate");
                }
                else
                {
                    // A highlighted object that refuses disintegration shows a disabled prompt
                    // instead of an empty one.
                    ChangeLeftClickPrompt("Need item", false);
                }
            }
        }
        else
        {
            // Nothing disintegratable is highlighted, so the prompt text is cleared.
            ChangeLeftClickPrompt("");
        }
    }

    protected void DisintegrateHighlighted()
    {
        _highlighted.GetComponent<IDisintegrate>().Disintegrate(this);
        SystemHolder.instance.soundEffectManager.playOnce("Delete");
        // The highlight is cleared after disintegrating, and the next ModeUpdate highlights
        // whatever is under the cursor then.
        ChangeHighlight();
    }
}
