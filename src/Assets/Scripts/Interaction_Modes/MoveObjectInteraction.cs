/*
 * Two-phase tool for moving props. While nothing is selected it offers to pick up the movable prop
 * under the cursor. Once a prop is selected it places a hologram on the surface under the cursor,
 * spins it with the scroll wheel, and on left-click queues a MovePropData action that carries the
 * hologram's pose. The selection is held as a PropNetworkIdentifier and checked against the world
 * each update, so it drops if the prop disappears. SetupMode must run before ActivateMode or
 * DeactivateMode, because it creates the hologram those two toggle.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class MoveObjectInteraction : InteractionMode
{
    /// <summary>
    /// Identifies the picked prop; it has meaning only while selectedSomething is true.
    /// </summary>
    PropNetworkIdentifier currentlyMoving;
    private bool selectedSomething;

    public GameObject hologramPrefab;
    private GameObject hologramInstance;

    /// <summary>
    /// Degrees added per unit of scroll: 360 / 60 = 6.
    /// </summary>
    const float rotateSpeed = 360f / 60f;
    public float interactionRange = 10f;
    /// <summary>
    /// Spin about the surface normal in degrees; it persists between placements, so each new
    /// hologram starts at the last angle used.
    /// </summary>
    public float rotationAmount = 37f;

    PropHandle selectedHandle;

    public override ResearchId requiredResearch => ResearchId.MachineMoving;

    public override string GetUIID()
    {
        return "move-mode";
    }

    public override string GetEnglishName()
    {
        return "Move Machine mode";
    }

    public override void SetupMode(VisualElement root)
    {
        base.SetupMode(root);
        hologramInstance = GameObject.Instantiate(hologramPrefab);
    }

    public override void ActivateMode()
    {
        base.ActivateMode();
        // The hologram's visibility is restored to match any selection kept from before
        // deactivation.
        hologramInstance.SetActive(selectedSomething);
    }

    public override void DeactivateMode()
    {
        base.DeactivateMode();
        hologramInstance.SetActive(false);
    }

    IAmMovable CheckMovableUnderCursor()
    {
        FirstPersonController player = SystemHolder.instance.playerObject;
        if (player.raycastHitsCount == 0) { return null; }

        RaycastHit rayHit = player.raycastHits[0];
        // Uses this class's interactionRange, not the base interactDistance, and returns null when
        // there is no hit or the hit is farther away.
        if (rayHit.distance > interactionRange) { return null; }

        return Utils.getPropBehaviour<IAmMovable>(rayHit.transform);
    }

    /// <summary>
    /// Marked unsafe because world.get returns a pointer to the prop data.
    /// </summary>
    public override unsafe void ModeUpdate()
    {
        base.ModeUpdate();

        // Both prompts are reset each update and then set only by the branch that applies.
        ChangeLeftClickPrompt();
        ChangeRightClickPrompt();

        // A null from tryGet means the selected prop no longer exists in the world, so the
        // selection and hologram are dropped.
        if (selectedSomething && currentlyMoving.tryGet(SystemHolder.instance.world) == null)
        {
            selectedSomething = false;
            hologramInstance.SetActive(false);
            return;
        }

        // move stuff
        if (!selectedSomething)
        {
            IAmMovable movable = CheckMovableUnderCursor();
            if (movable != null)
            {
                World world = SystemHolder.instance.world;

                PropHandle propHandle = movable.GetHandle();
                PropPrototypeId propPrototype = world.get(propHandle)->prototypeId;

                ChangeLeftClickPrompt($"Move ({propPrototype})");

                if (InputFixed.GetMouseButtonDown(0))
                {
                    // The network identifier is built from the prop's current data and used later
                    // to name the prop in the move action.
                    currentlyMoving = new PropNetworkIdentifier(world.get(propHandle));
                    selectedHandle = propHandle;

                    selectedSomething = true;
                    hologramInstance.SetActive(true);
                }
            }
        }
        else if (selectedSomething)
        {
            // While a prop is selected, right-click always cancels, and this is checked before any
            // placement work.
            ChangeRightClickPrompt("Cancel placement");

            if (InputFixed.GetMouseButtonDown(1))
            {
                selectedSomething = false;
                hologramInstance.SetActive(false);

                return; // just canceled, no movement this frame
            }

            Utils.PlacementInfo placeInfo = Utils.GetAttachSurfaceAtCursor(interactionRange);

            // On an unusable surface the hologram keeps its last pose, and scroll input is ignored
            // because rotation comes after this return.
            if (!placeInfo.valid)
            {
                ChangeLeftClickPrompt("Can't place here", false);
                return;
            }

            // rotate
            rotationAmount += Input.mouseScrollDelta.y * rotateSpeed;

            // encode it into hologram
            hologramInstance.transform.position = placeInfo.position + placeInfo.normal * 0.01f;
            // LookAt points the forward axis along the normal; turning 90 degrees about local X
            // then brings the up axis onto the normal, and the last turn spins about that axis.
            hologramInstance.transform.LookAt(placeInfo.position + placeInfo.normal);
            hologramInstance.transform.Rotate(new Vector3(90, 0, 0));
            hologramInstance.transform.Rotate(new Vector3(0, rotationAmount, 0));

            HologramInInteractionRange();
            
            // try move
            ChangeLeftClickPrompt("Place", true);
            // The move is queued, not applied here; the selection is cleared right away, and the
            // prop changes when the action is processed.
            if (InputFixed.GetMouseButtonDown(0))
            {
                // place in world
                SystemHolder.instance.inputActionManager.add(new MovePropData()
                {
                    prop = currentlyMoving,

                    position = placeInfo.position,
                    eulerRotation = hologramInstance.transform.eulerAngles
                });

                currentlyMoving = default;
                hologramInstance.SetActive(false);
                selectedSomething = false;
            }
        }
    }

    /// <summary>
    /// Measures from this component's own transform to the hologram and returns false when no
    /// hologram exists.
    /// </summary>
    bool HologramInInteractionRange()
    {
        if (hologramInstance == null) { return false; }

        return Vector3.Distance(transform.position, hologramInstance.transform.position) < interactionRange;
    }
}
