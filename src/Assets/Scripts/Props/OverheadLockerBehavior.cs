/*
 * Refreshable loot behaviour fixed to the OverheadLocker prototype id, adding nothing.
 */
using UnityEngine;

public class OverheadLockerBehavior : RefreshableLootBehavior
{
    public OverheadLockerBehavior() : base(PropPrototypeId.OverheadLocker)
    {
    }
}
