/*
 * A machine button whose interaction queues a CycleGoalSinkInputData action naming its owner prop,
 * so the change goes through the input action manager. It is always interactable with an enabled
 * verb.
 */
using UnityEngine;

public class CycleRecipeButton : MachinePart, IInteractable
{
    public void GetPrimaryVerb(out string text, out bool actionEnabled) {
        actionEnabled = true;
        text = "Cycle input type";
    }

    public unsafe void Interact(InteractionMode interactionMode) {
        // No action is queued while the owner has no live prop.
        Prop* prop = owner.GetComponent<PropBehaviour>().tryGetProp();

        if (prop == null) {
            return;
        }

        Debug.Log("Interacted with StackInput");
        CycleGoalSinkInputData action = new CycleGoalSinkInputData();
        action.goalSink = new PropNetworkIdentifier(owner.GetComponent<PropBehaviour>());
        SystemHolder.instance.inputActionManager.add(action);
    }

    public bool IsInteractable(InteractionMode interactionMode) {
        return true;
    }

    public GameObject GetGameObject() {
        return gameObject;
    }
}
