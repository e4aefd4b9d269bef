/*
 * A lamp prop that can be moved and disintegrated at no cost. Disintegrate queues a disintegrate
 * action, but only while the prop still exists in the world.
 */
using UnityEngine;

public class PlaceableLampBehavior : PropBehaviour, IAmMovable, IDisintegrate
{
    public PlaceableLampBehavior() : base(PropPrototypeId.PlaceableLamp)
    {
    }

    public PropHandle GetHandle()
    {
        return propHandle;
    }


    public unsafe void Disintegrate(InteractionMode interactionMode)
    {
        if (tryGetProp() == null)
        {
            return;
        }

        SystemHolder.instance.inputActionManager.add(
           new DisintegrateData()
           {
               prop = new PropNetworkIdentifier(this),
           });
    }
    /// <summary>
    /// Always allowed, and GetCost returns None, so no item is needed or reported.
    /// </summary>
    public bool CanBeDisintegrated(InteractionMode interactionMode)
    {
        return true;
    }
    public InventoryItemPrototypeId GetCost(InteractionMode interactionMode)
    {
        return InventoryItemPrototypeId.None;
    }

    public UnityEngine.GameObject GetGameObject()
    {
        return gameObject;
    }
}
