/*
 * Rotates the target by onRotation, as local Euler degrees, when switched on. When switched off it
 * restores the local rotation captured in Awake.
 */
using UnityEngine;

public class TransformRotateIndicator : BaseIndicator
{
    public Transform target;
    private Quaternion _offRotation;
    public Vector3 onRotation;

    public override void Awake()
    {
        base.Awake();
        _offRotation = target.transform.localRotation;
    }

    protected override void SetStateOn(bool skip = false)
    {
        base.SetStateOn(false);
        target.Rotate(onRotation);
    }

    protected override void SetStateOff(bool skip = false)
    {
        base.SetStateOff(false);
        target.localRotation = _offRotation;
    }
}
