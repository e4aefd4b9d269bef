/*
 * Lets this object stand in for target: each IDisintegrate call is forwarded to the IDisintegrate
 * component on target, and GetGameObject returns target's object, not this one.
 */
using UnityEngine;

public class IDisintegratePassthrough : MonoBehaviour, IDisintegrate
{
    public GameObject target;

    void Awake() {
    }

    public void Disintegrate(InteractionMode interactionMode) {
        target.GetComponent<IDisintegrate>().Disintegrate(interactionMode);
    }

    public bool CanBeDisintegrated(InteractionMode interactionMode) {
        return target.GetComponent<IDisintegrate>().CanBeDisintegrated(interactionMode);
    }

    public InventoryItemPrototypeId GetCost(InteractionMode interactionMode) {
        return target.GetComponent<IDisintegrate>().GetCost(interactionMode);
    }

    public GameObject GetGameObject() {
        return target.GetComponent<IDisintegrate>().GetGameObject();
    }
}
