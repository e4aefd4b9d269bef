/*
 * Binds the tool rack prototype to the refreshable loot behaviour.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class ToolRackBehavior : RefreshableLootBehavior
{
    public ToolRackBehavior() : base(PropPrototypeId.ToolRack)
    {
    }
}
