/*
 * Keeps scene objects in step with the simulation's props. sync first destroys live objects whose
 * prop is gone or has changed type, position or rotation. It then creates a pooled object from the
 * prototype's prefab for each allocated prop that lacks one. The tryGet overloads map world
 * handles back to scene components by following owner links from connection point to node to prop.
 * Objects are keyed by prototype, position and rotation, so a prop that moves gets a new object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PropSyncer
{
    readonly World world;
    Dictionary<PropPrototypeId, GameObjectPool<PropBehaviour>> objectPools = new Dictionary<PropPrototypeId, GameObjectPool<PropBehaviour>>();

    public struct LiveKey : IEquatable<LiveKey>
    {
        public PropPrototypeId id;
        public Vec3f position;
        public Vec3f eulerRotation;


        /// <summary>
        /// Two props with the same prototype, position and rotation produce equal keys and share
        /// one entry, so the second gets no object of its own.
        /// </summary>
        public bool Equals(LiveKey other) => id == other.id && position.Equals(other.position) && eulerRotation.Equals(other.eulerRotation);
        public override int GetHashCode() => HashCode.Combine((int)id, position, eulerRotation);

    }
    public Dictionary<LiveKey, PropBehaviour> liveObjects = new Dictionary<LiveKey, PropBehaviour>();

    public unsafe PropSyncer(World world)
    {
        this.world = world;
    }


    public unsafe PropBehaviour tryGet(PropHandle propHandle)
    {
        Prop* prop = world.tryGet(propHandle);
        if (prop == null)
            return null;

        liveObjects.TryGetValue(getLiveKey(prop), out PropBehaviour retVal);
        return retVal;
    }

    public unsafe NodeBody tryGet(NodeHandle nodeHandle)
    {
        Node* node = world.tryGet(nodeHandle);
        if (node == null)
            return null;

        PropBehaviour owner = tryGet(node->owner);
        if (owner == null)
            return null;


        // The node's index in its owner selects the matching body on the prop's object.
        return owner.nodeBodies[node->indexInOwner];
    }

    public unsafe ConnectionPointBody tryGet(ConnectionPointHandle connectionPointHandle)
    {
        ConnectionPoint* connectionPoint = world.tryGet(connectionPointHandle);
        if (connectionPoint == null)
            return null;

        NodeBody owner = tryGet(connectionPoint->owner);
        if (owner == null)
            return null;

        return owner.connectionPointBodies[connectionPoint->indexInOwner];
    }

    unsafe LiveKey getLiveKey(Prop* prop)
    {
        return new LiveKey()
        {
            id = prop->prototypeId,
            position = prop->position,
            eulerRotation = prop->eulerRotation
        };
    }

    unsafe bool isStillAlive(LiveKey liveKey, PropBehaviour liveObject)
    {
        // The prop is found through the object's handle. Its position is checked against the
        // object's transform and its rotation against the key.
        Prop* prop = world.tryGet(liveObject.propHandle);
        if (prop == null)
            return false;

        // Note: this check is IMPORTANT
        // It is possible for an object to be both moved AND changed type in the same tick
        // If this happens, we need to destroy and recreate the object
        if (prop->prototypeId != liveObject.PropPrototypeId)
            return false;

        if (prop->position != liveObject.transform.position)
            return false;

        if (!prop->eulerRotation.Equals(liveKey.eulerRotation))
            return false;

        // Compares squared distance, so props more than 1e16 units from the player are dropped.
        if ((prop->position - SystemHolder.instance.playerObject.transform.position).sqrMagnitude > 1e32f)
            return false;

        return true;
    }

    // make sure every prop that the sim indicates should exist has a live object, and vice versa
    public unsafe void sync()
    {
        // The list is created only when a stale entry is found, so an unchanged pass allocates
        // nothing. Removal waits until after the loop because a Dictionary cannot be modified
        // while it is being enumerated.
        List<LiveKey> toRemove = default;
        foreach ((LiveKey liveKey, PropBehaviour liveObject) in liveObjects)
        {
            if (!isStillAlive(liveKey, liveObject))
            {
                objectPools[liveObject.PropPrototypeId].destroy(liveObject);

                toRemove ??= new List<LiveKey>();
                toRemove.Add(liveKey);
            }
        }

        if (toRemove != null)
            foreach (LiveKey i in toRemove)
                liveObjects.Remove(i);

        // Runs after removal, so a prop that moved or changed type gets a fresh object under its
        // new key in the same call.
        for (int i = 0; i < world.props.slabs.size; i++)
        {
            Prop* prop = world.props.slabs.get(i);
            if (!prop->slabHeader.allocated)
                continue;

            if ((prop->position - SystemHolder.instance.playerObject.transform.position).sqrMagnitude > 1e32f)
                continue;

            var key = getLiveKey(prop);

            PropBehaviour liveEntry = default;
            if (!liveObjects.TryGetValue(key, out liveEntry))
            {
                // Pools are created lazily, one per prototype id.
                objectPools.TryGetValue(prop->prototypeId, out GameObjectPool<PropBehaviour> pool);
                if (pool == null)
                {
                    pool = new GameObjectPool<PropBehaviour>();
                    objectPools.Add(prop->prototypeId, pool);
                }

                PropBehaviour prefab = PropPrototypes.instance[prop->prototypeId].prefab;

                liveEntry = pool.instantiate(prefab);

                liveObjects[key] = liveEntry;

                liveEntry.transform.SetParent(SystemHolder.instance.liveListObject.transform);
                liveEntry.transform.position = prop->position;
                liveEntry.transform.eulerAngles = prop->eulerRotation;
                // The handle is set before resetVisualisation because behaviours read their prop
                // through it there.
                liveEntry.propHandle = prop->getHandleToSelf();

                liveEntry.resetVisualisation();
            }
        }
    }
}
