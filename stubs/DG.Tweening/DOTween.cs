// Stand-in for the DOTween plug-in (DOMove tweens on game time), written from the project's calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease
    {
        InOutQuad
    }

    public static class DOTween
    {
        internal static readonly List<Tween> live = new List<Tween>();

        internal static void step(float dt)
        {
            foreach (var t in live.ToArray())
            {
                if (t.target == null)
                {
                    t.Kill();
                }
                else if (t.playing)
                {
                    t.advance(dt);
                }
            }
        }

        internal static void reset() => live.Clear();
    }

    public class Tween
    {
        internal Component target;
        internal Action<float> setter;
        internal float duration, elapsed, delayLeft, last;
        internal bool playing = true, forward = true, autoKill = true, killed;

        internal void advance(float dt)
        {
            if (forward && delayLeft > 0)
            {
                float d = Math.Min(dt, delayLeft);
                delayLeft -= d;
                dt -= d;
                if (delayLeft > 1e-5f)
                {
                    return;
                }
                delayLeft = 0;
            }
            float e = forward ? elapsed + dt : elapsed - dt;
            go(forward ? (e > duration - 1e-5f ? duration : e) : e < 1e-5f ? 0 : e);
        }

        void go(float e)
        {
            elapsed = e;
            float p = duration > 0 ? e / duration : forward ? 1 : 0;
            if (p != last)
            {
                last = p;
                setter(evaluate(p));
            }
            if (forward ? e >= duration : e <= 0)
            {
                playing = false;
                if (forward && autoKill)
                {
                    Kill();
                }
            }
        }

        public void PlayForward()
        {
            playing = !killed;
            forward = true;
        }

        public void PlayBackwards()
        {
            playing = !killed;
            forward = false;
        }

        public void Complete()
        {
            if (!killed)
            {
                if (forward)
                {
                    delayLeft = 0;
                }
                go(forward ? duration : 0);
            }
        }

        public void Kill()
        {
            killed = true;
            playing = false;
            DOTween.live.Remove(this);
        }

        // InOutQuad, the one Ease kept.
        static float evaluate(float t) => t < 0.5f ? MathF.Pow(2 * t, 2) / 2 : 1 - MathF.Pow(2 - 2 * t, 2) / 2;
    }

    public class Tweener : Tween
    {
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// The ease argument is ignored in this stub, so every tween follows the InOutQuad curve in
        /// evaluate; DOTween applies the ease that is passed.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween => t;

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delayLeft = delay;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
        {
            t.autoKill = autoKillOnCompletion;
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static T Pause<T>(this T t) where T : Tween
        {
            t.playing = false;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            // The start position is read when DOMove is called, so a delayed tween starts from
            // where the object was then; DOTween reads the start value when the tween first
            // starts, after its delay.
            Vector3 from = target.position;
            var t = new Tweener { target = target, duration = duration, setter = p => target.position = from + (endValue - from) * p };
            DOTween.live.Add(t);
            return t;
        }
    }
}
