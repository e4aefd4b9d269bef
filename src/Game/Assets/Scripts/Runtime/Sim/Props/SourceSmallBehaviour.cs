/*
 * Binds the small source prototype to its scene object, with an editor-set fluid type and a handle
 * accessor.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class SourceSmallBehaviour : PropBehaviour
{
    [FormerlySerializedAs("fluidType")]
    public FluidPrototypeId editorOnly_fluidType = FluidPrototypeId.FixFoam;

    public SourceSmallBehaviour() : base(PropPrototypeId.SourceSmall)
    {

    }

    public PropHandle GetHandle() { return propHandle; }
}
