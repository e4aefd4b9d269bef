/*
 * Binds the matter source prototype to its scene behaviour.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class SourceMatterBehaviour : PropBehaviour
{

    public SourceMatterBehaviour() : base(PropPrototypeId.SourceMatter)
    {

    }
}
