using UnityEngine;
using Xunit;

public unsafe class PipeToolTests
{
    /// <summary>
    /// The door counts as fed when its node 0 is satisfied.
    /// </summary>
    static bool doorFed() => SystemHolder.instance.world.get(Game.find(PropPrototypeId.DoorSingle)->getNode(0))->satisfied;

    [Fact]
    public void pipesASourceThroughASphereIntoADoorAndRemovesThePipe()
    {
        Game.startWith(new[] { ResearchId.Pipes }, () =>
        {
            Game.place<PropBehaviour>("CollectablePowerCell", new Vector3(-4, 0, 0));
            Game.place<PropBehaviour>("SourceSpark", Vector3.zero);
            Game.place<PropBehaviour>("DoorSingle", new Vector3(4, 0, -2));
            Game.place<PropBehaviour>("IntermediatePipeSphere", new Vector3(-20, 0, 20));
        });
        Game.aim(new Vector3(-4, 0.2f, 0));
        Game.input("key Mouse0");
        Game.input("key Alpha2");
        Game.aim(new Vector3(0.6f, 0.5f, 0));
        Assert.Equal("LMB: start pipe", Game.prompt("pipe-mode-left-click"));
        Game.input("key Mouse0");
        Game.input("key Alpha1");
        // Leaving pipe mode with Alpha1 and coming back must drop the pipe just started. The
        // prompt checks that it reads "start pipe" again.
        Game.input("key Alpha2");
        Game.aim(new Vector3(0.6f, 0.5f, 0));
        Assert.Equal("LMB: start pipe", Game.prompt("pipe-mode-left-click"));
        Game.input("key Mouse0");
        Game.aimDown(new Vector3(2, 0, 1));
        Assert.Equal("LMB: place pipe sphere", Game.prompt("pipe-mode-left-click"));
        Game.input("key Mouse0");
        Assert.True(Game.played("PlacePipe"));
        Game.aim(new Vector3(4.9f, 1.2f, -1.7f));
        Assert.Equal("LMB: connect pipe", Game.prompt("pipe-mode-left-click"));
        Game.input("key Mouse0");
        // Flow needs time to reach the door, which raises its panel to 4.25.
        Game.tick(40);
        Assert.True(doorFed());
        Assert.Equal(4.25f, Object.FindObjectOfType<DoorSingleBehaviour>().transform.Find("Panel").position.y, 2);
        // There are two pipes: source to sphere, and sphere to door.
        Assert.Equal(2, Object.FindObjectsOfType<PipeBody>().Length);

        Game.aim(new Vector3(3.45f, 0.75f, -0.33f));
        Assert.Equal("RMB: remove pipe", Game.prompt("pipe-mode-right-click"));
        Game.input("key Mouse1");
        Assert.False(doorFed());
        // Removing the sphere-to-door pipe leaves one pipe and an unfed door.
        Assert.Single(Object.FindObjectsOfType<PipeBody>());
    }
}
