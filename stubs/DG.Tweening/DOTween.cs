// Stand-in for the DOTween plug-in (DOMove tweens on game time), written from the project's calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc,
        InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce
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
        internal float duration, elapsed, delay, delayLeft, last;
        internal bool playing = true, forward = true, autoKill = true, killed;
        internal Ease ease = Ease.OutQuad;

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
                setter(evaluate(ease, p));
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

        public void Restart(bool includeDelay = true)
        {
            if (!killed)
            {
                delayLeft = includeDelay ? delay : 0;
                forward = playing = true;
                last = -1;
                go(0);
            }
        }

        public void Kill(bool complete = false)
        {
            if (complete)
            {
                Complete();
            }
            killed = true;
            playing = false;
            DOTween.live.Remove(this);
        }

        public bool IsPlaying() => playing;
        public bool IsActive() => !killed;

        static float evaluate(Ease e, float t)
        {
            if (e == Ease.Unset)
            {
                e = Ease.OutQuad;
            }
            if (e == Ease.Linear)
            {
                return t;
            }
            int f = (e - Ease.InSine) / 3, v = (e - Ease.InSine) % 3;
            return v == 0 ? easeIn(f, t) : v == 1 ? 1 - easeIn(f, 1 - t) : t < 0.5f ? easeIn(f, 2 * t) / 2 : 1 - easeIn(f, 2 - 2 * t) / 2;
        }

        static float easeIn(int f, float t) => f switch
        {
            0 => 1 - MathF.Cos(t * MathF.PI / 2),
            < 5 => MathF.Pow(t, f + 1),
            5 => t <= 0 ? 0 : MathF.Pow(2, 10 * t - 10),
            6 => 1 - MathF.Sqrt(1 - t * t),
            7 => t <= 0 || t >= 1 ? t : -MathF.Pow(2, 10 * t - 10) * MathF.Sin((10 * t - 10.75f) * 2 * MathF.PI / 3),
            8 => t * t * (2.70158f * t - 1.70158f),
            _ => 1 - bounceOut(1 - t)
        };

        static float bounceOut(float t) => t < 1 / 2.75f ? 7.5625f * t * t
            : t < 2 / 2.75f ? 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f
            : t < 2.5f / 2.75f ? 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f
            : 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
    }

    public class Tweener : Tween
    {
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = t.delayLeft = delay;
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

        public static T Play<T>(this T t) where T : Tween
        {
            t.playing = !t.killed;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = target.position;
            var t = new Tweener { target = target, duration = duration, setter = p => target.position = from + (endValue - from) * p };
            DOTween.live.Add(t);
            return t;
        }
    }
}
