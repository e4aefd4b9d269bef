/*
 * Abstract door base: subclasses pass their prototype id through and inherit an editor-set fluid
 * type field.
 */
using UnityEngine;
using UnityEngine.Serialization;

public abstract class InputDoorBehaviour : DoorBehaviour
{
    [FormerlySerializedAs("neededType")]
    public FluidPrototypeId editorOnly_neededType = FluidPrototypeId.Spark;

    protected InputDoorBehaviour(PropPrototypeId propPrototypeId) : base(propPrototypeId)
    {
    }
}
