/*
 * Makes the Unity scene follow the simulated world and moves level-placed props into the world.
 * sync leaves props to PropSyncer, then works out from the world's connection points which pipes
 * should exist, and creates or destroys PipeBody objects to match, keyed by the handles at their
 * ends. movePropsFromSceneToSystem turns each scene PropBehaviour into a world prop, copies its
 * editor-set values and destroys the scene object. GameObjectPool recycles deactivated components.
 */
using System.Collections.Generic;
using UnityEngine;

// Keeps the scene showing the world: props through PropSyncer, pipes as PipeBodies.
public class SystemSync
{
    // The layer that PipeInteraction's path check looks through.
    public const int pipeLayer = 11;
    public PropSyncer propSyncer;
    /// <summary>
    /// Holds one PipeBody per connected pair, keyed with the lower handle value first.
    /// </summary>
    Dictionary<(ConnectionPointHandle, ConnectionPointHandle), PipeBody> pipes = new Dictionary<(ConnectionPointHandle, ConnectionPointHandle), PipeBody>();

    public SystemSync(World world)
    {
        propSyncer = new PropSyncer(world);
    }

    public unsafe void sync(World world)
    {
        propSyncer.sync();

        var wanted = new HashSet<(ConnectionPointHandle, ConnectionPointHandle)>();
        for (int i = 0; i < world.connectionPoints.slabs.size; i++)
        {
            ConnectionPoint* cp = world.connectionPoints.slabs.get(i);
            ConnectionPointHandle self = cp->getHandleToSelf();
            // Each connection is stored on both of its points, so keeping only the point with the
            // lower handle value gives one key per pipe. Unallocated slab entries and points
            // without a scene body are skipped.
            if (((SlabHeader*)cp)->allocated && cp->connectedTo != ConnectionPointHandle.Null && self.h.v < cp->connectedTo.h.v
                && cp->body() != null && world.get(cp->connectedTo)->body() != null)
            {
                wanted.Add((self, cp->connectedTo));
            }
        }
        // Keys are copied because entries are removed while looping. A PipeBody that Unity has
        // already destroyed compares equal to null, so its entry is dropped and the pipe is made
        // again below.
        foreach (var key in new List<(ConnectionPointHandle, ConnectionPointHandle)>(pipes.Keys))
        {
            if (!wanted.Contains(key) || pipes[key] == null)
            {
                if (pipes[key] != null)
                {
                    Object.Destroy(pipes[key].gameObject);
                }
                pipes.Remove(key);
            }
        }
        foreach (var key in wanted)
        {
            if (!pipes.ContainsKey(key))
            {
                // Created on pipeLayer so the pipe tool's path check sees it.
                PipeBody pipe = new GameObject("Pipe") { layer = pipeLayer }.AddComponent<PipeBody>();
                pipe.transform.SetParent(SystemHolder.instance.liveListObject.transform);
                pipe.setup(key.Item1, key.Item2);
                pipes[key] = pipe;
            }
        }
    }

    // The props that the level put into the scene become world props; PropSyncer shows them again from their prefabs.
    public unsafe void movePropsFromSceneToSystem(World world)
    {
        foreach (PropBehaviour behaviour in Object.FindObjectsOfType<PropBehaviour>())
        {
            Prop* prop = PropLogic.placeProp(world, behaviour.PropPrototypeId, behaviour.transform.position, behaviour.transform.eulerAngles);
            copyEditorValues(world, prop, behaviour);
            Object.Destroy(behaviour.gameObject);
        }
    }

    static unsafe void copyEditorValues(World world, Prop* prop, PropBehaviour behaviour)
    {
        NodeBody[] nodeBodies = behaviour.GetComponentsInChildren<NodeBody>(true);
        // Node bodies match prop nodes by index, up to the smaller of the two counts, and
        // connection point bodies match points by index within each node.
        for (int n = 0; n < nodeBodies.Length && n < prop->nodeCount; n++)
        {
            ConnectionPointBody[] bodies = nodeBodies[n].connectionPointBodies;
            for (int c = 0; c < bodies.Length; c++)
            {
                world.get(world.get(prop->getNode(n))->getConnectionPoint(c))->setStaticItemType(world, bodies[c].editorOnly_fluidType);
            }
        }

        // The first matching case wins, so a type matched by an earlier case never reaches a later
        // one.
        switch (behaviour)
        {
            case RefreshableLootBehavior loot:
                prop->data.refreshable.itemGiven = loot.editorOnly_itemGiven;
                prop->data.refreshable.maxAmount = loot.editorOnly_maxAmount;
                prop->data.refreshable.amountPerPull = loot.editorOnly_amountPerPull;
                // Refreshable loot starts full.
                prop->data.refreshable.storedAmount = loot.editorOnly_maxAmount;
                break;
            case JunkObjectBehavior junk:
                prop->data.junk.givenItem = junk.editorOnly_givenItem;
                prop->data.junk.neededItem = junk.editorOnly_neededItem;
                prop->data.junk.meshIndex = junk.editorOnly_meshIndex;
                break;
            case CollectableItemBehavior collectable:
                prop->data.collectable.givenItem = collectable.editorOnly_givenItem;
                prop->data.collectable.amount = collectable.editorOnly_amount;
                break;
            case TeleportPadBehavior pad:
                prop->data.telepad.group = pad.editorOnly_group;
                setInputTypes(world, prop, pad.editorOnly_fluidRequired);
                break;
            case ResearchNodeBehaviour research:
                prop->data.researchNode.researchId = research.editorOnly_startingResearchId;
                break;
            case DoubleDoorTwinInputBehaviour twinDoor:
                setInputTypes(world, prop, twinDoor.editorOnly_neededType, twinDoor.editorOnly_secondNeeded);
                break;
            case InputDoorBehaviour door:
                setInputTypes(world, prop, door.editorOnly_neededType);
                break;
            case EndGoalSinkBehaviour sink:
                setInputTypes(world, prop, sink.editorOnly_startingInput);
                break;
            case SourceMultiBehaviour multi:
                setOutputTypes(world, prop, multi.editorOnly_fluidType);
                break;
            case SourceSmallBehaviour small:
                setOutputTypes(world, prop, small.editorOnly_fluidType);
                break;
        }
    }

    // Sets each node's input points to first, and its second input (if any) to second.
    static unsafe void setInputTypes(World world, Prop* prop, FluidPrototypeId first, FluidPrototypeId? second = null)
    {
        for (int n = 0; n < prop->nodeCount; n++)
        {
            Node* node = world.get(prop->getNode(n));
            // inputs counts the Input points within each node: the first gets first, the second
            // gets second when it is given, and any later ones get first again.
            for (int c = 0, inputs = 0; c < node->connectionPointCount; c++)
            {
                ConnectionPoint* cp = world.get(node->getConnectionPoint(c));
                if (cp->connectionType == ConnectionPointType.Input)
                {
                    cp->setStaticItemType(world, inputs++ == 1 && second.HasValue ? second.Value : first);
                }
            }
        }
    }

    static unsafe void setOutputTypes(World world, Prop* prop, FluidPrototypeId fluid)
    {
        // Only the first node's points get the fluid, whatever their connection type.
        Node* node = world.get(prop->getNode(0));
        for (int c = 0; c < node->connectionPointCount; c++)
        {
            world.get(node->getConnectionPoint(c))->setStaticItemType(world, fluid);
        }
    }
}

// Reuses deactivated instances of prefabs instead of making new ones each time.
public class GameObjectPool<T> where T : Component
{
    Stack<T> free = new Stack<T>();

    public T instantiate(T prefab)
    {
        // Skips pooled entries that Unity has destroyed since they were returned.
        while (free.Count > 0)
        {
            T pooled = free.Pop();
            if (pooled != null)
            {
                pooled.gameObject.SetActive(true);
                return pooled;
            }
        }
        // prefab is used only when nothing usable is pooled, so a pooled instance comes back
        // whichever prefab is passed.
        return Object.Instantiate(prefab);
    }

    public void destroy(T instance)
    {
        instance.gameObject.SetActive(false);
        free.Push(instance);
    }
}
