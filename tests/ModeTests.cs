using UnityEngine;
using UnityEngine.UIElements;
using Xunit;

public unsafe class ModeTests
{
    [Fact]
    public void fingerTakesACollectableAndFillsASocket()
    {
        Game.start(() =>
        {
            Game.place<PropBehaviour>("CollectablePowerCell", new Vector3(0, 0, 0));
            Game.place<PropBehaviour>("EndGoalSink", new Vector3(5, 0, 0));
        });
        // The point is 0.2 above the cell's base, so the ray hits the cell and not the floor.
        Game.aim(new Vector3(0, 0.2f, 0));
        Assert.Equal("Take Power Cell", Game.prompt("finger-mode-left-click"));
        // input runs two ticks, so Mouse0 is pressed for one tick and released on the next.
        Game.input("key Mouse0");
        Assert.Equal(1, Game.inventory.getCount(InventoryItemPrototypeId.PowerCell));
        Assert.True(Game.find(PropPrototypeId.CollectablePowerCell) == null);
        Assert.True(Game.played("Ping"));

        // Relative to the sink at (5, 0, 0), this is (-0.35, 1.3, 0.8), which is where its socket
        // is hit.
        Game.aim(new Vector3(4.65f, 1.3f, 0.8f));
        Assert.Equal("Insert Power Cell", Game.prompt("finger-mode-left-click"));
        Game.input("key Mouse0");
        Assert.True(Game.find(PropPrototypeId.EndGoalSink)->getUpgraded(0));
        Assert.Equal(0, Game.inventory.getCount(InventoryItemPrototypeId.PowerCell));
    }

    [Fact]
    public void disintegratorTakesJunkApart()
    {
        Game.startWith(new[] { ResearchId.DisintegrationTool }, () => Game.place<PropBehaviour>("JunkObject", Vector3.zero));
        // Alpha4 selects the disintegrator, as the prompt name checked below shows.
        Game.input("key Alpha4");
        Game.aim(new Vector3(0, 0.5f, 0));
        Assert.Equal("Disintegrate", Game.prompt("disintegrator-mode-left-click"));
        Game.input("key Mouse0");
        Assert.True(Game.find(PropPrototypeId.JunkObject) == null);
        Assert.Equal(1, Game.inventory.getCount(InventoryItemPrototypeId.Scrap));
        Assert.True(Game.played("Delete"));
    }

    [Fact]
    public void lightPlacerPlacesAndRemovesALamp()
    {
        Game.startWith(new[] { ResearchId.Lights });
        // A count of 0 after one lamp shows that a lamp takes all 16 units.
        Game.inventory.add(InventoryItemPrototypeId.LightUnit, 16);
        Game.input("key Alpha5");
        Game.aimDown(new Vector3(3, 0, 3));
        Game.input("key Mouse0");
        Assert.True(Vector3.Distance(new Vector3(3, 0, 3), Game.find(PropPrototypeId.PlaceableLamp)->position) < 0.1f);
        Assert.Equal(0, Game.inventory.getCount(InventoryItemPrototypeId.LightUnit));
        Game.aimDown(new Vector3(3, 0, 3));
        Assert.Equal("(RMB) Remove Lamp", Game.prompt("light-mode-right-click"));
        Game.input("key Mouse1");
        Assert.True(Game.find(PropPrototypeId.PlaceableLamp) == null);
    }

    [Fact]
    public void objectPlacerPlacesTheChosenBuilding()
    {
        Game.startWith(new[] { ResearchId.Itemization });
        Game.inventory.add(InventoryItemPrototypeId.Reducer, 1);
        Game.input("key Alpha8");
        // After Alpha8, E is what leaves the reducer icon selected, which is checked next.
        Game.input("key E");
        VisualElement bar = Object.FindObjectOfType<UIDocument>().rootVisualElement.Q<VisualElement>("bottom-center").Q<VisualElement>("prefab-toolbar");
        Assert.True(bar.Q<VisualElement>("icon-reducer").ClassListContains("selected"));
        Game.aimDown(new Vector3(2, 0, 2));
        Assert.Equal("LMB: Place Reducer", Game.prompt("placer-mode-left-click"));
        Game.input("key Mouse0");
        Assert.True(Vector3.Distance(new Vector3(2, 0, 2), Game.find(PropPrototypeId.Reducer)->position) < 0.1f);
        Assert.Equal(0, Game.inventory.getCount(InventoryItemPrototypeId.Reducer));
    }

    [Fact]
    public void moveModePicksUpTurnsAndPutsDownAMachine()
    {
        Game.startWith(new[] { ResearchId.MachineMoving }, () => Game.place<PropBehaviour>("BioVat", Vector3.zero));
        Game.input("key Alpha6");
        Game.aim(new Vector3(0, 0.5f, 0));
        Game.input("key Mouse0");
        Game.aimDown(new Vector3(4, 0, 1));
        // One scroll step leaves the vat at 43 degrees yaw, checked below.
        Game.input("scroll 1");
        Game.input("key Mouse0");
        Prop* bioVat = Game.find(PropPrototypeId.BioVat);
        Assert.True(Vector3.Distance(new Vector3(4, 0, 1), bioVat->position) < 0.1f);
        Assert.Equal(43f, bioVat->eulerRotation.y, 2);

        // A move sent through inputActionManager reaches the shown behaviour after one tick.
        // Single checks that the move leaves no second copy of the vat.
        SystemHolder.instance.inputActionManager.add(new MovePropData() { prop = new PropNetworkIdentifier(bioVat), position = bioVat->position, eulerRotation = new Vector3(0, 90, 0) });
        Game.tick();
        Assert.Equal(90f, Assert.Single(Object.FindObjectsOfType<BioVatBehaviour>()).transform.eulerAngles.y, 2);
    }

    [Fact]
    public void hudShowsTheTooltipUnderTheCursor()
    {
        Game.start(() => Game.place<PropBehaviour>("Recycler", Vector3.zero));
        Game.aim(new Vector3(0, 0.5f, 0));
        VisualElement root = Object.FindObjectOfType<UIDocument>().rootVisualElement;
        Assert.Equal("Recycler", root.Q<TooltipElement>("tooltip").Q<Label>("heading").text);
        Assert.Equal("0 / 20", root.Q<StatusElement>("scrap").status);
        Game.aimDown(new Vector3(10, 0, 10));
        // With nothing under the cursor, the tooltip is removed from the tree, not just hidden.
        Assert.Null(root.Q<TooltipElement>("tooltip"));
    }

    [Fact]
    public void walkingMakesFootsteps()
    {
        Game.start();
        // hold W 40 keeps W down for 40 ticks from the next one. input runs 2 of them and tick(40)
        // covers the rest.
        Game.input("hold W 40");
        Game.tick(40);
        Assert.True(SystemHolder.instance.playerObject.transform.position.z > 2);
        Assert.True(Game.played("footstep"));
    }
}
