/*
 * Starts the engine, builds the scene's object graph in code, then runs the main loop. Interaction
 * modes are added to an object kept inactive until they are all configured. Under Unity's rules,
 * their Awake and OnEnable only run after the camera, prefabs and materials have been assigned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

// Does what the game's scene did: the player, the HUD, the interaction modes, the level and, last, the SystemHolder.
public static class GameMain
{
    public static void Main(string[] args)
    {
        Engine.start(args);
        buildScene();
        Engine.run();
    }

    public static void buildScene(Action beforeSystemHolder = null)
    {
        FirstPersonController player = new GameObject("Player").AddComponent<FirstPersonController>();
        Camera camera = new GameObject("Camera").AddComponent<Camera>();
        camera.transform.SetParent(player.transform, false);
        camera.transform.localPosition = new Vector3(0, 1.6f, 0);
        player.playerCamera = camera;

        GameObject hud = new GameObject("HUD");
        UIDocument document = hud.AddComponent<UIDocument>();
        hud.AddComponent<ScreenUIHolder>();
        // The named containers are added before GameHud is attached to the same object.
        document.rootVisualElement.Add(new VisualElement() { name = "bottom-center" });
        document.rootVisualElement.Add(new VisualElement() { name = "crosshair-left" });
        hud.AddComponent<GameHud>().document = document;

        GameObject modes = new GameObject("InteractionModes");
        modes.SetActive(false);
        modes.transform.SetParent(camera.transform, false);
        PipeInteraction pipes = modes.AddComponent<PipeInteraction>();
        pipes.mainCamera = camera;
        pipes.pipeHologramPrefab = Resources.Load<GameObject>("Holograms/PipeHologram");
        pipes.goodPlacement = new Material() { name = "GoodPlacement" };
        pipes.badPlacement = new Material() { name = "BadPlacement" };
        ObjectPlacerInteraction placer = modes.AddComponent<ObjectPlacerInteraction>();
        placer.hologramPrefab = Resources.Load<GameObject>("Holograms/PlacerHologram");
        MoveObjectInteraction mover = modes.AddComponent<MoveObjectInteraction>();
        mover.hologramPrefab = Resources.Load<GameObject>("Holograms/MoveHologram");
        InteractionModeSelector selector = modes.AddComponent<InteractionModeSelector>();
        selector.uiRoot = document;
        // The selector receives the modes in exactly this list order.
        selector.allModes = new List<InteractionMode>()
        {
            modes.AddComponent<FingerInteraction>(), pipes, modes.AddComponent<PipePaintTool>(), modes.AddComponent<DisintegratorTool>(),
            modes.AddComponent<LightPlacerInteraction>(), mover, modes.AddComponent<PlatformInteraction>(), placer,
        };
        // Every mode uses the camera transform as its interactor.
        foreach (InteractionMode mode in selector.allModes)
        {
            mode.interactorTransform = camera.transform;
        }
        modes.SetActive(true);

        LevelGenerator level = new GameObject("Level").AddComponent<LevelGenerator>();
        level.chunkPrefabs.Add(Resources.Load<GameObject>("Chunks/Chunk0"));

        beforeSystemHolder?.Invoke();
        new GameObject("SystemHolder").AddComponent<SystemHolder>();
    }
}
