/*
 * Base for on/off indicators. SetState only calls the subclass's on or off hook when the state
 * actually changes. Init always applies the given state with skip set, which sets the starting
 * look without animating.
 */
using UnityEngine;

public class BaseIndicator : MonoBehaviour
{
    public bool state;

    public virtual void Awake()
    {
    }

    public virtual void Start()
    {
    }

    public void SetState(bool on, bool skip = false)
    {
        if (state != on)
        {
            state = on;
            apply(skip);
        }
    }

    public void Init(bool on)
    {
        state = on;
        apply(true);
    }

    void apply(bool skip)
    {
        if (state)
        {
            SetStateOn(skip);
        }
        else
        {
            SetStateOff(skip);
        }
    }

    protected virtual void SetStateOn(bool skip = false)
    {
    }

    protected virtual void SetStateOff(bool skip = false)
    {
    }
}
