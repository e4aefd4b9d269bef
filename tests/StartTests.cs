using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public unsafe class StartTests
{
    [Fact]
    public void runGameKeepsThePlayerIdAndSwitchesOnlyToUnlockedModes()
    {
        (int code, string output) = Game.run("5 key Alpha2\n10 key Alpha3\n15 dump\n20 quit\n", "--", "run_game");
        // Alpha2 (pipes) is still locked at start, so only Alpha3 (paint) switches mode. The dump
        // at tick 15 prints the paint HUD.
        Assert.Equal(0, code);
        string id = Regex.Match(output, "player id: (\\S+)").Groups[1].Value;
        // The player id is kept in settings.json under profile. The second run below must print
        // the same id.
        Assert.Contains(id, File.ReadAllText(Path.Combine(Game.profile, "PipeGame", "settings.json")));
        Assert.DoesNotContain("Activate Pipe manipulation mode", output);
        Assert.Contains("Activate Paint mode", output);
        Assert.Contains("Label #paint-mode-label .hudtext \"Paint mode\"", output);
        Assert.Contains("InteractionPromptElement #paint-mode-left-click", output);
        Assert.Contains("player id: " + id, Game.run("1 quit\n", "--", "run_game").Item2);
    }

    [Fact]
    public void theLevelIsBuiltAsTheMazeSaysWithTheSourceFlux()
    {
        Game.start();
        var maze = new LevelGeneratorSystem();
        maze.generate(5, 5);
        for (int layer = 0; layer < 5; layer++)
        {
            for (int i = 0; i < 5; i++)
            {
                Transform chunk = GameObject.FindObjectOfType<LevelGenerator>().transform.Find("chunk_" + i + "_" + layer);
                // The yaw is mapped to a Direction index, e.g. 270° gives 3. The chunk's local
                // North_0 door then stands for the maze side rot % 4.
                int rot = Mathf.RoundToInt(chunk.eulerAngles.y / 90f);
                bool open = maze.getOpen(i, layer, (Direction)(rot % 4));
                Assert.Equal(open, chunk.Find("Door.Open.North_0").gameObject.activeSelf);
                Assert.Equal(!open, chunk.Find("Door.Closed.North_0").gameObject.activeSelf);
            }
        }
        Prop* flux = Game.find(PropPrototypeId.SourceFlux);
        // The flux source's node 0 exposes connection point 0 as a Flux output.
        ConnectionPoint* output = SystemHolder.instance.world.get(SystemHolder.instance.world.get(flux->getNode(0))->getConnectionPoint(0));
        Assert.Equal(ConnectionPointType.Output, output->connectionType);
        Assert.Equal(FluidPrototypeId.Flux, output->staticItemType);
    }

    [Fact]
    public void aScenePropBecomesAWorldPropAndIsShownAgain()
    {
        // editorOnly_maxAmount set on the scene object must carry over into the prop's data.
        Game.start(() => Game.place<ToolRackBehavior>("ToolRack", new Vector3(2, 0, 3)).editorOnly_maxAmount = 5);
        Prop* rack = Game.find(PropPrototypeId.ToolRack);
        Assert.Equal(5, rack->data.refreshable.maxAmount);
        PropBehaviour shown = SystemHolder.instance.syncer.propSyncer.tryGet(rack->getHandleToSelf());
        Assert.Equal(new Vector3(2, 0, 3), shown.transform.position);
        Assert.Single(GameObject.FindObjectsOfType<ToolRackBehavior>());
    }

    [Fact]
    public void theGamesOwnChecksPass()
    {
        (int code, string output) = Game.run("", "--", "run_tests");
        // The output is passed as the message, so a failing check shows what the game printed.
        Assert.True(code == 0, output);
    }

    [Fact]
    public void inspectPaddingPrintsTheLayoutsAndAnUnknownModeFails()
    {
        (int code, string output) = Game.run("", "--", "inspect_padding");
        Assert.Equal(0, code);
        Assert.Contains("struct ConnectionPoint", output);
        // An unknown mode name must give a nonzero exit code.
        Assert.NotEqual(0, Game.run("", "--", "no_such_mode").Item1);
    }
}
