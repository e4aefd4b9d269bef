/*
 * Plays the tween forward for on and backward for off; skip jumps straight to the end. Until a
 * subclass assigns tween, requests are queued in pending and replayed from Update.
 */
using DG.Tweening;

public class BaseTweenIndicator : BaseIndicator
{
    protected Tween tween;
    public float duration = 0.5f;
    public Ease ease = Ease.InOutQuad;
    public float firstTimeDelay;
    bool pending;
    bool pendingSkip;

    protected override void SetStateOn(bool skip = false)
    {
        play(skip);
    }

    protected override void SetStateOff(bool skip = false)
    {
        play(skip);
    }

    // Until Start has made the tween, the state waits for the first Update.
    void play(bool skip)
    {
        if (tween == null)
        {
            pending = true;
            // Skip flags are ORed, so a queued Init still completes instantly even if a later,
            // animated request replaces it.
            pendingSkip |= skip;
            return;
        }
        if (state)
        {
            tween.PlayForward();
        }
        else
        {
            tween.PlayBackwards();
        }
        if (skip)
        {
            // Completing after the direction has been chosen jumps to that direction's end.
            tween.Complete();
        }
    }

    public void Update()
    {
        if (pending && tween != null)
        {
            pending = false;
            play(pendingSkip);
            pendingSkip = false;
        }
    }
}
