/*
 * Binds the flux source prototype to its scene behaviour.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class SourceFluxBehaviour : PropBehaviour
{

    public SourceFluxBehaviour() : base(PropPrototypeId.SourceFlux)
    {

    }
}
