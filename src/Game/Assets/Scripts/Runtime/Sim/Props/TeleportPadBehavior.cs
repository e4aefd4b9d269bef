/*
 * Lets the player teleport between pads that share a group number. Update caches whether the pad's
 * output node is satisfied and colours the pad once by its group. Interact searches the world for
 * another pad in the same group.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UIElements;

public class TeleportPadBehavior : PropBehaviour, IInteractable
{
    [FormerlySerializedAs("group")]
    public int editorOnly_group;

    [FormerlySerializedAs("fluidRequired")]
    public FluidPrototypeId editorOnly_fluidRequired;

    bool satisfied;
    public Material[] groupMaterials;
    bool matSet = false;

    public TeleportPadBehavior() : base(PropPrototypeId.TeleportPad)
    {
    }

    public void GetPrimaryVerb(out string text, out bool actionEnabled)
    {
        // Reads the flag cached in Update. IsInteractable returns true regardless, so an
        // unconnected pad still shows this verb, disabled.
        text = satisfied ? "Teleport" : "Cannot teleport (not connected)";
        actionEnabled = satisfied;
    }

    public unsafe void Interact(InteractionMode interactionMode)
    {
        Prop* prop = tryGetProp();
        if (prop == null)
            return;

        World world = SystemHolder.instance.world;

        // Rechecks the output node directly instead of relying on the cached field.
        var satisfied = world.get(prop->getNode((int)TeleportPadNodeIdx.Output))->satisfied;
        if (!satisfied)
            return;

        PropHandle ourHandle = prop->getHandleToSelf();
        // Linear scan over every prop slot. The first allocated pad in the same group that is not
        // this one, in slot order, is the destination.
        for (int i = 0; i < world.props.slabs.size; i++)
        {
            Prop* other = world.props.slabs.get(i);
            if (!other->slabHeader.allocated || other->prototypeId != PropPrototypeId.TeleportPad)
                continue;

            if (other->data.telepad.group != prop->data.telepad.group)
                continue;

            if (other->getHandleToSelf() == ourHandle)
                continue;

            SystemHolder.instance.playerObject.teleport(other->position);
            return;
        }

        SUtil.ReleaseAssert(false, "A player interacted with a pad and no destinations were found, this should never happen");
    }

    public bool IsInteractable(InteractionMode interactionMode)
    {
        return true;
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    public override unsafe void Update()
    {
        base.Update();

        Prop* prop = tryGetProp();
        if (prop == null)
            return;

        // Materials are set only once and indexed by group, so the group must be a valid index
        // into groupMaterials.
        if (!matSet)
        {
            matSet = true;
            foreach (MeshRenderer i in GetComponentsInChildren<MeshRenderer>())
            {
                i.material = groupMaterials[prop->data.telepad.group];
            }
        }

        satisfied = SystemHolder.instance.world.get(prop->getNode((int)TeleportPadNodeIdx.Output))->satisfied;
    }
}

public enum TeleportPadNodeIdx
{
    Output,
}
