/*
 * Maps a scene object back to its connection point in the simulation. It walks up to the parent
 * NodeBody, then to the owning PropBehaviour's prop, then to the node at the NodeBody's index, and
 * finally to the point at this body's position among the node's child ConnectionPointBody
 * components. Any missing or out-of-range link gives null instead of throwing.
 */
using System;
using UnityEngine;

public class ConnectionPointBody : MonoBehaviour
{
    public PipeType editorOnly_pipeType;
    public ConnectionPointType editorOnly_connectionPointType;
    public FluidPrototypeId editorOnly_fluidType;

    public unsafe ConnectionPoint* tryGetConnectionPoint() {
        var world = SystemHolder.instance.world;
        NodeBody nodeBody = GetComponentInParent<NodeBody>();
        if (nodeBody == null || nodeBody.owner == null) {
            return null;
        }

        Prop* prop = nodeBody.owner.tryGetProp();
        if (prop == null || nodeBody.index >= prop->nodeCount) {
            return null;
        }

        Node* node = world.tryGet(prop->getNode(nodeBody.index));
        // The order of the child bodies must match the order of the node's connection points,
        // since this index selects the point.
        int i = Array.IndexOf(nodeBody.connectionPointBodies, this);
        if (node == null || i < 0 || i >= node->connectionPointCount) {
            return null;
        }
        return world.tryGet(node->getConnectionPoint(i));
    }

    public unsafe ConnectionPointHandle getHandle() {
        ConnectionPoint* connectionPoint = tryGetConnectionPoint();
        // Gives ConnectionPointHandle.Null when the point can't be resolved.
        return connectionPoint == null ? ConnectionPointHandle.Null : connectionPoint->getHandleToSelf();
    }
}
