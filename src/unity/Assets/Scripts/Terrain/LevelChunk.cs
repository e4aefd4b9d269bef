/*
 * On Awake removes this object's collider, then this component itself.
 */
using UnityEngine;

public class LevelChunk : MonoBehaviour
{
    void Awake()
    {
        Destroy(GetComponent<Collider>());
        Destroy(this);
    }
}
