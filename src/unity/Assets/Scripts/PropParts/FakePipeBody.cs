/*
 * Shows a preview pipe mesh between fromPos and toPos. setFrom marks the preview valid, invalidate
 * hides it, and neither takes effect until refreshMesh runs.
 */
using UnityEngine;

public class FakePipeBody : MonoBehaviour
{
    public GameObject pipeMesh;
    public Vector3 fromPos, toPos;
    bool valid;

    public void setFrom(Vector3 p) {
        fromPos = p;
        valid = true;
    }

    public void invalidate() {
        valid = false;
    }

    public void refreshMesh() {
        pipeMesh.SetActive(valid);
        if (valid) {
            pipeMesh.transform.position = (fromPos + toPos) / 2;
            pipeMesh.transform.LookAt(toPos);
            // The mesh is centred between the ends and turned toward toPos, and its local z scale
            // equals the gap. A mesh one unit long along z therefore spans the ends exactly.
            pipeMesh.transform.localScale = new Vector3(1, 1, Vector3.Distance(fromPos, toPos));
        }
    }
}
