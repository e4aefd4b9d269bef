/*
 * Provides native-memory arrays of unmanaged structs whose element addresses the garbage collector
 * never moves, plus a few native helpers and a small vector type that converts to and from Unity's
 * Vector3. The memory is freed by the finalizer. realloc may move the block, so pointers obtained
 * from get before a resize can become stale.
 */
using System;
using System.Runtime.InteropServices;

// A growable block of native memory holding unmanaged structs, so the sim can hand out pointers.
public unsafe class UnManagedArray<T> where T : unmanaged
{
    public T* data { get; private set; }
    public int size { get; private set; }

    public UnManagedArray(int size)
    {
        // Math.Max(1, size) keeps the allocation non-empty when size is 0, but get still rejects
        // every index in that case.
        data = (T*)NativeMemory.Alloc((nuint)Math.Max(1, size), (nuint)sizeof(T));
        this.size = size;
    }

    ~UnManagedArray()
    {
        NativeMemory.Free(data);
    }

    public T* get(int index)
    {
        SUtil.ReleaseAssert(index >= 0 && index < size);
        return data + index;
    }

    public void zeroMemory()
    {
        // Multiplying in ulong keeps the byte count from overflowing int for large arrays.
        NativeFuncs.memset((IntPtr)data, 0, (UIntPtr)((ulong)size * (ulong)sizeof(T)));
    }

    public void realloc(int newSize, bool zeroMemory)
    {
        // Contents up to the smaller of the old and new sizes are kept. Only the newly grown tail
        // is zeroed, and shrinking drops the tail.
        data = (T*)NativeMemory.Realloc(data, (nuint)(Math.Max(1, newSize) * sizeof(T)));
        if (zeroMemory && newSize > size)
        {
            NativeFuncs.memset((IntPtr)(data + size), 0, (UIntPtr)((ulong)(newSize - size) * (ulong)sizeof(T)));
        }
        size = newSize;
    }
}

// The few native calls the game makes, here on the C runtime of this machine.
public static class NativeFuncs
{
    /// <summary>
    /// libc's _exit ends the process at once, without stdio flushing or exit handlers, which is why
    /// TerminateProcess flushes Console output first.
    /// </summary>
    [DllImport("libc", EntryPoint = "_exit")]
    static extern void exit(int status);

    public static unsafe void memset(IntPtr dest, int value, UIntPtr count)
    {
        NativeMemory.Fill((void*)dest, (nuint)count, (byte)value);
    }

    public static IntPtr GetCurrentProcess()
    {
        // Returns this process's id as the handle; TerminateProcess only accepts that exact value.
        return (IntPtr)Environment.ProcessId;
    }

    public static void TerminateProcess(IntPtr process, int exitCode)
    {
        SUtil.ReleaseAssert(process == (IntPtr)Environment.ProcessId);
        Console.Out.Flush();
        exit(exitCode);
    }
}

public struct Vec3f
{
    public float x, y, z;

    public Vec3f(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    /// <summary>
    /// Subtraction yields a Unity Vector3, so callers such as findNearest can read sqrMagnitude.
    /// </summary>
    public static UnityEngine.Vector3 operator -(Vec3f a, Vec3f b) => new UnityEngine.Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static UnityEngine.Vector3 operator -(Vec3f a, UnityEngine.Vector3 b) => new UnityEngine.Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static implicit operator UnityEngine.Vector3(Vec3f v) => new UnityEngine.Vector3(v.x, v.y, v.z);
    public static implicit operator Vec3f(UnityEngine.Vector3 v) => new Vec3f(v.x, v.y, v.z);
}
