using System.Linq;
using System.Runtime.CompilerServices;
using Unity.Collections.LowLevel.Unsafe;

// The ConnectionPoint dense struct is the main workhorse during matchmaking.
public unsafe struct ConnectionPoint {
    SlabHeader slabHeader;
    public ConnectionPointType connectionType;
    public PipeType pipeType;
    FluidPrototypeId _staticItemType;
    public FluidPrototypeId staticItemType {
         readonly get => _staticItemType;
         private set {
             _staticItemType = value;
         }
    }
    public void setStaticItemType(World world, FluidPrototypeId type) {
        staticItemType = type;
        world.data.dirty = true;
    }

    public NodeHandle owner;
    public short distanceFromProducer;
    byte flags;
    public sbyte _indexInOwner;
    public int indexInOwner {
        get => _indexInOwner;
        set => _indexInOwner = (sbyte)value;
    }
    public bool satisfied {
        get => Bit.get(flags, 0);
        set => Bit.set(ref flags, 0, value);
    }
    public bool consuming {
        get => Bit.get(flags, 1);
        set => Bit.set(ref flags, 1, value);
    }
    public ConnectionPointHandle connectedTo;
    public FluidPrototypeId currentItemType;

    public ConnectionPointHandle getHandleToSelf() {
        return ConnectionPointAllocator.convertHandle(SlabAllocator<ConnectionPoint>.fabricateHandleFromHeader(slabHeader));
    }

    public ConnectionPointBody body() {
        return SystemHolder.instance.syncer.propSyncer.tryGet(getHandleToSelf());
    }
}

public unsafe partial struct Node {
    public SlabHeader slabHeader;
    public PropHandle owner;
    sbyte _indexInOwner;
    public int indexInOwner {
        get => _indexInOwner;
        set => _indexInOwner = (sbyte)value;
    }

    sbyte _connectionPointCount;
    public int connectionPointCount {
        get => _connectionPointCount;
        private set => _connectionPointCount = (sbyte)value;
    }
    const int MAX_CONNECTION_POINT_COUNT = 10;
    fixed uint _connectionPoints[MAX_CONNECTION_POINT_COUNT * 2];

    public bool isIntermediateNode(World world) {
        return world.tryGet(getConnectionPoint(0))->connectionType == ConnectionPointType.IntermediateConnection;
    }

    public bool isBucket(World world) {
        var conn = world.tryGet(getConnectionPoint(0))->connectionType;
        return conn == ConnectionPointType.BucketInput || 
                conn == ConnectionPointType.BucketOutput;
    }

    // Node internal rep of the bucket
    public FluidPrototypeId bucketItem;
    public int bucketAmount;
    public bool bucketFilling;
    public bool bucketDraining;

    public bool satisfied;

    public NodeHandle getHandleToSelf() {
         return NodeAllocator.convertHandle(SlabAllocator<ConnectionPoint>.fabricateHandleFromHeader(slabHeader));
    }

    public NodeBody body() {
        return SystemHolder.instance.syncer.propSyncer.tryGet(getHandleToSelf());
    }
}

// For now there is one entry for each prop on the station, the data is loaded from a level file.
public unsafe struct Prop {
    public SlabHeader slabHeader;
    public PropPrototypeId prototypeId;
    byte _upgradeFlags;
    byte _lockedFlags;
    sbyte _nodeCount;
    public int nodeCount {
        get => _nodeCount;
        set => _nodeCount = (sbyte)value;
    }
    public bool getUpgraded(int i) => Bit.get(_upgradeFlags, i);
    public void setUpgraded(int i, bool val) => Bit.set(ref _upgradeFlags, i, val);

    public bool getLocked(int i) => Bit.get(_lockedFlags, i);
    public void setLocked(int i, bool val) => Bit.set(ref _lockedFlags, i, val);

    // Moved with dragging - location
    public Vec3f position; // METERS
    public Vec3f eulerRotation; // Degrees

    // nodes
    public const int MAX_NODE_COUNT = 6;
    fixed uint _nodeIds[MAX_NODE_COUNT * 2];
    public PropExtraData data;

    public PropHandle getHandleToSelf() {
        return PropAllocator.convertHandle(SlabAllocator<ConnectionPoint>.fabricateHandleFromHeader(slabHeader));
    }
}

// This seems a little oddball architecturally, but 'Prop' belongs to the game and
// 'Node' belongs to the sim so the obvious way to really do this would be to have
// PlatformExtraData contained in Prop and have Node.data.Platform.next. Oof.
public unsafe struct PlatformExtraData {
    // in the context of a list of chained props this whole prop is a node.
    // so in that case next is the next prop in a conceptual list of props.
    public PropHandle next;
    public PropHandle previous;


    // flags
    byte _flags;
    public bool grounded {
        get => Bit.get(_flags, 0);
        set => Bit.set(ref _flags, 0, value);
    }
    public bool nextInMiddle {
        get => Bit.get(_flags, 1);
        set => Bit.set(ref _flags, 1, value);
    }
}
