/*
 * Lets the player remove a junk prop, possibly in exchange for an item, and picks its mesh from a
 * serialized array. Disintegrate does not change the world directly; it queues a DisintegrateData
 * action on the input action manager. CanBeDisintegrated and GetCost read the needed item from the
 * prop's junk data.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class JunkObjectBehavior : PropBehaviour, IDisintegrate
{
    [FormerlySerializedAs("givenItem")]
    public InventoryItemPrototypeId editorOnly_givenItem;
    [FormerlySerializedAs("neededItem")]
    public InventoryItemPrototypeId editorOnly_neededItem;

    /// <summary>
    /// The prop's stored meshIndex selects one entry of this array.
    /// </summary>
    public Mesh[] meshes;
    [FormerlySerializedAs("meshIndex")]
    public int editorOnly_meshIndex;

    public JunkObjectBehavior() : base(PropPrototypeId.JunkObject)
    {
    }

    public unsafe void Disintegrate(InteractionMode interactionMode)
    {
        if(tryGetProp() == null)
        {
            return;
        }

        SystemHolder.instance.inputActionManager.add(
           new DisintegrateData()
           {
               prop = new PropNetworkIdentifier(this),
           });
    }
    public unsafe bool CanBeDisintegrated(InteractionMode interactionMode)
    {
        // None means no item is needed; otherwise at least one of that item must be in the
        // inventory.
        return getProp()->data.junk.neededItem == InventoryItemPrototypeId.None || SystemHolder.instance.world.data.inventory.getCount(getProp()->data.junk.neededItem) > 0;
    }
    public unsafe InventoryItemPrototypeId GetCost(InteractionMode interactionMode)
    {
        return getProp()->data.junk.neededItem;
    }
    public UnityEngine.GameObject GetGameObject()
    {
        return this.gameObject;
    }
    public override unsafe void resetVisualisation()
    {
        base.resetVisualisation();
        // The prop must exist here and its meshIndex must be a valid index into meshes.
        int index = tryGetProp()->data.junk.meshIndex;
        GetComponent<MeshFilter>().mesh = meshes[index];
    }
}
