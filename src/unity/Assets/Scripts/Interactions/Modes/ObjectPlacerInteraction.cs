/*
 * Lets the player pick a building from a small toolbar with Q and E and place it on a surface
 * under the cursor, previewing the spot with a hologram. SetupMode builds the toolbar and adds an
 * empty holder under toolNameElement. ActivateMode puts the toolbar into that holder;
 * DeactivateMode takes it out and destroys any hologram. Each ModeUpdate moves or removes the
 * hologram from a cursor surface query and keeps the last valid hit in lastInfo. It also updates
 * the left-click prompt, and on click queues a PlacePropUsingItemData action instead of creating
 * the prop directly. Unlocking needs the Itemization research.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

public class ObjectPlacerInteraction : InteractionMode
{
    /// <summary>
    /// Passed to the cursor surface query; beyond this distance no surface is found.
    /// </summary>
    public float maxPlacementDistance = 10f;

    /// <summary>
    /// Order sets the toolbar icon order and the cycle stepped by Q and E; currentPlaceableIndex
    /// indexes it.
    /// </summary>
    PropPrototypeId[] buildingOptions = new PropPrototypeId[]{
        PropPrototypeId.BioVat,
        PropPrototypeId.Reducer,
        PropPrototypeId.Loom,
        PropPrototypeId.NanitePress,
        PropPrototypeId.Cauldron,
        PropPrototypeId.VendingMachine,
        PropPrototypeId.PlaceableLamp
    };

    public GameObject hologram;
    public GameObject hologramPrefab;
    /// <summary>
    /// Kept across activations, so ActivateMode reselects the last chosen building.
    /// </summary>
    protected int currentPlaceableIndex = 0;
    /// <summary>
    /// Holds the last valid surface hit until a placement clears it; invalid queries do not
    /// overwrite it.
    /// </summary>
    protected Utils.PlacementInfo lastInfo;

    protected VisualElements.ToolbarElement prefabBar;
    private VisualElement prefabBarHolder;

    public override ResearchId requiredResearch {
        get {
            return ResearchId.Itemization;
        }
    }

    public override string GetUIID() {
        return "placer-mode";
    }

    public override string GetEnglishName() {
        return "Object Placer mode";
    }

    public override void SetupMode(VisualElement root) {
        base.SetupMode(root);

        prefabBar = new VisualElements.ToolbarElement() {
            name = "prefab-toolbar"
        };
        prefabBar.AddToClassList("small");

        VisualElement leftPrompt = new VisualElement() {
            name = "left-prompt"
        };
        leftPrompt.AddToClassList("prompt");
        // The prompt glyphs show the Q and E keys that step the selection.
        leftPrompt.style.backgroundImage = new StyleBackground(Resources.Load<Sprite>("KeyboardGlyphs/Default/keyboard_q"));

        VisualElement rightPrompt = new VisualElement() {
            name = "left-prompt"
        };
        rightPrompt.AddToClassList("prompt");
        rightPrompt.style.backgroundImage = new StyleBackground(Resources.Load<Sprite>("KeyboardGlyphs/Default/keyboard_e"));

        prefabBar.Add(leftPrompt);

        foreach (PropPrototypeId propProto in buildingOptions)
        {
            VisualElement squareIcon = new VisualElement()
            {
                name = "icon-" + propProto.ToString().ToLower()
            };
            squareIcon.AddToClassList("square-icon");
            squareIcon.style.backgroundImage = new StyleBackground(Resources.Load<Sprite>("Sprites/icon-" + propProto.ToString().ToLower()));
            prefabBar.AddSelectableElementToArray(squareIcon);
        }

        prefabBar.Add(rightPrompt);

        // Auto height with no shrinking keeps the holder sized to whatever bar is attached under
        // the tool name.
        prefabBarHolder = new VisualElement();
        prefabBarHolder.style.height = new StyleLength(StyleKeyword.Auto);
        prefabBarHolder.style.flexShrink = 0;
        toolNameElement.Add(prefabBarHolder);
    }

    void DoPlacementHologram() {
        // A hologram is spawned first and destroyed again in this same call when no valid surface
        // is found.
        if (hologram == null) {
            SpawnHologram();
        }

        var info = Utils.GetAttachSurfaceAtCursor(maxPlacementDistance);
        if (info.valid) {
            hologram.transform.position = info.position;
            // LookAt points the hologram's forward axis along the surface normal; the 90 degree X
            // turn then tips its up axis onto the normal.
            hologram.transform.LookAt(info.position + info.normal);
            // Align with right angles and eulerRotation
            hologram.transform.Rotate(new Vector3(90,0,0));
            lastInfo = info;
            return;
        }

        if (hologram != null) {
            UnityEngine.Object.Destroy(hologram.gameObject);
            hologram = null;
        }
    }

    void SpawnHologram() {
        hologram = UnityEngine.Object.Instantiate(hologramPrefab);
    }

    protected virtual void ChangeSelection(int step)
    {
        // Adding the length before the modulo keeps a -1 step from going negative: with 7 options,
        // index 0 and step -1 give (7+0-1)%7 = 6.
        int newIndex = (buildingOptions.Length + currentPlaceableIndex + step) % buildingOptions.Length;
        // With steps of plus or minus one this only happens when there is a single option.
        if (newIndex == currentPlaceableIndex)
            return;

        currentPlaceableIndex = newIndex;
        prefabBar.SelectByIndex(newIndex);
    }

    protected virtual void PlaceNewHologram() {
        // No valid surface has been seen since the last placement.
        if (lastInfo == null) {
            return;
        }

        if (lastInfo.valid) {
            // Queues the placement through the input action manager; the prop is not created here.
            var action = new PlacePropUsingItemData() {
                propPrototypeId = buildingOptions[currentPlaceableIndex],
                position = lastInfo.position,
                eulerRotation = Utils.alignObjectToSurface(lastInfo.normal)
            };
            SystemHolder.instance.inputActionManager.add(action);
            // Clearing both hologram and lastInfo means the next frame spawns a new hologram and
            // needs a fresh valid hit.
            UnityEngine.Object.Destroy(hologram);
            hologram = null;
            lastInfo = null;
        }
    }

    public override void ActivateMode() {
        base.ActivateMode();

        prefabBarHolder.Add(prefabBar);
        prefabBar.SelectByIndex(currentPlaceableIndex);
    }

    public override void DeactivateMode() {
        base.DeactivateMode();

        prefabBarHolder.Remove(prefabBar);

        if (hologram != null) {
            UnityEngine.Object.Destroy(hologram.gameObject);
            hologram = null;
        }

        // Also disables this component.
        enabled = false;
    }

    public override void ModeUpdate() {
        DoPlacementHologram();

        // Clears the prompt each frame; it is set again only while a hologram exists.
        ChangeLeftClickPrompt("", true);

        if (hologram != null) {
            if (lastInfo == null) {
                return;
            }
            if (lastInfo.valid) {
                ChangeLeftClickPrompt("LMB: Place " + buildingOptions[currentPlaceableIndex].ToString(), true);
            } else {
                ChangeLeftClickPrompt("Placement Blocked", true);
            }
        }

        // A hologram exists only when the cursor found a valid surface this frame, so clicks
        // elsewhere do nothing.
        if (InputFixed.GetMouseButtonDown(0)) {
            if (hologram != null) {
                PlaceNewHologram();
            }
        }

        if (InputFixed.GetKeyDown(KeyCode.Q)) {
            ChangeSelection(-1);
        }

        if (InputFixed.GetKeyDown(KeyCode.E)) {
            ChangeSelection(+1);
        }
    }
}
