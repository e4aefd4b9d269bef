/*
 * Wraps the generic SlabHandle in one typed handle struct for each kind of sim object: props,
 * nodes and connection points. Each handle has a matching allocator subclass that converts between
 * the two, so a handle for one kind can't be passed where another is expected. Equality and
 * hashing simply forward to the inner handle.
 */
using System;

public struct PropHandle : IEquatable<PropHandle>
{
    public SlabHandle h;
    /// <summary>
    /// Null is the default struct, so whether a handle equals Null depends only on how the inner
    /// SlabHandle compares.
    /// </summary>
    public static PropHandle Null => default;
    public bool Equals(PropHandle other) => h.Equals(other.h);
    public override bool Equals(object obj) => obj is PropHandle other && Equals(other);
    public override int GetHashCode() => h.GetHashCode();
    public static bool operator ==(PropHandle a, PropHandle b) => a.Equals(b);
    public static bool operator !=(PropHandle a, PropHandle b) => !a.Equals(b);
}

public struct NodeHandle : IEquatable<NodeHandle>
{
    public SlabHandle h;
    public static NodeHandle Null => default;
    public bool Equals(NodeHandle other) => h.Equals(other.h);
    public override bool Equals(object obj) => obj is NodeHandle other && Equals(other);
    public override int GetHashCode() => h.GetHashCode();
    public static bool operator ==(NodeHandle a, NodeHandle b) => a.Equals(b);
    public static bool operator !=(NodeHandle a, NodeHandle b) => !a.Equals(b);
}

public struct ConnectionPointHandle : IEquatable<ConnectionPointHandle>
{
    public SlabHandle h;
    public static ConnectionPointHandle Null => default;
    public bool Equals(ConnectionPointHandle other) => h.Equals(other.h);
    public override bool Equals(object obj) => obj is ConnectionPointHandle other && Equals(other);
    public override int GetHashCode() => h.GetHashCode();
    public static bool operator ==(ConnectionPointHandle a, ConnectionPointHandle b) => a.Equals(b);
    public static bool operator !=(ConnectionPointHandle a, ConnectionPointHandle b) => !a.Equals(b);
}

public class PropAllocator : SlabAllocator<Prop>
{
    public static PropHandle convertHandle(SlabHandle h) => new PropHandle { h = h };
    /// <summary>
    /// The new modifier hides the base allocate rather than overriding it. A call through a
    /// SlabAllocator&lt;Prop&gt; reference still reaches the base method and returns an untyped
    /// handle.
    /// </summary>
    public new PropHandle allocate() => convertHandle(base.allocate());
    /// <summary>
    /// These typed overloads only unwrap h and forward to the base overloads that take a
    /// SlabHandle.
    /// </summary>
    public unsafe Prop* get(PropHandle handle) => get(handle.h);
    public unsafe Prop* tryGet(PropHandle handle) => tryGet(handle.h);
    public void free(PropHandle handle) => free(handle.h);
}

/// <summary>
/// NodeAllocator and ConnectionPointAllocator follow exactly the same wrapping pattern as
/// PropAllocator, for their own types.
/// </summary>
public class NodeAllocator : SlabAllocator<Node>
{
    public static NodeHandle convertHandle(SlabHandle h) => new NodeHandle { h = h };
    public new NodeHandle allocate() => convertHandle(base.allocate());
    public unsafe Node* get(NodeHandle handle) => get(handle.h);
    public unsafe Node* tryGet(NodeHandle handle) => tryGet(handle.h);
    public void free(NodeHandle handle) => free(handle.h);
}

public class ConnectionPointAllocator : SlabAllocator<ConnectionPoint>
{
    public static ConnectionPointHandle convertHandle(SlabHandle h) => new ConnectionPointHandle { h = h };
    public new ConnectionPointHandle allocate() => convertHandle(base.allocate());
    public unsafe ConnectionPoint* get(ConnectionPointHandle handle) => get(handle.h);
    public unsafe ConnectionPoint* tryGet(ConnectionPointHandle handle) => tryGet(handle.h);
    public void free(ConnectionPointHandle handle) => free(handle.h);
}
