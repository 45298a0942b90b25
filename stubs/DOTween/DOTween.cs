// Stand-in for the DOTween tweening plug-in: Transform and Image shortcuts create tweens that one
// hidden manager object advances every frame over the engine's simulated time, with eases, delays,
// loops and start/complete callbacks; a tween whose target is destroyed is dropped.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Each shortcut builds a TweenerCore that adds itself to DOTween's list as it is constructed.
    /// The hidden manager's Update then steps every live tween: a tween reads its start value once
    /// its delay has passed, then applies eased progress until its loops run out. Killed tweens are
    /// pruned after each pass.
    /// </summary>
    public delegate void TweenCallback();

    /// <summary>
    /// Only six of DOTween's eases exist in this stub, and Linear is not among them, unlike
    /// DOTween, whose Ease enum has many more.
    /// </summary>
    public enum Ease { InQuad, OutQuad, InOutQuad, OutCubic, OutBack, OutExpo }

    public enum LoopType { Restart, Yoyo }

    public abstract class Tween
    {
        internal readonly object target;
        internal readonly float duration;
        internal float delay;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;   // -1: forever
        internal LoopType loopType;
        internal TweenCallback onStart, onComplete;
        internal bool started, killed;
        float waited, elapsed;

        internal Tween(object target, float duration)
        {
            this.target = target;
            this.duration = duration;
            DOTween.Add(this);
        }

        internal abstract void TakeStartValue();

        internal abstract void Apply(float easedProgress);

        internal void Step(float time)
        {
            if (target is UnityEngine.Object unityTarget && unityTarget == null)
            {
                killed = true;
                return;
            }
            if (!started)
            {
                waited += time;
                if (waited < delay)
                    return;
                time = waited - delay;
                Start();
                if (killed)
                    return;
            }
            elapsed += time;
            if (loops < 0 && duration > 0f)
                elapsed %= 2f * duration;
            int leg = duration > 0f ? (int)(elapsed / duration) : 1;
            if (loops >= 0 && leg >= loops)
            {
                Complete();
                return;
            }
            float progress = duration > 0f ? elapsed / duration - leg : 1f;
            Set(loopType == LoopType.Yoyo && leg % 2 == 1 ? 1f - progress : progress);
        }

        // Jumps to the end value (the start one after an even number of yoyo legs) and completes.
        internal void Complete()
        {
            if (!started)
                Start();
            killed = true;
            Set(loopType == LoopType.Yoyo && loops > 0 && loops % 2 == 0 ? 0f : 1f);
            onComplete?.Invoke();
        }

        void Start()
        {
            started = true;
            TakeStartValue();
            onStart?.Invoke();
        }

        void Set(float progress) => Apply(EaseCurve(ease, progress));

        static float EaseCurve(Ease ease, float p)
        {
            switch (ease)
            {
                case Ease.InQuad:
                    return p * p;
                case Ease.InOutQuad:
                    return p < 0.5f ? 2f * p * p : 1f - 2f * (1f - p) * (1f - p);
                case Ease.OutCubic:
                    return 1f - (1f - p) * (1f - p) * (1f - p);
                case Ease.OutBack:
                    float q = p - 1f;
                    return q * q * (2.70158f * q + 1.70158f) + 1f;
                case Ease.OutExpo:
                    return p >= 1f ? 1f : 1f - MathF.Pow(2f, -10f * p);
                default:
                    return 1f - (1f - p) * (1f - p);
            }
        }
    }

    public static class DOTween
    {
        static List<Tween> tweens = new List<Tween>();
        static GameObject manager;

        // Kills the target's tweens; with complete, each first jumps to its end and completes.
        public static void Kill(object target, bool complete = false)
        {
            // DOTween's Kill returns how many tweens it killed; this stub's returns nothing.
            foreach (Tween tween in tweens.ToArray())
            {
                if (tween.killed || !ReferenceEquals(tween.target, target))
                    continue;
                if (complete)
                    tween.Complete();
                else
                    tween.killed = true;
            }
            tweens.RemoveAll(tween => tween.killed);
        }

        internal static void Add(Tween tween)
        {
            if (manager == null)
            {
                manager = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(manager);
                manager.AddComponent<DOTweenComponent>();
            }
            tweens.Add(tween);
        }

        internal static void Update(float time)
        {
            foreach (Tween tween in tweens.ToArray())
            {
                if (!tween.killed)
                    tween.Step(time);
            }
            tweens.RemoveAll(tween => tween.killed);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.ease = ease;
            return tween;
        }

        public static T SetDelay<T>(this T tween, float delay) where T : Tween
        {
            tween.delay = delay;
            return tween;
        }

        public static T SetLoops<T>(this T tween, int loops, LoopType loopType) where T : Tween
        {
            tween.loops = loops == 0 ? 1 : loops;
            tween.loopType = loopType;
            return tween;
        }

        public static T OnStart<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.onStart = action;
            return tween;
        }

        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// snapping is ignored in this stub, while DOTween rounds the tweened values to whole
        /// numbers when it is true.
        /// </summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            VectorTween(target, () => target.position, value => target.position = value, endValue, duration);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration) =>
            VectorTween(target, () => target.localScale, value => target.localScale = value, endValue, duration);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration) =>
            VectorTween(target, () => target.localPosition, value =>
            {
                Vector3 position = target.localPosition;
                position.x = value.x;
                target.localPosition = position;
            }, new Vector3(endValue, 0f, 0f), duration);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration) =>
            VectorTween(target, () => target.localPosition, value =>
            {
                Vector3 position = target.localPosition;
                position.y = value.y;
                target.localPosition = position;
            }, new Vector3(0f, endValue, 0f), duration);

        // Tweens the alpha of the image's color only.
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Image target, float endValue, float duration) =>
            new TweenerCore<Color, Color, ColorOptions>(target, () => target.color, value =>
            {
                Color color = target.color;
                color.a = value.a;
                target.color = color;
            }, new Color(0f, 0f, 0f, endValue), duration, (from, to, t) => new Color(0f, 0f, 0f, from.a + (to.a - from.a) * t));

        static TweenerCore<Vector3, Vector3, VectorOptions> VectorTween(Transform target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration) =>
            new TweenerCore<Vector3, Vector3, VectorOptions>(target, getter, setter, endValue, duration, (from, to, t) => from + (to - from) * t);
    }
}

namespace DG.Tweening.Core
{
    // A tween of a T1 value read and written through getter and setter, from its value at start to
    // endValue.
    public class TweenerCore<T1, T2, TPlugOptions> : Tween where TPlugOptions : struct
    {
        readonly Func<T1> getter;
        readonly Action<T1> setter;
        readonly T2 endValue;
        readonly Func<T1, T2, float, T1> interpolate;
        T1 startValue;

        internal TweenerCore(object target, Func<T1> getter, Action<T1> setter, T2 endValue, float duration, Func<T1, T2, float, T1> interpolate)
            : base(target, duration)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.interpolate = interpolate;
        }

        internal override void TakeStartValue() => startValue = getter();

        internal override void Apply(float easedProgress) => setter(interpolate(startValue, endValue, easedProgress));
    }

    // The hidden manager's behaviour: advances every tween each frame.
    internal class DOTweenComponent : MonoBehaviour
    {
        void Update() => DOTween.Update(Time.deltaTime);
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct VectorOptions { }

    public struct ColorOptions { }
}
