/*
 * Lets this object stand in for target: each IInteractable call is forwarded to the IInteractable
 * component on target, and GetGameObject returns target's object, not this one.
 */
using UnityEngine;

public class IInteractablePassthrough : MonoBehaviour, IInteractable
{
    public GameObject target;

    void Awake() {
    }

    public void GetPrimaryVerb(out string text, out bool actionEnabled) {
        target.GetComponent<IInteractable>().GetPrimaryVerb(out text, out actionEnabled);
    }

    public void Interact(InteractionMode interactionMode) {
        target.GetComponent<IInteractable>().Interact(interactionMode);
    }

    public bool IsInteractable(InteractionMode interactionMode) {
        return target.GetComponent<IInteractable>().IsInteractable(interactionMode);
    }

    public GameObject GetGameObject() {
        return target.GetComponent<IInteractable>().GetGameObject();
    }
}
