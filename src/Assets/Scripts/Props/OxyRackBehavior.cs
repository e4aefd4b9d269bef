/*
 * Refreshable loot behaviour fixed to the OxyRack prototype id, adding nothing.
 */
using UnityEngine;

public class OxyRackBehavior : RefreshableLootBehavior
{
    public OxyRackBehavior() : base(PropPrototypeId.OxyRack)
    {
    }
}
