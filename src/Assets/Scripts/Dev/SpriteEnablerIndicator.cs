/*
 * Enables every listed SpriteRenderer on the on edge and disables them all on the off edge, then
 * runs the base handler with skip false.
 */
using UnityEngine;

public class SpriteEnablerIndicator : BaseIndicator
{
    public SpriteRenderer[] renderers;

    protected override void SetStateOn(bool skip = false)
    {
        foreach (var rend in renderers)
        {
            rend.enabled = true;
        }
        base.SetStateOn(false);
    }

    protected override void SetStateOff(bool skip = false)
    {
        foreach (var rend in renderers)
        {
            rend.enabled = false;
        }
        base.SetStateOff(false);
    }
}
