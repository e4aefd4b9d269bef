/*
 * Binds the aether source prototype to its scene behaviour.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class SourceAetherBehaviour : PropBehaviour
{

    public SourceAetherBehaviour() : base(PropPrototypeId.SourceAether)
    {

    }
}
