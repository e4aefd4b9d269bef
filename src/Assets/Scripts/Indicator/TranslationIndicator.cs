/*
 * Start records the target's world position and builds a paused DOTween move to that position plus
 * onOffset, using the inherited duration, ease and first delay. Autokill is off, so the tween
 * object survives after completing and can be played again.
 */
using DG.Tweening;
using UnityEngine;

public class TranslationIndicator : BaseTweenIndicator
{
    public Transform target;
    public Vector3 onOffset = Vector3.zero;
    private Vector3 _offPosition;

    public override void Start()
    {
        _offPosition = target.position;
        tween = target.DOMove(_offPosition + onOffset, duration).SetEase(ease);
        tween.SetDelay(firstTimeDelay);
        tween.SetAutoKill(false);
        tween.Pause();
    }
}
