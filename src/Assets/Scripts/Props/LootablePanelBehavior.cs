/*
 * Refreshable loot behaviour fixed to the LootablePanel prototype id, adding nothing.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class LootablePanelBehavior : RefreshableLootBehavior
{
    public LootablePanelBehavior() : base(PropPrototypeId.LootablePanel)
    {
    }
}
