/*
 * The scene body for a pipe between two connection points. setup places it at the midpoint facing
 * the to end and sizes a box collider child by the pipe's radius and length. The closest and
 * farthest lookups resolve both ends through the prop syncer and compare their distances to a
 * given point.
 */
using UnityEngine;

public class PipeBody : MonoBehaviour
{
    public ConnectionPointHandle from, to;

    static ConnectionPointBody body(ConnectionPointHandle handle) {
        // The lookup goes through the syncer and may return null when no body exists for the
        // handle.
        return SystemHolder.instance.syncer.propSyncer.tryGet(handle);
    }

    public ConnectionPointBody GetClosestPointFromLocation(Vector3 p) {
        return pick(p, true);
    }

    public ConnectionPointBody GetFarthestPointFromLocation(Vector3 p) {
        return pick(p, false);
    }

    ConnectionPointBody pick(Vector3 p, bool closest) {
        ConnectionPointBody a = body(from), b = body(to);
        if (a == null || b == null) {
            // If one end is missing, the other is returned whichever way is asked, and null if
            // both are missing.
            return a == null ? b : a;
        }
        // A tie counts a as closer, so equal distances give from for closest and to for farthest.
        bool aIsCloser = Vector3.Distance(a.transform.position, p) <= Vector3.Distance(b.transform.position, p);
        return aIsCloser == closest ? a : b;
    }

    public unsafe void setup(ConnectionPointHandle from, ConnectionPointHandle to) {
        this.from = from;
        this.to = to;
        // Both handles must resolve to bodies before setup is called.
        Vector3 start = body(from).transform.position, end = body(to).transform.position;
        transform.position = (start + end) / 2;
        transform.LookAt(end);

        // The radius is chosen by the pipe type of the from point, using the enum value as the
        // index.
        float r = Constants.pipeTypeRadii[(int)SystemHolder.instance.world.get(from)->pipeType];
        Transform child = transform.Find("Collider");
        // The collider child is created only once, and later setup calls reuse it and only resize
        // it.
        if (child == null) {
            child = new GameObject("Collider").transform;
            child.SetParent(transform, false);
            child.gameObject.layer = gameObject.layer;
            child.gameObject.AddComponent<BoxCollider>();
            // Points the redirect at this pipe, so a hit on the child collider can be traced back
            // to it.
            child.gameObject.AddComponent<PipeBodySelectionRedirect>().redirectTo = this;
        }
        // The box is 2r square in cross-section and as long as the pipe. It inherits the midpoint
        // position and the facing toward the end.
        child.GetComponent<BoxCollider>().size = new Vector3(2 * r, 2 * r, Vector3.Distance(start, end));
    }
}
