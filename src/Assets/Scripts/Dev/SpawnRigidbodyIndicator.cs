/*
 * Spawns a prefab on each on or off edge and gives the copy the velocity that a Rigidbody on one
 * of this object's ancestors has at that moment. Awake finds that Rigidbody once, and both edge
 * handlers read it.
 */
using UnityEngine;

public class SpawnRigidbodyIndicator : BaseIndicator
{
    public GameObject upEdgePrefab;
    public GameObject downEdgePrefab;

    [SerializeField]
    private Rigidbody parentRigidbody;

    /// <summary>
    /// The empty override replaces the base Start, so none of its work runs for this indicator.
    /// </summary>
    public override void Start() {
    }

    public override void Awake()
    {
        base.Awake();

        Transform parentTransform = transform.parent;
        // Checks at most four ancestors, starting with the direct parent; a Rigidbody on the
        // grandparent is found on the second pass. The first match wins, and if none is found the
        // serialized field keeps whatever value it already held.
        for (int i = 0; i < 4 && parentTransform != null; i++)
        {
            Rigidbody rb = parentTransform.GetComponent<Rigidbody>();
            if (rb != null)
            {
                parentRigidbody = rb;
                return;
            }
            parentTransform = parentTransform.parent;
        }
    }

    protected override void SetStateOn(bool skip = false)
    {
        if (upEdgePrefab != null) {
            GameObject go = GameObject.Instantiate(upEdgePrefab, transform.position, Quaternion.identity);
            Rigidbody goRigidbody = go.GetComponent<Rigidbody>();
            // The spawned copy's own Rigidbody receives the parent's velocity as it is at this
            // edge.
            goRigidbody.velocity = parentRigidbody.velocity;
        }
    }

    protected override void SetStateOff(bool skip = false)
    {
        if (downEdgePrefab != null)
        {
            GameObject go = GameObject.Instantiate(downEdgePrefab, transform.position, Quaternion.identity);
            Rigidbody goRigidbody = go.GetComponent<Rigidbody>();
            goRigidbody.velocity = parentRigidbody.velocity;
        }
    }
}
