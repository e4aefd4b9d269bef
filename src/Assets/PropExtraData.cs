/*
 * Holds the per-kind state of a prop in one explicit-layout union, plus the small structs that
 * fill it. Every member sits at offset 0, so writing through one view changes bytes that the other
 * views read. Code must only read the view that matches the prop's prototype.
 */
using System.Runtime.InteropServices;

// What a prop keeps beyond its nodes: one member per kind of prop, sharing the same bytes.
[StructLayout(LayoutKind.Explicit)]
public struct PropExtraData
{
    [FieldOffset(0)] public ItemMakerData itemMaker;
    [FieldOffset(0)] public RefreshableData refreshable;
    [FieldOffset(0)] public MachineMakerData machineMaker;
    [FieldOffset(0)] public JunkData junk;
    [FieldOffset(0)] public CollectableData collectable;
    [FieldOffset(0)] public TelepadData telepad;
    [FieldOffset(0)] public ResearchNodeData researchNode;
    [FieldOffset(0)] public PlatformExtraData platform;
}

/// <summary>
/// Recyclers and Consolidators use this. storedCount is always clamped to maxStored, and a Recycler
/// moves one unit from inputCount to storedCount each time progress reaches
/// PropLogic.ticksPerRecycle.
/// </summary>
public struct ItemMakerData
{
    public int storedCount;
    public int inputCount;
    public int maxStored;
    public int maxInput;
    public int progress;
}

public struct RefreshableData
{
    public InventoryItemPrototypeId itemGiven;
    public int maxAmount;
    public int amountPerPull;
    public int storedAmount;
    /// <summary>
    /// UInt64.MaxValue means no refresh is scheduled; PropLogic.updateRefreshable arms the timer
    /// from that state.
    /// </summary>
    public ulong nextRefreshTick;
}

public struct MachineMakerData
{
    public int storedGoalJuice;
}

public struct JunkData
{
    public InventoryItemPrototypeId givenItem;
    public InventoryItemPrototypeId neededItem;
    public int meshIndex;
}

public struct CollectableData
{
    public InventoryItemPrototypeId givenItem;
    public int amount;
}

public struct TelepadData
{
    public int group;
}

public struct ResearchNodeData
{
    public ResearchId researchId;
}
