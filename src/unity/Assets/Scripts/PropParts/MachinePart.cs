/*
 * Base component for machine parts: owner points at the machine, and both visualization hooks do
 * nothing unless overridden.
 */
using UnityEngine;

public class MachinePart : MonoBehaviour
{
    public GameObject owner;

    public virtual void updateVisualization() {

    }

    public virtual void resetVisualization() {

    }
}
