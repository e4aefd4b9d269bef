using UnityEngine;
using Xunit;

public unsafe class SaveTests
{
    [Fact]
    public void loadingGivesBackTheWorldAndThePlayerAsSaved()
    {
        Game.start(() => Game.place<PropBehaviour>("EndGoalSink", new Vector3(5, 0, 0)));
        Game.inventory.add(InventoryItemPrototypeId.PowerCell, 2);
        Game.find(PropPrototypeId.EndGoalSink)->setUpgraded(0, true);
        SystemHolder.instance.playerObject.teleport(new Vector3(3, 0, 4), new Vector3(10, 20, 0));
        // The tick lets the teleport take effect before Y saves.
        Game.tick();
        Game.input("key Y");

        Game.inventory.add(InventoryItemPrototypeId.PowerCell, 5);
        Game.find(PropPrototypeId.EndGoalSink)->setUpgraded(0, false);
        SystemHolder.instance.playerObject.teleport(new Vector3(30, 0, 40));
        // U loads, so every change made since the save, inventory, slot and position, must be
        // undone.
        Game.input("key U");
        Assert.Equal(2, Game.inventory.getCount(InventoryItemPrototypeId.PowerCell));
        Assert.True(Game.find(PropPrototypeId.EndGoalSink)->getUpgraded(0));
        Assert.Equal(new Vector3(3, 0, 4), SystemHolder.instance.playerObject.transform.position);
        Assert.Equal(new Vector3(10, 20, 0), SystemHolder.instance.playerObject.viewAngles);
        // Single checks that loading leaves no second copy of the sink's view.
        Assert.Single(Object.FindObjectsOfType<EndGoalSinkBehaviour>());
    }
}
