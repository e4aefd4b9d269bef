using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game in this process as GameMain does and drives its frame loop; or runs the program itself.
public static unsafe class Game
{
    public static readonly string profile = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "pipegame-tests-" + Environment.ProcessId)).FullName;

    public static void start(Action beforeSystemHolder = null)
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", profile);
        Engine.reset();
        GameMain.buildScene(beforeSystemHolder);
        tick();
    }

    public static void tick(int ticks = 1)
    {
        for (int i = 0; i < ticks; i++)
        {
            Engine.tick();
        }
    }

    // Queues input commands for the next tick, then runs it and one more so the keys are let go.
    public static void input(params string[] commands)
    {
        foreach (string command in commands)
        {
            Input.run(command);
        }
        tick(2);
    }

    public static T place<T>(string prefab, Vector3 position) where T : Component
    {
        return UnityEngine.Object.Instantiate(Resources.Load<GameObject>("PropPrefabs/" + prefab), position, Quaternion.identity).GetComponent<T>();
    }

    public static Prop* find(PropPrototypeId id)
    {
        World world = SystemHolder.instance.world;
        for (int i = 0; i < world.props.slabs.size; i++)
        {
            Prop* prop = world.props.slabs.get(i);
            if (prop->slabHeader.allocated && prop->prototypeId == id)
            {
                return prop;
            }
        }
        return null;
    }

    public static ref Inventory inventory => ref SystemHolder.instance.world.data.inventory;

    // Runs the program with args and an input script; returns its exit code and what it printed.
    public static (int, string) run(string script, params string[] args)
    {
        string input = Path.GetTempFileName();
        File.WriteAllText(input, script);
        var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
        info.ArgumentList.Add(typeof(GameMain).Assembly.Location);
        info.ArgumentList.Add("-input");
        info.ArgumentList.Add(input);
        foreach (string arg in args)
        {
            info.ArgumentList.Add(arg);
        }
        info.Environment["XDG_CONFIG_HOME"] = profile;
        using Process process = Process.Start(info);
        string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
        process.WaitForExit();
        return (process.ExitCode, output);
    }
}
