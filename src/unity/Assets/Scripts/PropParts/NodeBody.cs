/*
 * Marks a child object of a prop as that prop's node at index, and setup writes the owner and the
 * index. Connection point bodies find their node through this component.
 */
using UnityEngine;

public class NodeBody : MonoBehaviour
{
    [HideInInspector]
    public PropBehaviour owner;
    [HideInInspector]
    public int index;
    /// <summary>
    /// Searches the hierarchy on every read, inactive children included, and returns a new array in
    /// hierarchy order.
    /// </summary>
    public ConnectionPointBody[] connectionPointBodies => GetComponentsInChildren<ConnectionPointBody>(true);

    public void setup(PropBehaviour owner, int index) {
        this.owner = owner;
        this.index = index;
    }
}
