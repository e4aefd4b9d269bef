/*
 * Lets a hit collider find the ConnectionPointBody on its own object or a parent.
 */
using UnityEngine;

public class ConnectionInteractionCollider : MonoBehaviour
{
    public ConnectionPointBody GetConnectionPoint() {
        return GetComponentInParent<ConnectionPointBody>();
    }
}
