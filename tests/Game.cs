using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using UnityEngine.UIElements;
using Object = UnityEngine.Object;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game in this process as GameMain does and drives its frame loop; or runs the program itself.
public static unsafe class Game
{
    /// <summary>
    /// Each test process gets its own config folder under the temp path, named by process id. run
    /// passes the same folder to the child process, so its settings.json can be read back here.
    /// </summary>
    public static readonly string profile = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "pipegame-tests-" + Environment.ProcessId)).FullName;

    public static void start(Action beforeSystemHolder = null)
    {
        // Set before the scene is built, so the game's settings land in profile rather than the
        // user's own config folder.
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

    // Starts with a research node for each of research, its substrate slot filled, far from the player.
    public static void startWith(ResearchId[] research, Action scene = null)
    {
        start(() =>
        {
            for (int i = 0; i < research.Length; i++)
            {
                place<ResearchNodeBehaviour>("ResearchNode", new Vector3(-30, 0, -30 + 3 * i)).editorOnly_startingResearchId = research[i];
            }
            scene?.Invoke();
        });
        World world = SystemHolder.instance.world;
        // This fills substrate slot 0 of every research node, not only the ones placed above. One
        // more tick follows so the world sees the change.
        for (int i = 0; i < world.props.slabs.size; i++)
        {
            if (world.props.slabs.get(i)->prototypeId == PropPrototypeId.ResearchNode)
            {
                world.props.slabs.get(i)->setUpgraded(0, true);
            }
        }
        tick();
    }

    // Puts the player's eyes 2 m in front (+z) of target, looking at it.
    public static void aim(Vector3 target)
    {
        // Target + (0, -1.6, 2) puts the feet 1.6 below and 2 behind target along +z. Yaw 180 then
        // faces -z, back at target.
        SystemHolder.instance.playerObject.teleport(target + new Vector3(0, -1.6f, 2), new Vector3(0, 180, 0));
        tick();
    }

    // Puts the player at point, looking straight down at it.
    public static void aimDown(Vector3 point)
    {
        // Pitch 90 looks straight down.
        SystemHolder.instance.playerObject.teleport(point, new Vector3(90, 0, 0));
        tick();
    }

    public static string prompt(string name)
    {
        return Object.FindObjectOfType<UIDocument>().rootVisualElement.Q<InteractionPromptElement>(name).Q<Label>().text;
    }

    public static bool played(string sound)
    {
        // This matches by substring of the clip name and only under liveListObject, so "Ping"
        // matches any clip whose name contains it.
        foreach (AudioSource source in SystemHolder.instance.liveListObject.GetComponentsInChildren<AudioSource>())
        {
            if (source.clip.name.Contains(sound))
            {
                return true;
            }
        }
        return false;
    }

    public static T place<T>(string prefab, Vector3 position) where T : Component
    {
        return Object.Instantiate(Resources.Load<GameObject>("PropPrefabs/" + prefab), position, Quaternion.identity).GetComponent<T>();
    }

    public static Prop* find(PropPrototypeId id)
    {
        World world = SystemHolder.instance.world;
        for (int i = 0; i < world.props.slabs.size; i++)
        {
            Prop* prop = world.props.slabs.get(i);
            // Slabs can hold freed entries, so only allocated ones count. The first match is
            // returned, and null when there is none.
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
        // stdout comes first, then stderr, not interleaved.
        string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
        process.WaitForExit();
        return (process.ExitCode, output);
    }
}
