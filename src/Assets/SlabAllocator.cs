/*
 * Stores fixed-size records in one growable unmanaged array and refers to them by SlabHandle,
 * which pairs a slot number plus one with a generation. allocate reuses the first free slot or
 * doubles the array, and raises that slot's generation. free zeroes the record but keeps its
 * generation. get and tryGet compare the handle's generation with the slot's, so a handle kept
 * past a free and a reuse of the slot is rejected.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Unity.Collections.LowLevel.Unsafe;
using UnityEngine;


// Data objects that need to be allocated and referred to by the sim are defined
// as a struct like:
// 
//   public unsafe struct MyItem {
//     SlabHeader header;
//     int field1;
//     float field2;
//     SlabHandle<MyItem> relativeItem;
//   }
public struct SlabHeader {
    /// <summary>
    /// Bit 31 holds the allocated flag and bits 0 to 30 hold the index, so setting either one
    /// leaves the other unchanged.
    /// </summary>
    uint _indexAndAllocated;
    public bool allocated {
        get => (_indexAndAllocated & (1u << 31)) != 0;
        set {
            uint clear = (_indexAndAllocated & ~(1u << 31));
            uint item = (uint)(value ? (1 << 31) : 0);
            _indexAndAllocated = clear | item;
        }
    }

    public int index {
        get => (int)(_indexAndAllocated & ~(1u << 31));
        set {
            SUtil.DebugAssert(value >= 0);
            uint clear = _indexAndAllocated & (1u << 31); // 0's except the high bit stays the same
            uint item = (uint)value;
            _indexAndAllocated = clear | item;
        }
    }
    /// <summary>
    /// Raised on every allocate of this slot and kept across free. A freshly zeroed slot first gets
    /// generation 1, so a live handle never matches Null's generation 0.
    /// </summary>
    public uint generation;
}

public struct SlabHandle : IEquatable<SlabHandle> {
    public int v;// Index + 1. zero means null
    public uint generation;

    public static SlabHandle Null => new SlabHandle { v = 0, generation = 0 };
    
    public bool Equals(SlabHandle other) {
        return v == other.v && generation == other.generation;
    }
    public override int GetHashCode() {
        return HashCode.Combine(v, generation);
    }
}

// SlabAllocator expects the passed struct to have SlabHeader as its first field (for safety, not a hard requirement).
public abstract class SlabAllocator<T>
    where T : unmanaged {

    public UnManagedArray<T> slabs;
    /// <summary>
    /// The reflection checks run only in debug builds. Zeroing leaves every slot unallocated with
    /// generation 0.
    /// </summary>
    protected SlabAllocator(int initialSize = 256) {
        var firstField = typeof(T).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)[0];
        SUtil.DebugAssert(firstField.FieldType == typeof(SlabHeader));
        SUtil.DebugAssert(Marshal.OffsetOf(typeof(T), firstField.Name) == IntPtr.Zero);
        slabs = new UnManagedArray<T>(initialSize);
        slabs.zeroMemory();
    }
    /// <summary>
    /// Unlike tryGet, any bad handle throws, including Null, whose v of 0 gives index -1.
    /// </summary>
    protected unsafe T* get(SlabHandle handle) {
        int index = handle.v - 1;
        SUtil.ReleaseAssert(index >= 0 && index < slabs.size);
        SlabHeader* header = (SlabHeader*)slabs.get(index);
        SUtil.ReleaseAssert(header->allocated);
        SUtil.ReleaseAssert(header->generation == handle.generation);
        return (T*)header;
    }
    // If null or if generation doesn't match or if unallocated, returns null
    protected unsafe T* tryGet(SlabHandle handle) {
        int index = handle.v - 1;
        if (index < 0 || index >= slabs.size) {
            return null;
        }
        SlabHeader* header = (SlabHeader*)slabs.get(index);
        if (!header->allocated) {
            return null;
        }
        if (header->generation != handle.generation) {
            return null;
        }
        return (T*)header;
   }

    protected unsafe SlabHandle allocate() {
        int index = -1;
        // First-fit linear scan, so the cost grows with the number of occupied slots before the
        // first free one.
        for (int i = 0; i < slabs.size; i++) {
            SlabHeader* header = (SlabHeader*)slabs.get(i);
            if (!header->allocated) {
                index = i;
                break;
            }
        }
        if (index == -1) {
            int oldSlabsSize = slabs.size;
            // Math.Max lets an empty array grow to 1. A full 256-slot array grows to 512, the new
            // record takes index 256, and its handle gets v 257.
            slabs.realloc(Math.Max(1, oldSlabsSize*2), zeroMemory: true);
            index = oldSlabsSize;
        }
        SlabHeader* newHeader = (SlabHeader*)slabs.get(index);
        newHeader->allocated = true;
        newHeader->index = index + 1;
        newHeader->generation++;
        return fabricateHandleFromPointer((T*)newHeader);
    }
    
    public static SlabHandle fabricateHandleFromHeader(SlabHeader header) {
        return new SlabHandle { v = header.index, generation = header.generation };

    }
    static protected unsafe SlabHandle fabricateHandleFromPointer(T* item) {
        SlabHeader* header = (SlabHeader*)item;
        return fabricateHandleFromHeader(*header);

    }
    protected unsafe void free(SlabHandle handle) {
        SlabHeader* header = (SlabHeader*)get(handle);
        SUtil.ReleaseAssert(header->allocated);
        uint generation = header->generation;
        // Zeroing clears the allocated bit and index. The generation is then restored, so a later
        // allocate of this slot moves it from, say, 3 to 4, and old handles carrying 3 stop
        // resolving.
        NativeFuncs.memset((IntPtr)header, 0, new UIntPtr((ulong)sizeof(T)));
        header->generation = generation;
    }
}
