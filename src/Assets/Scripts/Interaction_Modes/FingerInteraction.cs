/*
 * Interaction mode for objects with IInteractable. Hovering over one within interactDistance
 * highlights it, and a left-click key-down interacts with it and plays a sound. The left-click
 * prompt shows the object's own primary verb and its enabled flag. The highlight is refreshed
 * before the click is handled and the prompt is rebuilt last, so each step's UI matches that
 * step's final highlight.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class FingerInteraction : InteractionMode
{
    protected GameObject _highlighted;

    public LayerMask interactionLayerMask;
    public LayerMask blockingLayerMask;

    public override ResearchId requiredResearch => ResearchId.Base;

    public override string GetUIID()
    {
        return "finger-mode";
    }

    public override string GetEnglishName()
    {
        return "Interaction mode";
    }

    protected void InteractWithHighlighted()
    {
        IInteractable interactable = _highlighted.GetComponent<IInteractable>();
        // IsInteractable is checked again here, so an object that refuses gets no sound and keeps
        // its highlight.
        if (!interactable.IsInteractable(this)) { return; }
        interactable.Interact(this);
        SystemHolder.instance.soundEffectManager.playOnce("Ping");
        // Clearing the highlight after an interaction makes the next update highlight the object
        // afresh and re-query its verb.
        ChangeHighlight();
    }

    protected void ChangeHighlight(GameObject newHighlight = null)
    {
        if (_highlighted != null)
        {
            _highlighted.GetComponent<IGetHighlighted>()?.HighlightOff();
        }

        _highlighted = newHighlight;

        if (_highlighted != null)
        {
            _highlighted.GetComponent<IGetHighlighted>()?.HighlightOn();
        }
    }

    protected void UpdateInteractionUI()
    {
        if (_highlighted != null && _highlighted.GetComponent<IInteractable>() != null)
        {
            var primaryInterface = _highlighted.GetComponent<IInteractable>();
            if (primaryInterface != null && primaryInterface.IsInteractable(this))
            {
                // The object supplies both the verb text and whether it is shown as enabled.
                primaryInterface.GetPrimaryVerb(out string verb, out bool verbEnabled);
                ChangeLeftClickPrompt(verb, verbEnabled);
            }
            else
            {
                // The object is interactable in type but refuses right now, so the left prompt is
                // emptied and the right prompt is left as it was.
                ChangeLeftClickPrompt("");
            }
        }
        else
        {
            // Both prompts are cleared only when nothing interactable is highlighted.
            ChangeLeftClickPrompt("");
            ChangeRightClickPrompt("");
        }
    }

    public override void ActivateMode()
    {
        // The base call must come first because it creates the prompt elements that the next two
        // calls look up by name.
        base.ActivateMode();
        UpdateInteractionUI();
        ChangeRightClickPrompt("");
    }

    public override void ModeUpdate()
    {
        FirstPersonController player = SystemHolder.instance.playerObject;

        if (player.raycastHitsCount > 0 && player.raycastHits[0].distance <= interactDistance)
        {
            RaycastHit rayHit = player.raycastHits[0];

            IInteractable primaryInterface = rayHit.collider.GetComponent<IInteractable>();
            if (primaryInterface != null)
            {
                if (_highlighted == null || _highlighted != primaryInterface.GetGameObject())
                {
                    ChangeHighlight(primaryInterface.GetGameObject());
                }
            }
            else if (_highlighted != null)
            {
                ChangeHighlight();
            }
        }
        else if (_highlighted != null)
        {
            ChangeHighlight();
        }

        if (InputFixed.GetKeyDown(KeyCode.Mouse0) && _highlighted != null && _highlighted.GetComponent<IInteractable>() != null)
        {
            InteractWithHighlighted();
        }

        UpdateInteractionUI();
    }

    /// <summary>
    /// This mode is available without checking research, unlike the base rule.
    /// </summary>
    public override bool IsUnlocked()
    {
        return true;
    }
}
