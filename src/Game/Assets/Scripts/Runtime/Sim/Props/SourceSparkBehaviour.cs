/*
 * Binds the spark source prototype to its scene behaviour.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class SourceSparkBehaviour : PropBehaviour
{

    public SourceSparkBehaviour() : base(PropPrototypeId.SourceSpark)
    {

    }
}
