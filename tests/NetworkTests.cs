using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

public unsafe class NetworkTests
{
    [Fact]
    public void aClientTakesAnItemFromTheHostAndSeesTheSlotTheHostFills()
    {
        Game.start(() =>
        {
            Game.place<PropBehaviour>("CollectablePowerCell", new Vector3(0, 0, 2));
            Game.place<PropBehaviour>("EndGoalSink", new Vector3(0, 0, -4));
        });
        Game.input("key H");

        string script = Path.GetTempFileName();
        // The client joins with J at tick 1, and dump 40 shows the "Take Power Cell" prompt. It
        // takes the cell at 50, turns toward the sink, and dumps again at 400, after the host has
        // filled the socket.
        File.WriteAllText(script, "1 key J\n10 mouse 0 -35\n40 dump\n50 key Mouse0\n80 mouse 186.24 29.68\n400 dump\n420 key L\n440 quit\n");
        var info = new ProcessStartInfo("dotnet", new[] { typeof(GameMain).Assembly.Location, "-input", script, "--", "run_game" }) { RedirectStandardOutput = true };
        // The client connects to this process, which began hosting with key H above.
        info.Environment[Client.addressVariable] = "127.0.0.1";
        // The client gets a config folder apart from profile, so the host and client do not share
        // one settings file.
        info.Environment["XDG_CONFIG_HOME"] = Path.GetTempPath();
        using Process client = Process.Start(info);
        var output = new System.Text.StringBuilder();
        client.OutputDataReceived += (sender, line) => output.Append(line.Data + "\n");
        client.BeginOutputReadLine();
        bool filled = false;
        while (!client.HasExited)
        {
            Game.tick();
            Thread.Sleep(15);
            // The host fills the socket once the client's take shows up here as one power cell in
            // the world's inventory.
            if (!filled && Game.inventory.getCount(InventoryItemPrototypeId.PowerCell) == 1)
            {
                Game.aim(new Vector3(-0.35f, 1.3f, -3.2f));
                Game.input("key Mouse0");
                filled = true;
            }
        }
        Game.input("key L");
        client.WaitForExit();
        string text = output.ToString();

        // dumps[0] is the output before the first dump, so dumps[1] and dumps[2] are the dumps at
        // ticks 40 and 400.
        string[] dumps = text.Split("\nVisualElement\n");
        Assert.Equal(0, client.ExitCode);
        Assert.Contains("Joined 127.0.0.1", text);
        Assert.Contains("\"Take Power Cell\"", dumps[1]);
        Assert.True(filled && Game.find(PropPrototypeId.CollectablePowerCell) == null && Game.find(PropPrototypeId.EndGoalSink)->getUpgraded(0));
        Assert.Contains("\"Take Power Cell\"", dumps[2]);
        Assert.NotEqual(default, SystemHolder.instance.world.data.players.get(1).id);
    }
}
