/*
 * Base for props that can be opened and removed with a disintegrator charge. Update refreshes the
 * optional open socket's visuals while the prop exists. Disintegrate queues a network-identified
 * disintegrate action. CanBeDisintegrated requires holding a DisintegratorCharge, and GetCost
 * reports that charge as the price.
 */
using UnityEngine;

public class OpenableBehavior : PropBehaviour,IDisintegrate
{
    public ItemSocket openSocket;
    public OpenableBehavior(PropPrototypeId id) : base(id)
    {
    }

    public override unsafe void Update()
    {
        // The open socket is optional; without one, Update does nothing.
        if(openSocket == null)
        {
            return;
        }
        Prop* prop = SystemHolder.instance.world.tryGet(propHandle, PropPrototypeId);
        if(prop == null)
        {
            return;
        }

        openSocket.UpdateVisuals();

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
    public bool CanBeDisintegrated(InteractionMode interactionMode)
    {
        // Only checks that at least one charge is held; no charge is taken here.
        return SystemHolder.instance.world.data.inventory.getCount(InventoryItemPrototypeId.DisintegratorCharge) > 0;
    }
    public InventoryItemPrototypeId GetCost(InteractionMode interactionMode)
    {
        return InventoryItemPrototypeId.DisintegratorCharge;
    }

    public UnityEngine.GameObject GetGameObject()
    {
        return gameObject;
    }
}
