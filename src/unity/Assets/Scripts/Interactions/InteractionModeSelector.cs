/*
 * Builds a toolbar with one numbered icon per interaction mode and, through doUpdate, keeps one
 * current mode. It switches modes on number keys and falls back to mode 0 when the current one is
 * no longer unlocked. setupUi runs at Awake and calls SetupMode on every mode before any mode is
 * activated. doUpdate is not a Unity message, so something has to call it each frame. Its first
 * call activates mode 0; later calls refresh icon unlock state and flashing, handle keys, then
 * forward ModeUpdate to the current mode.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

public class InteractionModeSelector : MonoBehaviour
{
    /// <summary>
    /// Order matters: index i is toolbar icon i, digit key i+1 (0 for the tenth), and slot i of
    /// flashingStartTicks; index 0 is the fallback mode.
    /// </summary>
    public List<InteractionMode> allModes;
    public bool interactionActive = true;
    public UIDocument uiRoot;

    VisualElements.ToolbarElement toolbar;
    /// <summary>
    /// Stays -1 until the first doUpdate activates mode 0.
    /// </summary>
    int currentModeIndex = -1;

    /// <summary>
    /// When true, doUpdate skips the unlock fallback and the icon refresh.
    /// </summary>
    public bool DEBUG_UNLOCK = false;

    private ResearchData lastResearchData;

    /// <summary>
    /// Tick at which each mode's icon started flashing, seeded with -99999 so no icon flashes
    /// before its first unlock.
    /// </summary>
    List<long> flashingStartTicks = new List<long>();

    void Awake()
    {
        setupUi();
    }

    void setupUi()
    {
        Debug.Log("Setup UI");

        var bottomTray = uiRoot.rootVisualElement.Q<VisualElement>("bottom-center");

        // Very important to clear, because it will build the tool icons
        // multiple times otherwise;
        if (toolbar != null)
        {
            bottomTray.Remove(toolbar);
        }

        toolbar = new VisualElements.ToolbarElement()
        {
            name = "mode-toolbar",
        };

        // One-based so the label matches the digit key that selects the mode.
        int i = 1;
        foreach (InteractionMode mode in allModes)
        {
            mode.SetupMode(uiRoot.rootVisualElement);

            VisualElement squareIcon = new VisualElement()
            {
                name = "icon-" + mode.uiID,
            };
            squareIcon.Add(new Label() { text = "" + (i) });
            squareIcon.AddToClassList("square-icon");
            squareIcon.style.backgroundImage = new StyleBackground(mode.toolbarSprite);
            toolbar.AddSelectableElementToArray(squareIcon);
            i++;

            flashingStartTicks.Add(-99999);
        }

        bottomTray.Add(toolbar);
    }

    public void doUpdate() {
        var world = SystemHolder.instance.world;

        if (currentModeIndex == -1)
        {
            // No mode is the the begining,
            // Select the FingerInteraction
            SkipToMode(0);
            return;
        }

        if (!interactionActive)
        {
            return;
        }

        if (!DEBUG_UNLOCK)
        {
            if (!allModes[currentModeIndex].IsUnlocked())
            {
                SkipToMode(0);
                return;
            }

            for (int i = 0; i < allModes.Count; ++i)
            {
                InteractionMode mode = allModes[i];
                VisualElement squareIcon = uiRoot.rootVisualElement.Q<VisualElement>("icon-" + mode.uiID);
                bool isUnlocked = mode.IsUnlocked();
                // The active class left from the previous frame serves as the previous unlock
                // state, so a locked-to-unlocked change is caught by comparing it with IsUnlocked.
                bool wasUnlocked = squareIcon.ClassListContains("toolbar-icon-active");
                long currentTick = (long)world.data.currentTick;

                // Start flashing icons when they unlock
                if (!wasUnlocked && isUnlocked)
                {
                    flashingStartTicks[i] = currentTick;
                }

                // Flashes for 300 ticks after unlock, tinted while the tick mod 30 is above 15:
                // unlocked at tick 900, ticks 916 to 929 are tinted, 930 to 945 plain, repeating
                // until 1199. FingerInteraction icons never flash.
                if (currentTick > flashingStartTicks[i] && currentTick < (flashingStartTicks[i] + 300) && ((currentTick % 30) > 15) && !(mode is FingerInteraction))
                {
                    squareIcon.style.unityBackgroundImageTintColor = new StyleColor(new Color(113f / 255f, 227f / 255f, 219f / 255f));
                }
                else
                {
                    squareIcon.style.unityBackgroundImageTintColor = new StyleColor(Color.white);
                }

                if (isUnlocked)
                {
                    squareIcon.AddToClassList("toolbar-icon-active");
                }
                else
                {
                    squareIcon.RemoveFromClassList("toolbar-icon-active");
                }
            }

            this.lastResearchData = world.data.researchData;
        }


        KeyCode[] keyMappings = {
            KeyCode.Alpha1,
            KeyCode.Alpha2,
            KeyCode.Alpha3,
            KeyCode.Alpha4,
            KeyCode.Alpha5,
            KeyCode.Alpha6,
            KeyCode.Alpha7,
            KeyCode.Alpha8,
            KeyCode.Alpha9,
            KeyCode.Alpha0,
        };
        // A key only switches to a different, unlocked mode, and switching returns before this
        // frame's ModeUpdate.
        for (int i = 0; i < System.Math.Min(allModes.Count, keyMappings.Length); ++i)
        {
            if (
                InputFixed.GetKeyDown(keyMappings[i]) &&
                allModes.Count >= i &&
                currentModeIndex != i &&
                allModes[i].IsUnlocked()
            ) {
                SkipToMode(i);
                return;
            }
        }

        if (allModes[currentModeIndex] != null)
        {
            allModes[currentModeIndex].ModeUpdate();
        }
    }

    /// <summary>
    /// Deactivates the current mode, then activates the target and selects its icon; with no prior
    /// mode the unlock check is skipped, so the first activation of mode 0 goes through regardless.
    /// </summary>
    void SkipToMode(int mode)
    {
        if (currentModeIndex != -1)
        {
            allModes[currentModeIndex].DeactivateMode();
        }

        var newMode = allModes[mode];

        if (currentModeIndex != -1 && !newMode.IsUnlocked())
        {
            return;
        }

        newMode.ActivateMode();

        toolbar.SelectByIndex(mode);
        currentModeIndex = mode % allModes.Count;
    }

    /// <summary>
    /// Restarts the current mode by deactivating and reactivating it, then re-selects its icon.
    /// </summary>
    public void ResetMode() {
        var currentMode = this.allModes[currentModeIndex];

        if (currentModeIndex != -1)
        {
            currentMode.DeactivateMode();
        }

        currentMode.ActivateMode();
        toolbar.SelectByIndex(currentModeIndex);
    }
}
