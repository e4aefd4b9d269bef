/*
 * Holds the simulation state: props, their nodes and the nodes' connection points are unmanaged
 * structs kept in three slab allocators. They link to each other through handles stored as (v,
 * generation) pairs. A Prop lists its nodes, a Node lists its connection points and names its
 * owning Prop, and a ConnectionPoint names its owner node and the point it is connected to. World
 * resolves handles with get, which asserts, or tryGet, which returns null. save writes WorldData
 * and then the three slab arrays as raw bytes, and load reads them back in the same order.
 */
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
    /// <summary>
    /// The only way to change the fixed fluid type, since the setter is private. It also sets the
    /// world's dirty flag.
    /// </summary>
    public void setStaticItemType(World world, FluidPrototypeId type) {
        staticItemType = type;
        world.data.dirty = true;
    }

    public NodeHandle owner;
    public short distanceFromProducer;
    /// <summary>
    /// Bit 0 stores satisfied and bit 1 stores consuming.
    /// </summary>
    byte flags;
    /// <summary>
    /// Stored as an sbyte, so values set through indexInOwner outside -128 to 127 wrap.
    /// </summary>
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

    /// <summary>
    /// Rebuilds this record's handle from its header, whose index already holds the slot plus one.
    /// The generic argument to SlabAllocator does not change the result, because the method reads
    /// only the header.
    /// </summary>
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
    /// <summary>
    /// Ten (v, generation) pairs, two uints per point. Point i sits at elements 2i and 2i+1, so
    /// point 3 reads elements 6 and 7.
    /// </summary>
    fixed uint _connectionPoints[MAX_CONNECTION_POINT_COUNT * 2];

    /// <summary>
    /// Classifies the whole node by its first connection point, so the node needs at least one
    /// point.
    /// </summary>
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

    public ConnectionPointHandle getConnectionPoint(int i) {
        return new ConnectionPointHandle { h = new SlabHandle { v = (int)_connectionPoints[i * 2], generation = _connectionPoints[i * 2 + 1] } };
    }

    /// <summary>
    /// Appends at the slot given by connectionPointCount. The buffer holds ten pairs, so at most
    /// ten points can be added.
    /// </summary>
    public void addConnectionPoint(ConnectionPointHandle handle) {
        _connectionPoints[connectionPointCount * 2] = (uint)handle.h.v;
        _connectionPoints[connectionPointCount * 2 + 1] = handle.h.generation;
        connectionPointCount++;
    }
}

// For now there is one entry for each prop on the station, the data is loaded from a level file.
public unsafe struct Prop {
    public SlabHeader slabHeader;
    public PropPrototypeId prototypeId;
    /// <summary>
    /// One bit per upgrade slot index, so at most 8 slots can be tracked. _lockedFlags uses the
    /// same indexing.
    /// </summary>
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
    /// <summary>
    /// Six (v, generation) pairs laid out like Node's connection point buffer; node i sits at
    /// elements 2i and 2i+1.
    /// </summary>
    fixed uint _nodeIds[MAX_NODE_COUNT * 2];
    public PropExtraData data;

    public PropHandle getHandleToSelf() {
        return PropAllocator.convertHandle(SlabAllocator<ConnectionPoint>.fabricateHandleFromHeader(slabHeader));
    }

    public NodeHandle getNode(int i) {
        return new NodeHandle { h = new SlabHandle { v = (int)_nodeIds[i * 2], generation = _nodeIds[i * 2 + 1] } };
    }

    public void setNode(int i, NodeHandle handle) {
        _nodeIds[i * 2] = (uint)handle.h.v;
        _nodeIds[i * 2 + 1] = handle.h.generation;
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
    /// <summary>
    /// Bit 0 of _flags; nextInMiddle uses bit 1.
    /// </summary>
    public bool grounded {
        get => Bit.get(_flags, 0);
        set => Bit.set(ref _flags, 0, value);
    }
    public bool nextInMiddle {
        get => Bit.get(_flags, 1);
        set => Bit.set(ref _flags, 1, value);
    }
}

public unsafe class World {
    public PropAllocator props = new PropAllocator();
    public NodeAllocator nodes = new NodeAllocator();
    public ConnectionPointAllocator connectionPoints = new ConnectionPointAllocator();
    public WorldData data;

    public Prop* get(PropHandle handle) => props.get(handle);
    public Prop* tryGet(PropHandle handle) => props.tryGet(handle);
    public Node* get(NodeHandle handle) => nodes.get(handle);
    public Node* tryGet(NodeHandle handle) => nodes.tryGet(handle);
    public ConnectionPoint* get(ConnectionPointHandle handle) => connectionPoints.get(handle);
    public ConnectionPoint* tryGet(ConnectionPointHandle handle) => connectionPoints.tryGet(handle);

    /// <summary>
    /// Returns null both for a stale handle and for a live prop of a different prototype.
    /// </summary>
    public Prop* tryGet(PropHandle handle, PropPrototypeId prototypeId) {
        Prop* prop = props.tryGet(handle);
        return prop != null && prop->prototypeId == prototypeId ? prop : null;
    }

    /// <summary>
    /// Throws if the handle is stale or if the prop has a different prototype.
    /// </summary>
    public Prop* get(PropHandle handle, PropPrototypeId prototypeId) {
        Prop* prop = props.get(handle);
        SUtil.ReleaseAssert(prop->prototypeId == prototypeId);
        return prop;
    }

    /// <summary>
    /// Prop logic runs before the tick advances, so one update sees tick N and leaves N+1.
    /// </summary>
    public void update() {
        PropLogic.update(this);
        data.currentTick++;
    }

    public byte[] save() {
        var stream = new System.IO.MemoryStream();
        var writer = new System.IO.BinaryWriter(stream);
        // WorldData is written as its raw memory image. This works because every field is
        // unmanaged, including the 32 inlined PlayerData entries.
        writer.Write(System.Runtime.InteropServices.MemoryMarshal.AsBytes(new System.Span<WorldData>(ref data)));
        // The order props, nodes, connection points must match load.
        write(writer, props.slabs);
        write(writer, nodes.slabs);
        write(writer, connectionPoints.slabs);
        return stream.ToArray();
    }

    /// <summary>
    /// Overwrites data and all three slab arrays in place. Handles stored inside the records stay
    /// valid because slots keep their positions and generations.
    /// </summary>
    public void load(byte[] bytes) {
        var reader = new System.IO.BinaryReader(new System.IO.MemoryStream(bytes));
        reader.Read(System.Runtime.InteropServices.MemoryMarshal.AsBytes(new System.Span<WorldData>(ref data)));
        read(reader, props.slabs);
        read(reader, nodes.slabs);
        read(reader, connectionPoints.slabs);
    }

    static void write<T>(System.IO.BinaryWriter writer, UnManagedArray<T> slabs) where T : unmanaged {
        writer.Write(slabs.size);
        // Each array is written as its int size followed by size * sizeof(T) bytes; 256 records of
        // 40 bytes add 4 + 10240 bytes.
        writer.Write(new System.ReadOnlySpan<byte>(slabs.data, slabs.size * sizeof(T)));
    }

    static void read<T>(System.IO.BinaryReader reader, UnManagedArray<T> slabs) where T : unmanaged {
        // Zeroing is skipped because the next Read writes over the resized buffer.
        slabs.realloc(reader.ReadInt32(), zeroMemory: false);
        reader.Read(new System.Span<byte>(slabs.data, slabs.size * sizeof(T)));
    }
}

public struct WorldData {
    public ulong currentTick;
    public bool dirty;
    public Inventory inventory;
    public ResearchData researchData;
    public int substrateCount;
    public int substrateProgress;
    public PlayerDataArray players;
}

public unsafe struct Inventory {
    /// <summary>
    /// One count per InventoryItemPrototypeId value below 32, indexed by the enum's integer.
    /// </summary>
    fixed int _counts[32];
    public int getCount(InventoryItemPrototypeId id) => _counts[(int)id];
    public void add(InventoryItemPrototypeId id, int amount) => _counts[(int)id] += amount;

    // Takes amount of id if there is that much, else takes nothing.
    public bool tryRemove(InventoryItemPrototypeId id, int amount) {
        // With 5 held, asking for 7 returns false and leaves 5; asking for 5 leaves 0.
        if (_counts[(int)id] < amount) {
            return false;
        }
        _counts[(int)id] -= amount;
        return true;
    }
}

public struct ResearchData {
    /// <summary>
    /// One bit per ResearchId, so ids must be 0 to 31.
    /// </summary>
    uint _unlocked;
    public bool getUnlocked(ResearchId id) => (_unlocked & (1u << (int)id)) != 0;
    public void setUnlocked(ResearchId id, bool value) {
        // Goes through int because Bit.set has only int and byte overloads; the casts keep all 32
        // bits unchanged.
        int bits = (int)_unlocked;
        Bit.set(ref bits, (int)id, value);
        _unlocked = (uint)bits;
    }
}

public struct PlayerData {
    public NetUid id;
    public Vec3f position;
    public Vec3f rotation;
}

/// <summary>
/// Thirty-two PlayerData entries stored inline, so WorldData stays one unmanaged block that save
/// can copy.
/// </summary>
[System.Runtime.CompilerServices.InlineArray(32)]
public struct PlayerDataArray {
    PlayerData _element;
    public PlayerData get(int i) => this[i];
    public void set(int i, PlayerData player) => this[i] = player;
}

public struct NetUid : System.IEquatable<NetUid> {
    System.Guid guid;
    public NetUid(System.Guid guid) { this.guid = guid; }
    /// <summary>
    /// Guid.Parse throws on text that is not a valid GUID.
    /// </summary>
    public NetUid(string text) { guid = System.Guid.Parse(text); }
    public override string ToString() => guid.ToString();
    public bool Equals(NetUid other) => guid == other.guid;
    public override bool Equals(object obj) => obj is NetUid other && Equals(other);
    public override int GetHashCode() => guid.GetHashCode();
    public static bool operator ==(NetUid a, NetUid b) => a.Equals(b);
    public static bool operator !=(NetUid a, NetUid b) => !a.Equals(b);
}
