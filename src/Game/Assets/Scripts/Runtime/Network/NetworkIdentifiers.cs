/*
 * Pairs a handle with enough data to check a lookup. Prop identifiers carry the prototype id,
 * which is passed to world.tryGet together with the handle. A platform point stores either a prop
 * identifier or a position in the same bytes, and kind says which is valid: 0 means invalid (the
 * default), 1 a platform, 2 a position.
 */
using System.Runtime.InteropServices;

// Ways to name a piece of the world that mean the same on the host and on every client.
public unsafe struct PropNetworkIdentifier
{
    public PropHandle handle;
    public PropPrototypeId prototypeId;

    public PropNetworkIdentifier(PropBehaviour behaviour)
    {
        handle = behaviour.propHandle;
        prototypeId = behaviour.PropPrototypeId;
    }

    public PropNetworkIdentifier(Prop* prop)
    {
        handle = prop->getHandleToSelf();
        prototypeId = prop->prototypeId;
    }

    public Prop* tryGet(World world)
    {
        return world.tryGet(handle, prototypeId);
    }
}

public unsafe struct ConnectionPointNetworkIdentifier
{
    public ConnectionPointHandle handle;

    public ConnectionPointNetworkIdentifier(ConnectionPointHandle handle)
    {
        this.handle = handle;
    }

    public ConnectionPoint* tryGet(World world)
    {
        return world.tryGet(handle);
    }
}

// A platform end: an existing platform, or a free position (grounded or floating).
public unsafe struct PlatformPointNetworkIdentifier
{
    [StructLayout(LayoutKind.Explicit)]
    public struct Union
    {
        [FieldOffset(0)] public PropNetworkIdentifier platform;
        [FieldOffset(0)] public Vec3f position;
    }

    public Union u;
    byte kind;
    public bool grounded;

    public static PlatformPointNetworkIdentifier INVALID => default;
    public bool isPlatform => kind == 1;
    public bool isInvalid() => kind == 0;

    public PlatformPointNetworkIdentifier(Prop* platform)
    {
        // Assigning default zeroes the whole union and grounded before one member is filled, so no
        // stray bytes remain.
        this = default;
        u.platform = new PropNetworkIdentifier(platform);
        kind = 1;
    }

    public PlatformPointNetworkIdentifier(Vec3f position, bool grounded)
    {
        this = default;
        u.position = position;
        this.grounded = grounded;
        kind = 2;
    }

    public Vec3f getPosition(World world)
    {
        if (isPlatform)
        {
            Prop* platform = u.platform.tryGet(world);
            // The platform may have been removed since the identifier was made, in which case
            // INVALID_VECTOR3 is returned.
            return platform != null ? platform->position : Utils.INVALID_VECTOR3;
        }
        return kind == 2 ? u.position : Utils.INVALID_VECTOR3;
    }
}
