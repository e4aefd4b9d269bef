/*
 * Openable behaviour fixed to the Locker prototype id, adding nothing.
 */
using UnityEngine;

public class LockerBehavior : OpenableBehavior
{
    public LockerBehavior() : base(PropPrototypeId.Locker)
    {
    }
}
