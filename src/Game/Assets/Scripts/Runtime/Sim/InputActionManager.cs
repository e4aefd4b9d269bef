/*
 * Turns player changes into bytes and back. add writes a one-byte type tag followed by the action
 * struct's raw bytes, and apply reads each tag, rebuilds that struct through the generic read
 * method and runs it against the world. Each action checks the world again when applied and does
 * nothing if its prop or point no longer resolves or the inventory can't pay, since it may run
 * some ticks after it was queued. Many actions trade inventory items for changes to props, pipes
 * or platform links through PropLogic.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

public interface IInputAction
{
    void apply(World world);
}

// Every change a player makes is an action: queued here, sent as bytes, and applied to the host's world.
public class InputActionManager
{
    /// <summary>
    /// A type's position in this array is its tag byte, so sender and host need the same order;
    /// appending keeps existing tags valid, and one byte allows at most 256 types.
    /// </summary>
    static readonly Type[] actionTypes =
    {
        typeof(PlacePropUsingItemData), typeof(PlacePropWithCostData), typeof(MovePropData), typeof(DisintegrateData),
        typeof(SetPropUpgradeSlotData), typeof(CollectCollectableData), typeof(CollectSubstrateData), typeof(CycleGoalSinkInputData),
        typeof(CraftRecipeData), typeof(TakeStackOutputData), typeof(FillStackInputData),
        typeof(ConnectPipeData), typeof(RemovePipeData), typeof(PlacePipeSphereData), typeof(PlacePlatformData), typeof(RemovePlatformData),
    };
    /// <summary>
    /// read is looked up by name once and specialised for each action type at apply time.
    /// </summary>
    static readonly MethodInfo readMethod = typeof(InputActionManager).GetMethod(nameof(read), BindingFlags.NonPublic | BindingFlags.Static);

    /// <summary>
    /// Client empties this list into its outbox each tick, and Server appends received actions to
    /// it.
    /// </summary>
    public List<byte[]> inputActions = new List<byte[]>();

    public void add<T>(T action) where T : unmanaged, IInputAction
    {
        // A type missing from actionTypes gets IndexOf -1, which the cast turns into tag 255;
        // apply skips any tag at or past the array's length.
        byte[] bytes = new byte[1 + Unsafe.SizeOf<T>()];
        bytes[0] = (byte)Array.IndexOf(actionTypes, typeof(T));
        // The struct is stored as raw bytes, which the unmanaged constraint makes possible.
        MemoryMarshal.Write(bytes.AsSpan(1), in action);
        inputActions.Add(bytes);
    }

    public static void apply(World world, List<byte[]> actions)
    {
        foreach (byte[] bytes in actions)
        {
            // Empty arrays and unknown tags are skipped instead of thrown on, since the bytes may
            // come from a client.
            if (bytes.Length > 0 && bytes[0] < actionTypes.Length)
            {
                ((IInputAction)readMethod.MakeGenericMethod(actionTypes[bytes[0]]).Invoke(null, new object[] { bytes }))?.apply(world);
            }
        }
        // The list is emptied after applying, so each action runs once.
        actions.Clear();
    }

    static IInputAction read<T>(byte[] bytes) where T : unmanaged, IInputAction
    {
        // A payload too short for T gives null, which the ?. in apply skips; a longer one is read
        // from its first bytes.
        return bytes.Length - 1 < Unsafe.SizeOf<T>() ? null : MemoryMarshal.Read<T>(bytes.AsSpan(1));
    }

    public static InventoryItemPrototypeId stackOutputItem(PropPrototypeId id)
    {
        // Recyclers yield Obtainium and every other stack maker yields Scrap; TakeStackOutputData
        // uses this.
        return id == PropPrototypeId.Recycler ? InventoryItemPrototypeId.Obtainium : InventoryItemPrototypeId.Scrap;
    }
}

public struct PlacePropUsingItemData : IInputAction
{
    public PropPrototypeId propPrototypeId;
    public Vec3f position;
    public Vec3f eulerRotation;

    public unsafe void apply(World world)
    {
        // Costs one of the prop's item, and without it nothing is placed.
        if (world.data.inventory.tryRemove(PropPrototypes.instance[propPrototypeId].itemId, 1))
        {
            PropLogic.placeProp(world, propPrototypeId, position, eulerRotation);
        }
    }
}

public struct PlacePropWithCostData : IInputAction
{
    public PropPrototypeId propPrototypeId;
    public Vec3f position;
    public Vec3f eulerRotation;
    public int cost;

    public unsafe void apply(World world)
    {
        // Same as placing from an item, except the amount taken is cost instead of one.
        if (world.data.inventory.tryRemove(PropPrototypes.instance[propPrototypeId].itemId, cost))
        {
            PropLogic.placeProp(world, propPrototypeId, position, eulerRotation);
        }
    }
}

public struct MovePropData : IInputAction
{
    public PropNetworkIdentifier prop;
    public Vec3f position;
    public Vec3f eulerRotation;

    public unsafe void apply(World world)
    {
        Prop* p = prop.tryGet(world);
        // A prop that no longer resolves makes the move a no-op.
        if (p != null)
        {
            p->position = position;
            p->eulerRotation = eulerRotation;
        }
    }
}

public struct DisintegrateData : IInputAction
{
    public PropNetworkIdentifier prop;

    public unsafe void apply(World world)
    {
        Prop* p = prop.tryGet(world);
        if (p == null)
        {
            return;
        }
        ref Inventory inventory = ref world.data.inventory;
        // Junk first pays its needed item unless that is None, then gives its item and falls
        // through to removal.
        if (p->prototypeId == PropPrototypeId.JunkObject)
        {
            if (p->data.junk.neededItem != InventoryItemPrototypeId.None && !inventory.tryRemove(p->data.junk.neededItem, 1))
            {
                return;
            }
            inventory.add(p->data.junk.givenItem, 1);
        }
        else if (PropLogic.isRefreshable(p->prototypeId))
        {
            // Refreshable props are drained, not removed: a pull takes the smaller of
            // amountPerPull and storedAmount, so 3 per pull with 2 stored gives 2. An empty one
            // costs no charge, because amount is checked before tryRemove.
            int amount = Math.Min(p->data.refreshable.amountPerPull, p->data.refreshable.storedAmount);
            if (amount == 0 || !inventory.tryRemove(InventoryItemPrototypeId.DisintegratorCharge, 1))
            {
                return;
            }
            p->data.refreshable.storedAmount -= amount;
            inventory.add(p->data.refreshable.itemGiven, amount);
            return;
        }
        else if (p->prototypeId != PropPrototypeId.PlaceableLamp && !inventory.tryRemove(InventoryItemPrototypeId.DisintegratorCharge, 1))
        {
            return;
        }
        // Reached by junk that paid, by lamps for free, and by other props after one
        // DisintegratorCharge.
        PropLogic.removeProp(world, p);
    }
}

public struct SetPropUpgradeSlotData : IInputAction
{
    public PropNetworkIdentifier prop;
    public int index;
    public bool upgraded;

    public unsafe void apply(World world)
    {
        Prop* p = prop.tryGet(world);
        // Setting a slot to its current state does nothing, so no item is taken or refunded twice.
        if (p == null || p->getUpgraded(index) == upgraded)
        {
            return;
        }
        InventoryItemPrototypeId item = PropPrototypes.instance[p->prototypeId].upgradeSlots[index].itemType;
        // An upgrade costs one of the slot's item, or zero when that item is None; removing an
        // upgrade refunds the item unless it is None.
        if (upgraded && !world.data.inventory.tryRemove(item, item == InventoryItemPrototypeId.None ? 0 : 1))
        {
            return;
        }
        if (!upgraded && item != InventoryItemPrototypeId.None)
        {
            world.data.inventory.add(item, 1);
        }
        p->setUpgraded(index, upgraded);
    }
}

public struct CollectCollectableData : IInputAction
{
    public PropNetworkIdentifier prop;

    public unsafe void apply(World world)
    {
        Prop* p = prop.tryGet(world);
        if (p != null)
        {
            // Gives the stored amount, then removes the collectable.
            world.data.inventory.add(p->data.collectable.givenItem, p->data.collectable.amount);
            PropLogic.removeProp(world, p);
        }
    }
}

public struct CollectSubstrateData : IInputAction
{
    public void apply(World world)
    {
        // Substrate comes from a shared world count and stops at zero.
        if (world.data.substrateCount > 0)
        {
            world.data.substrateCount--;
            world.data.inventory.add(InventoryItemPrototypeId.Substrate, 1);
        }
    }
}

public struct CycleGoalSinkInputData : IInputAction
{
    public PropNetworkIdentifier goalSink;

    public unsafe void apply(World world)
    {
        Prop* p = goalSink.tryGet(world);
        if (p == null)
        {
            return;
        }
        // The sink's input is the first point of its first node.
        ConnectionPoint* input = world.get(world.get(p->getNode(0))->getConnectionPoint(0));
        int fluid = (int)input->staticItemType;
        do
        {
            // Steps to the next fluid id, wrapping at the table's length and skipping ids valued
            // 0. With values [0,5,0,2] and current id 1, it tries 2 (value 0, skipped), then 3,
            // and sets 3.
            fluid = (fluid + 1) % Constants.goalSinkNodeValues.Length;
        } while (Constants.goalSinkNodeValues[fluid] == 0);
        input->setStaticItemType(world, (FluidPrototypeId)fluid);
    }
}

public struct CraftRecipeData : IInputAction
{
    public PropNetworkIdentifier machine;
    public InventoryItemPrototypeId recipe;

    public unsafe void apply(World world)
    {
        Prop* p = machine.tryGet(world);
        if (p == null)
        {
            return;
        }
        // A MachineMaker pays with all of its stored goal juice once there is enough; other
        // machines pay Obtainium equal to the craftCost of the building that the recipe item
        // places.
        if (p->prototypeId == PropPrototypeId.MachineMaker)
        {
            if (p->data.machineMaker.storedGoalJuice < Constants.machineMakerGoalJuiceNeeded)
            {
                return;
            }
            p->data.machineMaker.storedGoalJuice = 0;
        }
        else if (!world.data.inventory.tryRemove(InventoryItemPrototypeId.Obtainium, PropPrototypes.instance[InventoryItemPrototypes.instance[recipe].placedBuildingId].craftCost))
        {
            return;
        }
        world.data.inventory.add(recipe, 1);
    }
}

public struct TakeStackOutputData : IInputAction
{
    public PropNetworkIdentifier prop;

    public unsafe void apply(World world)
    {
        Prop* p = prop.tryGet(world);
        if (p != null)
        {
            // Hands over the whole stored count and resets it to 0.
            world.data.inventory.add(InputActionManager.stackOutputItem(p->prototypeId), p->data.itemMaker.storedCount);
            p->data.itemMaker.storedCount = 0;
        }
    }
}

public struct FillStackInputData : IInputAction
{
    public PropNetworkIdentifier prop;

    public unsafe void apply(World world)
    {
        Prop* p = prop.tryGet(world);
        if (p != null)
        {
            // Moves as much Scrap as both the inventory and the free room allow, so 10 Scrap with
            // maxInput 8 and inputCount 5 moves 3. The amount never exceeds the Scrap held, so the
            // tryRemove result is not checked.
            int amount = Math.Min(world.data.inventory.getCount(InventoryItemPrototypeId.Scrap), p->data.itemMaker.maxInput - p->data.itemMaker.inputCount);
            world.data.inventory.tryRemove(InventoryItemPrototypeId.Scrap, amount);
            p->data.itemMaker.inputCount += amount;
        }
    }
}

public struct ConnectPipeData : IInputAction
{
    public ConnectionPointNetworkIdentifier from;
    public ConnectionPointNetworkIdentifier to;

    public unsafe void apply(World world)
    {
        ConnectionPoint* a = from.tryGet(world);
        ConnectionPoint* b = to.tryGet(world);
        // Connects only when whyCantConnect gives no reason, the same check the pipe tool shows
        // before sending.
        if (PropLogic.whyCantConnect(world, a, b) == null)
        {
            PropLogic.connect(world, a, b);
        }
    }
}

public struct RemovePipeData : IInputAction
{
    public ConnectionPointNetworkIdentifier end;

    public unsafe void apply(World world)
    {
        ConnectionPoint* cp = end.tryGet(world);
        if (cp != null)
        {
            PropLogic.disconnect(world, cp);
        }
    }
}

// Puts a pipe sphere on a surface and pipes the free point `from` into its first end.
public struct PlacePipeSphereData : IInputAction
{
    public ConnectionPointNetworkIdentifier from;
    public Vec3f position;

    public unsafe void apply(World world)
    {
        ConnectionPoint* a = from.tryGet(world);
        // Only a free point on a normal pipe can feed a sphere.
        if (a == null || a->connectedTo != ConnectionPointHandle.Null || a->pipeType != PipeType.Normal)
        {
            return;
        }
        Prop* sphere = PropLogic.placeProp(world, PropPrototypeId.IntermediatePipeSphere, position, default);
        // The point is looked up again after placeProp, which adds to the world's storage, instead
        // of reusing the earlier pointer.
        a = from.tryGet(world);
        // The sphere's first point takes the pipe; the pipe tool then continues from its second
        // point.
        PropLogic.connect(world, a, world.get(world.get(sphere->getNode(0))->getConnectionPoint(0)));
    }
}

// Links start to end (each an existing platform or a new one at a position) as a platform segment.
public struct PlacePlatformData : IInputAction
{
    public const float maxSegmentLength = 15f;
    public PlatformPointNetworkIdentifier start;
    public PlatformPointNetworkIdentifier end;

    public static unsafe bool isGrounded(World world, PlatformPointNetworkIdentifier point)
    {
        // An existing platform reports its own flag, while a new position, or a platform that no
        // longer resolves, uses the flag in the identifier.
        Prop* platform = point.isPlatform ? point.u.platform.tryGet(world) : null;
        return platform != null ? platform->data.platform.grounded : point.grounded;
    }

    // Why start can't be linked to end, or null if it can.
    public static unsafe string whyCantLink(World world, PlatformPointNetworkIdentifier start, PlatformPointNetworkIdentifier end)
    {
        Prop* from = start.isPlatform ? start.u.platform.tryGet(world) : null;
        Prop* to = end.isPlatform ? end.u.platform.tryGet(world) : null;
        // Checks run in this order: both ends resolve; neither end is already linked on that side
        // and they are not the same platform; the ends are at most 15 apart; at least one end is
        // grounded. Two ungrounded points 10 apart get "Next segment must be grounded", while at
        // 16 apart "Segment too long" is returned first.
        if (start.getPosition(world) == Utils.INVALID_VECTOR3 || end.getPosition(world) == Utils.INVALID_VECTOR3)
        {
            return "Missing end";
        }
        if ((from != null && from->data.platform.next != PropHandle.Null) || (to != null && (to == from || to->data.platform.previous != PropHandle.Null)))
        {
            return "Already linked";
        }
        if ((start.getPosition(world) - end.getPosition(world)).magnitude > maxSegmentLength)
        {
            return "Segment too long";
        }
        return !isGrounded(world, start) && !isGrounded(world, end) ? "Next segment must be grounded" : null;
    }

    static unsafe PropHandle platformAt(World world, PlatformPointNetworkIdentifier point)
    {
        // An existing platform is used as is, and a position becomes a new Platform prop carrying
        // the identifier's grounded flag.
        if (point.isPlatform)
        {
            return point.u.platform.handle;
        }
        Prop* platform = PropLogic.placeProp(world, PropPrototypeId.Platform, point.u.position, default);
        platform->data.platform.grounded = point.grounded;
        return platform->getHandleToSelf();
    }

    public unsafe void apply(World world)
    {
        // Checked again here because the world may have changed since the action was queued.
        if (whyCantLink(world, start, end) != null)
        {
            return;
        }
        PropHandle from = platformAt(world, start);
        PropHandle to = platformAt(world, end);
        // Both links are set from handles resolved after both platforms exist, making each segment
        // a doubly linked pair.
        world.get(from)->data.platform.next = to;
        world.get(to)->data.platform.previous = from;
    }
}

public struct RemovePlatformData : IInputAction
{
    public PropNetworkIdentifier platform;

    public unsafe void apply(World world)
    {
        Prop* p = platform.tryGet(world);
        if (p == null)
        {
            return;
        }
        // Neighbours are unlinked first, so no platform keeps a handle to the removed one and both
        // are free to link again.
        Prop* previous = world.tryGet(p->data.platform.previous);
        Prop* next = world.tryGet(p->data.platform.next);
        if (previous != null)
        {
            previous->data.platform.next = PropHandle.Null;
        }
        if (next != null)
        {
            next->data.platform.previous = PropHandle.Null;
        }
        PropLogic.removeProp(world, p);
    }
}
