/*
 * Forwards both state edges to the base indicator, always passing skip as false whatever the
 * caller gave.
 */
using UnityEngine;

public class SoundOnEdgeIndicator : BaseIndicator
{
    protected override void SetStateOn(bool skip = false)
    {
        base.SetStateOn(false);
    }

    protected override void SetStateOff(bool skip = false)
    {
        base.SetStateOff(false);
    }
}
