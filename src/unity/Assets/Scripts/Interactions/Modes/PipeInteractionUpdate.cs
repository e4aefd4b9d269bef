/*
 * Runs the pipe tool once per frame in two steps. In step 0 it highlights a free pipe end under
 * the cursor, starts a pipe from it on left click, or queues RemovePipeData on right click over a
 * pipe. In step 1 it draws a temporary pipe from the start to a free end or a surface point,
 * checks connection rules, length and path, and on left click queues ConnectPipeData or
 * PlacePipeSphereData. After a sphere it waits until the world holds one at that spot, then
 * continues from the sphere's second end; right click cancels anywhere in step 1.
 */
using UnityEngine;

public partial class PipeInteraction
{
    private Vector3? waitingForSphereAt = null;

    unsafe ConnectionPointBody freeEnd(ConnectionPointBody body) {
        ConnectionPoint* cp = body == null ? null : body.tryGetConnectionPoint();
        // Only a body whose point resolves and is unconnected counts as a free end.
        return cp != null && cp->connectedTo == ConnectionPointHandle.Null ? body : null;
    }

    void cancelPipe() {
        buildingFromHandle = null;
        waitingForSphereAt = null;
        pipePlacementStep = 0;
    }

    unsafe void doUpdate() {
        World world = SystemHolder.instance.world;
        ConnectionPointBody endUnderCursor = freeEnd(CheckPipeEndUnderCursor());

        // Without a start, any later step drops back to step 0.
        if (buildingFromHandle == null) {
            cancelPipe();
        }
        if (pipePlacementStep == 0) {
            temporaryPipeBody.invalidate();
            if (endUnderCursor != null) {
                StartHighlightingPipeEnd(endUnderCursor);
            } else {
                StopHighlightingPipeEnd();
            }
            PipeHit pipeHit = CheckPipeUnderCursor();
            ChangeLeftClickPrompt(highlighted != null ? "LMB: start pipe" : "");
            ChangeRightClickPrompt(pipeHit.actual ? "RMB: remove pipe" : "");
            if (InputFixed.GetMouseButtonDown(0) && highlighted != null) {
                // The start is kept as a network identifier and looked up again each frame.
                buildingFromHandle = new ConnectionPointNetworkIdentifier(highlighted.getHandle());
                StopHighlightingPipeEnd();
                pipePlacementStep = 1;
            } else if (InputFixed.GetMouseButtonDown(1) && pipeHit.actual) {
                SystemHolder.instance.inputActionManager.add(new RemovePipeData() { end = new ConnectionPointNetworkIdentifier(pipeHit.pipe.from) });
                SystemHolder.instance.soundEffectManager.playOnce("Delete");
            }
            return;
        }

        ChangeRightClickPrompt("RMB: cancel pipe");
        if (InputFixed.GetMouseButtonDown(1)) {
            cancelPipe();
            SystemHolder.instance.soundEffectManager.playOnce("Back");
            return;
        }

        // After placing a pipe sphere, go on from its free end once the world holds it.
        if (waitingForSphereAt != null) {
            ChangeLeftClickPrompt("");
            // Matches on exact position, which works because the sphere is placed at the very end
            // point sent in the action. Its second point is used because the first takes the
            // incoming pipe.
            for (int i = 0; i < world.props.slabs.size; i++) {
                Prop* sphere = world.props.slabs.get(i);
                if (sphere->slabHeader.allocated && sphere->prototypeId == PropPrototypeId.IntermediatePipeSphere && sphere->position == waitingForSphereAt.Value) {
                    buildingFromHandle = new ConnectionPointNetworkIdentifier(world.get(sphere->getNode(0))->getConnectionPoint(1));
                    waitingForSphereAt = null;
                    break;
                }
            }
            return;
        }

        ConnectionPoint* from = buildingFromHandle.Value.tryGet(world);
        ConnectionPointBody fromBody = from == null ? null : from->body();
        // Cancels when the start is gone or has been connected since the pipe was started.
        if (fromBody == null || from->connectedTo != ConnectionPointHandle.Null) {
            cancelPipe();
            return;
        }

        UpdateCurrentPipeEndpoint();
        Utils.PlacementInfo surface = Utils.GetAttachSurfaceAtCursor(interactionRange);
        float radius = Constants.pipeTypeRadii[(int)from->pipeType];
        Vector3 start = fromBody.transform.position;
        // The end is the free end under the cursor, else the surface point lifted 0.3 along its
        // normal, else the last end drawn.
        Vector3 end = endUnderCursor != null ? endUnderCursor.transform.position
            : surface.valid ? surface.position + surface.normal * 0.3f : temporaryPipeBody.toPos;
        temporaryPipeBody.setFrom(start);
        temporaryPipeBody.toPos = end;

        string problem = null;
        if (endUnderCursor != null) {
            problem = PropLogic.whyCantConnect(world, from, endUnderCursor.tryGetConnectionPoint());
        } else if (!surface.valid) {
            // An empty problem blocks placing without showing any reason.
            problem = "";
        } else if (from->pipeType != PipeType.Normal) {
            // This matches the normal-pipe check in PlacePipeSphereData.
            problem = "Pipe spheres take normal pipes";
        }
        if (problem == null && (end - start).magnitude > maxPipeLength) {
            problem = "Pipe too long";
        }
        // These are the transforms of both ends and their props, which the path check leaves out;
        // the end entries are null when no end is under the cursor.
        Transform[] froms = { fromBody.transform, fromBody.GetComponentInParent<PropBehaviour>().transform,
            endUnderCursor?.transform, endUnderCursor?.GetComponentInParent<PropBehaviour>().transform };
        if (problem == null && !PipePathIsClear(froms, start, end, radius)) {
            problem = "Path blocked";
        }
        UpdatePipeMeshMaterial(problem == null);
        ChangeLeftClickPrompt(problem ?? (endUnderCursor != null ? "LMB: connect pipe" : "LMB: place pipe sphere"), problem == null);

        if (InputFixed.GetMouseButtonDown(0) && problem == null) {
            if (endUnderCursor != null) {
                SystemHolder.instance.inputActionManager.add(new ConnectPipeData() { from = buildingFromHandle.Value, to = new ConnectionPointNetworkIdentifier(endUnderCursor.getHandle()) });
                cancelPipe();
            } else {
                SystemHolder.instance.inputActionManager.add(new PlacePipeSphereData() { from = buildingFromHandle.Value, position = end });
                // buildingFromHandle stays set, so the tool stays in step 1 while waiting for the
                // sphere.
                waitingForSphereAt = end;
            }
            SystemHolder.instance.soundEffectManager.playOnce("PlacePipe");
        }
    }
}
