/*
 * Binds the LifeSupport prototype id to the base prop behaviour.
 */
using UnityEngine;

public class LifeSupportBehaviour : PropBehaviour
{
    public LifeSupportBehaviour() : base(PropPrototypeId.LifeSupport)
    {
    }
}
