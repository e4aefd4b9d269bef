/*
 * Binds the PipePassThrough prototype id and exposes the prop handle through GetHandle.
 */
using UnityEngine;

public class PipePassThroughBehaviour : PropBehaviour
{
    public PipePassThroughBehaviour() : base(PropPrototypeId.PipePassThrough)
    {
    }

    public unsafe PropHandle GetHandle()
    {
        return propHandle;
    }
}
