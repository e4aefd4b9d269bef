using System;
using UnityEngine;

// CHILD NOTES
// 1) Make implement UpdateSetStates by looping over all children and setting their state
public class BaseStep : MonoBehaviour
{
    public int maxState = 1;
    public int state;
    public bool startsFull;

    public void Init()
    {
        // startsFull overrides any serialized state, and Init always refreshes the visuals once.
        if (startsFull) { state = maxState; }
        UpdateSetStates();
    }

    public virtual void SetState(int newState)
    {
        if (state != newState)
        {
            // Clamped above to maxState but not below. The comparison uses the unclamped value, so
            // an over-range request while already at maxState still reruns UpdateSetStates.
            state = Math.Min(newState, maxState);
            UpdateSetStates();
        }
    }

    protected virtual void UpdateSetStates()
    {
    }
}
