/*
 * Supports building pipes by pointing at things. It finds a free pipe end or a pipe segment under
 * the player's first raycast hit within interactionRange, checks with a sphere cast whether a
 * straight path is clear, and tints a preview pipe with a good or bad material. The preview is one
 * FakePipeBody instantiated in SetupMode and reused. DeactivateMode invalidates the preview and
 * refreshes its mesh so it disappears, and clears buildingFromHandle. ModeUpdate runs doUpdate and
 * then refreshes the preview mesh each frame. Cursor queries read the player controller's stored
 * raycast hits instead of casting their own ray. Unlocking needs the Pipes research.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;

public partial class PipeInteraction : InteractionMode
{
    /// <summary>
    /// Maximum distance of the player's raycast hit for the pipe end, pipe and endpoint queries.
    /// </summary>
    public float interactionRange = 10f;
    public Camera mainCamera;
    public float maxPipeLength = 20f;
    /// <summary>
    /// Only a reference: StartHighlightingPipeEnd replaces it and StopHighlightingPipeEnd sets it
    /// back to null.
    /// </summary>
    private ConnectionPointBody highlighted = null;
    public GameObject pipeHologramPrefab;
    public Material goodPlacement;
    public Material badPlacement;
    private FakePipeBody temporaryPipeBody;
    private ConnectionPointNetworkIdentifier? buildingFromHandle = null;
    public bool DEBUG_NO_COST = false;
    private int pipePlacementStep = 0;

    public override ResearchId requiredResearch {
        get {
            return ResearchId.Pipes;
        }
    }

    public override string GetUIID() {
        return "pipe-mode";
    }

    public override string GetEnglishName() {
        return "Pipe manipulation mode";
    }

    public override void SetupMode(VisualElement root) {
        base.SetupMode(root);

        SUtil.DebugAssert(pipeHologramPrefab != null, "");
        // One preview pipe object is created per SetupMode and reused across activations.
        temporaryPipeBody = UnityEngine.Object.Instantiate(pipeHologramPrefab).GetComponent<FakePipeBody>();
        buildingFromHandle = null;
    }

    public override void DeactivateMode() {
        base.DeactivateMode();

        temporaryPipeBody.invalidate();
        // The Pipe Body does not automatically clear the mesh when invalidated.
        temporaryPipeBody.refreshMesh();
        buildingFromHandle = null;
    }

    public override void ModeUpdate()
    {
        doUpdate();
        temporaryPipeBody.refreshMesh();
    }

    /// <summary>
    /// Returns a connection point when the nearest hit is a connection collider, or when it is an
    /// intermediate pipe sphere with a free end; otherwise null. For a sphere, end 0 is preferred
    /// over end 1, and if both are connected nothing is returned.
    /// </summary>
    unsafe ConnectionPointBody CheckPipeEndUnderCursor() {
        FirstPersonController player = SystemHolder.instance.playerObject;
        if (player.raycastHitsCount == 0) {
            return null;
        }

        if (player.raycastHits[0].distance >= interactionRange) {
            return null;
        }

        // A direct hit on a connection collider wins over the sphere lookup.
        ConnectionInteractionCollider connPoint = player.raycastHits[0].collider.GetComponent<ConnectionInteractionCollider>();
        if (connPoint != null) {
            return connPoint.GetConnectionPoint();
        }

        // GetComponentInParent lets a hit on any child collider of the sphere object count.
        IntermediatePipeSphereBehaviour sphere = player.raycastHits[0].collider.GetComponentInParent<IntermediatePipeSphereBehaviour>();
        if (sphere != null) {
            var propref = sphere.getProp();

            // Takes node 0 of the sphere's prop and its connection points 0 and 1, resolving each
            // handle to a pointer through the world.
            var node = SystemHolder.instance.world.get(propref->getNode(0));
            var end1 = SystemHolder.instance.world.get(node->getConnectionPoint(0));
            var end2 = SystemHolder.instance.world.get(node->getConnectionPoint(1));

            // A Null connectedTo marks a free end a pipe can attach to.
            if (end1->connectedTo == ConnectionPointHandle.Null) {
                return end1->body();
            }

            if (end2->connectedTo == ConnectionPointHandle.Null) {
                return end2->body();
            }
        }


        return null;
    }

    class PipeHit {
        public bool actual;
        public PipeBody pipe;
        public ConnectionPointBody farthest;
        public ConnectionPointBody closest;
    }

    /// <summary>
    /// Always returns an object; actual is true only when the hit is in range and redirects to a
    /// non-null PipeBody, and then closest and farthest hold that pipe's points nearest and
    /// farthest from the hit point.
    /// </summary>
    PipeHit CheckPipeUnderCursor() {
        FirstPersonController player = SystemHolder.instance.playerObject;
        PipeHit p = new PipeHit();
        p.actual = false;
        if (player.raycastHitsCount != 0 && player.raycastHits[0].distance < interactionRange) {
            // Pipe colliders carry a redirect component that points at the owning PipeBody.
            PipeBodySelectionRedirect pipe = player.raycastHits[0].collider.GetComponent<PipeBodySelectionRedirect>();
            if (pipe != null) {
                PipeBody pipeBody = pipe.redirectTo;

                if (pipeBody != null) {
                    p.pipe = pipeBody;
                    p.farthest = pipeBody.GetFarthestPointFromLocation(player.raycastHits[0].point);
                    p.closest = pipeBody.GetClosestPointFromLocation(player.raycastHits[0].point);
                    p.actual = true;
                }
            }
        }
        return p;
    }

    /// <summary>
    /// Reports blocked on the first sphere-cast hit that is neither the preview pipe nor its direct
    /// child, nor one of the from transforms or their direct children.
    /// </summary>
    bool PipePathIsClear(Transform[] froms, Vector3 startIn, Vector3 end, float pipeRadius) {
        // Shortened by the same 0.51 the start is moved forward, so the cast still ends at end: a
        // 5 unit gap casts 4.49 units starting 0.51 along.
        float distance = (startIn - end).magnitude - 0.51f;
        // Offset start position so spherecast starts at edge of sphere instead of center
        Vector3 start = startIn + (end - startIn).normalized * 0.51f;
        // General direction
        Vector3 direction = (end - startIn).normalized;

        // Colliders on SystemSync.pipeLayer are masked out, so they never block the path.
        foreach (var hit in Physics.SphereCastAll(start, pipeRadius, direction, distance, ~(1 << SystemSync.pipeLayer))) {
            if (
                hit.transform.parent != temporaryPipeBody.transform &&
                !froms.Contains(hit.transform) &&
                !froms.Contains(hit.transform.parent) &&
                hit.transform != temporaryPipeBody.transform
            ) {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Swaps the preview pipe's material to show whether placement is allowed.
    /// </summary>
    void UpdatePipeMeshMaterial(bool good)
    {
        var mr = temporaryPipeBody.pipeMesh.GetComponent<MeshRenderer>();
        mr.material = good ? goodPlacement : badPlacement;
    }

    void StartHighlightingPipeEnd(ConnectionPointBody end) {
        if (highlighted != null) {
            StopHighlightingPipeEnd();
        }

        highlighted = end;
        return;
    }

    void StopHighlightingPipeEnd() {
        highlighted = null;
    }

    /// <summary>
    /// Aims the preview pipe's loose end at the hit point, or 3 units in front of the camera when
    /// nothing is hit in range, so the preview always follows the view.
    /// </summary>
    void UpdateCurrentPipeEndpoint() {
        FirstPersonController player = SystemHolder.instance.playerObject;
        if (player.raycastHitsCount == 0 || player.raycastHits[0].distance >= interactionRange) {
            temporaryPipeBody.toPos = mainCamera.transform.position + mainCamera.transform.forward*3f;
            return;
        }

        temporaryPipeBody.toPos = player.raycastHits[0].point;
    }
}
