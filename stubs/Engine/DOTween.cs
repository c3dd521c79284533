// Stand-in for the DOTween plug-in (DG.Tweening): tweens of transforms and of values that run on
// game time in the engine's frame loop, with the eases the game names; onComplete runs at the end.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Unset, InBack, InElastic, InQuart, InCirc }

    public enum RotateMode { Fast, FastBeyond360 }

    public delegate void TweenCallback();

    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T value);

    public class Tween
    {
        public TweenCallback onComplete;
        internal Ease ease = Ease.Unset;
        internal float duration, elapsed;
        internal UnityEngine.Object target;
        internal Action<float> apply;
    }

    public class Tweener : Tween
    {
    }

    public static class DOTween
    {
        static readonly List<Tween> running = new List<Tween>();

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            // The start value is read here, when the tween is made, and the shortcuts below do the
            // same; real DOTween reads it when the tween starts playing, so a change made to the
            // value after this call and before the first update is lost here but would be tweened
            // from there.
            float from = getter();
            return Run(null, duration, t => setter(from + (endValue - from) * t));
        }

        internal static Tweener Run(UnityEngine.Object target, float duration, Action<float> apply)
        {
            var tween = new Tweener { target = target, duration = duration, apply = apply };
            running.Add(tween);
            return tween;
        }

        internal static void Clear()
        {
            running.Clear();
        }

        /// <summary>Moves every tween on by the frame's game time; a tween of a destroyed object stops.</summary>
        internal static void Update(float deltaTime)
        {
            foreach (Tween tween in running.ToArray())
            {
                if (!ReferenceEquals(tween.target, null) && !tween.target)
                {
                    running.Remove(tween);
                    continue;
                }
                tween.elapsed += deltaTime;
                float t = tween.duration <= 0 ? 1 : Math.Min(1, tween.elapsed / tween.duration);
                try
                {
                    tween.apply(Eased(tween.ease, t));
                    if (t >= 1)
                    {
                        running.Remove(tween);
                        tween.onComplete?.Invoke();
                    }
                }
                catch (Exception e)
                {
                    running.Remove(tween);
                    Engine.LogException(e);
                }
            }
        }

        static float Eased(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InBack:
                    return t * t * (2.70158f * t - 1.70158f);
                case Ease.InElastic:
                    if (t <= 0 || t >= 1)
                    {
                        return t <= 0 ? 0 : 1;
                    }
                    return -(float)(Math.Pow(2, 10 * (t - 1)) * Math.Sin((t - 1.075) * 2 * Math.PI / 0.3));
                case Ease.InQuart:
                    return t * t * t * t;
                case Ease.InCirc:
                    return 1 - (float)Math.Sqrt(1 - t * t);
                default:
                    // Unset takes the default ease, OutQuad.
                    return t * (2 - t);
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.ease = ease;
            return tween;
        }
    }

    public static class ShortcutExtensions
    {
        static Vector3 Lerp(Vector3 from, Vector3 to, float t, bool snapping)
        {
            Vector3 v = from + (to - from) * t;
            return snapping ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v;
        }

        public static Tweener DOScale(this Transform transform, Vector3 endValue, float duration)
        {
            Vector3 from = transform.localScale;
            return DOTween.Run(transform, duration, t => transform.localScale = Lerp(from, endValue, t, false));
        }

        public static Tweener DOLocalMove(this Transform transform, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 from = transform.localPosition;
            return DOTween.Run(transform, duration, t => transform.localPosition = Lerp(from, endValue, t, snapping));
        }

        public static Tweener DOLocalMoveY(this Transform transform, float endValue, float duration, bool snapping = false)
        {
            Vector3 from = transform.localPosition;
            return DOTween.Run(transform, duration, t => transform.localPosition = Lerp(from, new Vector3(from.x, endValue, from.z), t, snapping));
        }

        /// <summary>Fast turns each angle the shorter way round; FastBeyond360 turns by the whole difference.</summary>
        public static Tweener DOLocalRotate(this Transform transform, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(transform, endValue, duration, false, mode == RotateMode.Fast);
        }

        /// <summary>The form whose last argument snaps the angles to whole degrees; it too turns the shorter way.</summary>
        public static Tweener DOLocalRotate(this Transform transform, Vector3 endValue, float duration, bool snapping)
        {
            return Rotate(transform, endValue, duration, snapping, true);
        }

        static Tweener Rotate(Transform transform, Vector3 endValue, float duration, bool snapping, bool shorter)
        {
            Vector3 from = transform.localRotation.eulerAngles;
            Vector3 to = shorter ? from + new Vector3(Shorter(endValue.x - from.x), Shorter(endValue.y - from.y), Shorter(endValue.z - from.z)) : endValue;
            return DOTween.Run(transform, duration, t =>
            {
                Vector3 angles = Lerp(from, to, t, snapping);
                transform.localRotation = Quaternion.Euler(angles.x, angles.y, angles.z);
            });
        }

        static float Shorter(float degrees)
        {
            float d = Mathf.Repeat(degrees, 360);
            return d > 180 ? d - 360 : d;
        }
    }
}
