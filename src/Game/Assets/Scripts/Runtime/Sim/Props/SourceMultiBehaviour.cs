/*
 * Binds the multi-source prototype to its scene object and exposes two item sockets, an editor-set
 * fluid type and the prop handle.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class SourceMultiBehaviour : PropBehaviour
{
    public ItemSocket upgrade0, upgrade1;

    [FormerlySerializedAs("fluidType")]
    public FluidPrototypeId editorOnly_fluidType = FluidPrototypeId.Spark;

    public SourceMultiBehaviour() : base(PropPrototypeId.SourceMulti)
    {

    }

    public PropHandle GetHandle() { return propHandle; }
}
