// Stand-in for the tween library (DG.Tweening): DOMove, DOScale and DORotate move the value from
// where it is to the end over the given time, one step each frame.
using System;
using System.Collections.Generic;
using EngineStandIn;
using UnityEngine;

namespace DG.Tweening
{
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public class Tween
    {
        internal Transform target;
        internal float duration, elapsed;
        internal Action<float> apply;
        public bool IsComplete() => elapsed >= duration;
    }

    public class Tweener : Tween { }

    public static class ShortcutExtensions
    {
        static readonly List<Tween> running = new List<Tween>();

        static ShortcutExtensions()
        {
            Host.FrameUpdate += Update;
            Host.Resetting += running.Clear;
        }

        static void Update()
        {
            foreach (Tween t in running.ToArray())
            {
                if (t.target == null) { running.Remove(t); continue; }
                t.elapsed += Time.deltaTime;
                // Progress is linear, where DOTween's default ease is OutQuad.
                t.apply(t.duration <= 0 ? 1f : Math.Min(1f, t.elapsed / t.duration));
                if (t.IsComplete()) running.Remove(t);
            }
        }

        static Tweener Start(Transform target, float duration, Func<Action<float>> setup)
        {
            var t = new Tweener { target = target, duration = duration, apply = setup() };
            running.Add(t);
            return t;
        }

        /// <summary>
        /// The snapping argument is ignored, where DOTween rounds the position to whole values when
        /// it is true.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            Start(target, duration, () => { Vector3 from = target.position; return k => target.position = Vector3.LerpUnclamped(from, endValue, k); });

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            Start(target, duration, () => { Vector3 from = target.localScale; return k => target.localScale = Vector3.LerpUnclamped(from, endValue, k); });

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Start(target, duration, () =>
            {
                Vector3 from = target.eulerAngles, delta = endValue - from;
                if (mode == RotateMode.Fast) delta = new Vector3(Shortest(delta.x), Shortest(delta.y), Shortest(delta.z));
                return k => target.eulerAngles = from + delta * k;
            });

        static float Shortest(float d)
        {
            d %= 360f;
            return d > 180f ? d - 360f : d < -180f ? d + 360f : d;
        }
    }
}
