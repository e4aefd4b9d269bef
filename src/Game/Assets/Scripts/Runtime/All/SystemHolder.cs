/*
 * Scene-wide singleton that boots the program and then drives the game each fixed tick. Awake
 * installs a fatal-error log hook and checks timing and struct-size assumptions. It then picks a
 * mode from the arguments after "--": the test and padding modes run and then exit the process.
 * The game mode loads settings, finds scene objects, and builds the managers, the world and its
 * syncer. FixedUpdate steps networking, queued input actions, the simulation, scene sync, view
 * updates and a rotating autosave, in that order. Every network mode switch disposes the current
 * manager before replacing it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Topten.JsonKit;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class SystemHolder : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; other classes reach the world, player and managers through it.
    /// </summary>
    public static SystemHolder instance;

    public Material[] pipeColors;
    public int colorIndex = 0;

    public World world;
    public SystemSync syncer;
    NetworkManager networkManager;
    public InputActionManager inputActionManager;

    /// <summary>
    /// Holder objects created in initGame: pooled items that are idle go under freeListObject, and
    /// active sound sources and prop objects go under liveListObject.
    /// </summary>
    [HideInInspector]
    public GameObject freeListObject, liveListObject;
    [HideInInspector]
    public FirstPersonController playerObject;

    [HideInInspector]
    public InteractionModeSelector interactionModeSelector;
    [HideInInspector]
    public GameHud hud;
    [HideInInspector]
    public MusicManager musicManager;

    [HideInInspector]
    public SoundEffectManager soundEffectManager;

    public NetUid playerId;

    /// <summary>
    /// The stopwatch starts at the end of initGame. lastAutosaveTimeMs marks the last autosave or
    /// load, and autosaveSlot cycles from 0 to 4.
    /// </summary>
    Stopwatch autosaveStopwatch = new Stopwatch();
    long lastAutosaveTimeMs = 0;
    int autosaveSlot = 0;

    static string profileFolder
    {
        get
        {
            return Path.Join(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Application.isEditor ? "PipeGameInEditor" : "PipeGame");
        }
    }

    static string saveGameFolder
    {
        get
        {
            return Path.Join(profileFolder, "Saves");
        }
    }

    static string settingsFilePath
    {
        get
        {
            return Path.Join(profileFolder, "settings.json");
        }
    }

    void loadDefaultSettings()
    {
        playerId = new NetUid(System.Guid.NewGuid());
    }

    /// <summary>
    /// Leaves playerId unchanged when the file is missing or unparsable, or when the playerId entry
    /// is absent, not a string or not accepted by NetUid. Both failures are swallowed.
    /// </summary>
    void loadSettings()
    {
        Dictionary<string, object> root = new Dictionary<string, object>();
        try
        {
            root = Topten.JsonKit.Json.Parse<Dictionary<string, object>>(File.ReadAllText(settingsFilePath));
        }
        catch
        {
        }

        try
        {
            playerId = new NetUid((string) root["playerId"]);
        }
        catch
        {

        }
    }

    void saveSettings()
    {
        Dictionary<string, object> root = new Dictionary<string, object>();
        root["playerId"] = playerId.ToString();
        Directory.CreateDirectory(profileFolder);
        File.WriteAllText(settingsFilePath, Topten.JsonKit.Json.Format(root));
    }

    static object mutex = new object();
    static bool hasShownError = false;

    /// <summary>
    /// Can run on any thread for every log message. Only errors, exceptions and asserts pass the
    /// filter, and those end the process with exit code 1. The lock keeps two failing threads from
    /// interleaving their output. The console streams are flushed first because the process is
    /// terminated directly.
    /// </summary>
    static void logMessageReceivedThreadedCallback(string logEntry, string stackTrace, LogType logType)
    {
        if (logType != LogType.Exception && logType != LogType.Error && logType != LogType.Assert)
            return;

        lock (mutex)
        {
            Debug.Log("FATAL ERRROR");
            Debug.Log(logEntry + "\n" + stackTrace);
            Console.Out.Flush();
            Console.Error.Flush();
            NativeFuncs.TerminateProcess(NativeFuncs.GetCurrentProcess(), 1);
        }
    }

    void Awake()
    {
        SUtil.DebugAssert(instance == null);
        instance = this;
        hasShownError = false;
        Application.logMessageReceivedThreaded += logMessageReceivedThreadedCallback;

        Debug.Log("SYSTEM HOLDER AWAKE");
        doAsserts();

        SystemInit.init();

        string mode = "run_game";
        string[] trailingArgs = Array.Empty<string>();

        // Everything after "--" selects the mode. E.g. [exe, -batchmode, --, run_tests, a, b]
        // gives mode run_tests and trailingArgs [a, b], since TakeLast(6 - 2 - 2) keeps the last
        // two. Without "--" the game runs.
        string[] args = Environment.GetCommandLineArgs();
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--")
            {
                mode = args[i + 1];
                trailingArgs = args.TakeLast(args.Length - i - 2).ToArray();
                break;
            }
        }

        // Only the game mode returns and keeps the process alive. The other modes fall through to
        // exit code 0, and an unknown mode throws, which Unity logs as an exception and the hook
        // turns into exit code 1.
        if (mode == "run_game")
        {
            initGame();
            return;
        }
        else if (mode == "run_tests")
            Tests.testsMain(trailingArgs);
        else if (mode == "inspect_padding")
            InspectPaddingMain.inspectPaddingMain(trailingArgs);
        else
            throw new Exception("bad args");

        Debug.Log("EXIT SUCCESS");
        NativeFuncs.TerminateProcess(NativeFuncs.GetCurrentProcess(), 0);
    }

    void initGame()
    {
        Application.targetFrameRate = 60;

        // Defaults first supply a fresh random id, and loading overrides it when a stored one
        // exists. Saving then writes whichever id won, so it persists across runs.
        loadDefaultSettings();
        loadSettings();
        saveSettings();

        Debug.Log("player id: " + playerId.ToString());
        // These holders must exist before the sound manager or the prop syncer parents anything
        // under them.
        freeListObject = new GameObject();
        freeListObject.name = "FreeList";
        liveListObject = new GameObject();
        liveListObject.name = "LiveList";
        playerObject = FindObjectOfType<FirstPersonController>();
        SUtil.ReleaseAssert(playerObject != null);

        interactionModeSelector = FindObjectOfType<InteractionModeSelector>();
        SUtil.ReleaseAssert(interactionModeSelector != null);

        hud = FindObjectOfType<GameHud>();
        SUtil.ReleaseAssert(hud != null);

        musicManager = new MusicManager();

        soundEffectManager = new SoundEffectManager();

        // The world is created first because SystemSync takes it in its constructor.
        world = new World();

        inputActionManager = new InputActionManager();

        networkManager = new SingleplayerNetworkManager();

        syncer = new SystemSync(world);

        syncer.movePropsFromSceneToSystem(world);

        // Disposes whichever network manager is current when the application quits.
        Application.exitCancellationToken.Register(() =>
        {
            if (networkManager != null)
                networkManager.Dispose();
        });

        autosaveStopwatch.Start();
    }

    void FixedUpdate()
    {
        InputFixed.update();

        // Debug keys: save, load, start hosting, join one of two fixed endpoints, and return to
        // single player.
        if (InputFixed.GetKeyDown(KeyCode.Y)) { SaveGame(); }
        if (InputFixed.GetKeyDown(KeyCode.U)) { LoadGame(); }

        if (InputFixed.GetKeyDown(KeyCode.H)) { StartHosting(); }
        if (InputFixed.GetKeyDown(KeyCode.J)) { JoinByIP("play.server.example"); }
        if (InputFixed.GetKeyDown(KeyCode.K)) { JoinByIP("203.0.113.10"); }
        if (InputFixed.GetKeyDown(KeyCode.L)) { StopHosting(); }

        // The order matters. Network traffic is processed first, then queued input actions are
        // applied and the simulation steps. Only then is the scene synced and the view refreshed
        // from the new state.
        networkManager.update(world, inputActionManager);

        InputActionManager.apply(world, inputActionManager.inputActions);

        world.update();
        syncer.sync(world);

        playerObject.updateRaycast();
        interactionModeSelector.doUpdate();
        hud.doUpdate();
        musicManager.doUpdate();
        soundEffectManager.doUpdate();

        // Fires once more than 3 * 60 * 1000 = 180000 ms have passed since the last autosave or
        // load. Slots rotate from autosave0.bin to autosave4.bin, so each new autosave overwrites
        // the oldest of five.
        if (autosaveStopwatch.ElapsedMilliseconds - lastAutosaveTimeMs > 3 * 60 * 1000)
        {
            string path = Path.Join(saveGameFolder, $"autosave{autosaveSlot}.bin");
            Debug.Log("Autosaving to " + path);

            Directory.CreateDirectory(saveGameFolder);
            File.WriteAllBytes(path, world.save());
            lastAutosaveTimeMs = autosaveStopwatch.ElapsedMilliseconds;
            autosaveSlot = (autosaveSlot + 1) % 5;
        }
    }

    unsafe void doAsserts()
    {
        // Requires a 60 Hz fixed step: 1/fixedDeltaTime must be within 0.001 of 60, e.g. 0.0166667
        // s gives about 59.9999.
        SUtil.ReleaseAssert(Mathf.Abs(60f - 1f/Time.fixedDeltaTime) < 0.001f);

        // Pins the unmanaged sizes of these structs to fixed byte counts, so a layout change is
        // caught at startup.
        SUtil.ReleaseAssertEqual(sizeof(PlayerData), 40);

        SUtil.ReleaseAssertEqual(sizeof(ClientToServerPacket), 200);



        SUtil.ReleaseAssert(true);
    }



    public void JoinByIP(string ip)
    {
        networkManager.Dispose();
        networkManager = new Client(ip);
    }

    public void StopHosting()
    {
        networkManager.Dispose();
        networkManager = new SingleplayerNetworkManager();
    }

    public void StartHosting()
    {
        networkManager.Dispose();
        networkManager = new Server();
    }

    public void LoadGame()
    {
        string path = null;
        try
        {
            // Picks the most recently written file in the save folder, whether manual save or
            // autosave. A missing or empty folder throws, and the exception is swallowed, leaving
            // path null.
            path = new DirectoryInfo(saveGameFolder)
                .GetFiles()
                .OrderByDescending(info => info.LastWriteTime)
                .First()
                .FullName;
        }
        catch (Exception) { }


        if (path != null)
        {
            Debug.Log("Loading save file " + path);
            var data = File.ReadAllBytes(path);
            world.load(data);

            // Scans the 32 player slots for this player's id and moves the local controller to the
            // saved position and rotation. If none matches, the player stays where they are.
            for (int i = 0; i < 32; i++)
            {
                PlayerData player = world.data.players.get(i);
                if (player.id == playerId)
                {
                    playerObject.teleport(player.position, player.rotation);
                    break;
                }
            }

            // Restarts the autosave interval so a fresh load is not immediately followed by an
            // autosave.
            lastAutosaveTimeMs = autosaveStopwatch.ElapsedMilliseconds;
        }
        else
        {
            Debug.Log("Cannot load save file, no saves available");
        }
    }

    public void SaveGame()
    {
        Debug.Log("Saving to save file");

        Directory.CreateDirectory(saveGameFolder);
        // Manual saves always overwrite the single save.bin file.
        File.WriteAllBytes(Path.Join(saveGameFolder, "save.bin"), world.save());
    }

    /// <summary>
    /// These read the static instance rather than this, and report which network manager type is
    /// current.
    /// </summary>
    public bool IsSinglePlayer() { return instance.networkManager is SingleplayerNetworkManager; }
    public bool IsHostingMP() { return instance.networkManager is Server; }
    public bool IsClientInMP() { return instance.networkManager is Client; }
}
