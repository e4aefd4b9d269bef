/*
 * Shows a value clamped to 0–1 by scaling the target's Y axis, so 1.5 shows as full.
 */
using UnityEngine;

public class BaseContinuousIndicator : MonoBehaviour
{
    public float value;
    public Transform target;

    public virtual void SetState(float newValue)
    {
        value = Mathf.Clamp01(newValue);
        if (target != null)
        {
            target.localScale = new Vector3(1, value, 1);
        }
    }
}
