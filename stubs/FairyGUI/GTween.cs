// Stand-in for the FairyGUI UI toolkit: tweens, paths and transitions, advanced on engine frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI
{
    public enum EaseType
    {
        Linear,
        QuadInOut
    }

    /// <summary>
    /// Only vec2 is kept; FairyGUI's TweenValue also offers x, y, z, w and a double d.
    /// </summary>
    public class TweenValue
    {
        public Vector2 vec2;
    }

    public static class GTween
    {
        private static readonly List<GTweener> running = new List<GTweener>();

        static GTween()
        {
            EngineLoop.Add(Update);
        }

        public static GTweener To(Vector2 start, Vector2 end, float duration)
        {
            GTweener tweener = new GTweener(start, end, duration);
            running.Add(tweener);
            return tweener;
        }

        // Stops the target's tweens where they are; nothing completes.
        public static void Kill(object target)
        {
            foreach (GTweener tweener in running.FindAll(t => target != null && t.target == target))
            {
                tweener.killed = true;
                running.Remove(tweener);
            }
        }

        private static bool Update()
        {
            foreach (GTweener tweener in running.ToArray())
            {
                if (!tweener.killed && tweener.Step(Time.deltaTime) && !tweener.killed)
                {
                    tweener.killed = true;
                    running.Remove(tweener);
                    tweener.complete?.Invoke();
                }
            }
            return running.Count > 0;
        }
    }

    public class GTweener
    {
        internal object target;
        internal bool killed;
        internal Action complete;
        private readonly Vector2 start, end;
        private readonly float duration;
        private float delay, elapsed;
        /// <summary>
        /// Left unset, the ease stays Linear here, while FairyGUI's tweeners start with QuadOut.
        /// </summary>
        private EaseType ease;
        private GPath path;
        private Action<GTweener> update;
        private Action<Vector2> setter;

        // The tween's current value.
        public readonly TweenValue value = new TweenValue();

        internal GTweener(Vector2 start, Vector2 end, float duration)
        {
            this.start = start;
            this.end = end;
            this.duration = duration;
            value.vec2 = start;
        }

        public GTweener SetTarget(object value)
        {
            target = value;
            return this;
        }

        public GTweener SetDelay(float value)
        {
            delay = value;
            return this;
        }

        public GTweener SetEase(EaseType value)
        {
            ease = value;
            return this;
        }

        public GTweener SetPath(GPath value)
        {
            path = value;
            return this;
        }

        public GTweener OnUpdate(Action<GTweener> callback)
        {
            update = callback;
            return this;
        }

        public GTweener OnComplete(Action callback)
        {
            complete = callback;
            return this;
        }

        internal GTweener Bind(Action<Vector2> apply)
        {
            setter = apply;
            return this;
        }

        // Advances by dt; true once finished.
        internal bool Step(float dt)
        {
            elapsed += dt;
            if (elapsed < delay)
            {
                return false;
            }
            float t = duration > 0 ? Mathf.Clamp01((elapsed - delay) / duration) : 1;
            float k = ease == EaseType.QuadInOut ? (t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t)) : t;
            value.vec2 = path != null ? path.GetPointAt(k) : t >= 1 ? end : start + (end - start) * k;
            setter?.Invoke(value.vec2);
            update?.Invoke(this);
            return t >= 1;
        }
    }

    /// <summary>
    /// Only the position is kept, without z; a FairyGUI point made by this constructor is a
    /// Catmull-Rom spline point, so a real path through such points curves where this GPath draws
    /// straight lines.
    /// </summary>
    public struct GPathPoint
    {
        internal Vector2 pos;

        public GPathPoint(Vector3 pos)
        {
            this.pos = pos;
        }
    }

    // Straight segments through the points.
    public class GPath
    {
        private readonly List<Vector2> points = new List<Vector2>();

        public void Clear()
        {
            points.Clear();
        }

        public void Create(params GPathPoint[] pts)
        {
            points.Clear();
            foreach (GPathPoint p in pts)
            {
                points.Add(p.pos);
            }
        }

        internal Vector2 GetPointAt(float t)
        {
            float total = 0;
            for (int i = 1; i < points.Count; i++)
            {
                total += Length(points[i] - points[i - 1]);
            }
            float left = t * total;
            for (int i = 1; i < points.Count; i++)
            {
                float len = Length(points[i] - points[i - 1]);
                if (left <= len && len > 0)
                {
                    return points[i - 1] + (points[i] - points[i - 1]) * (left / len);
                }
                left -= len;
            }
            return points.Count > 0 ? points[points.Count - 1] : Vector2.zero;
        }

        private static float Length(Vector2 v) => (float)Math.Sqrt(v.x * v.x + v.y * v.y);
    }

    // A timed animation of a component; Play's callback runs once its time has passed.
    public class Transition
    {
        internal readonly string name;
        private readonly float duration;

        internal Transition(string name, float duration)
        {
            this.name = name;
            this.duration = duration;
        }

        public void Play()
        {
            Play(null);
        }

        public void Play(Action onComplete)
        {
            Stop();
            GTween.To(Vector2.zero, Vector2.one, duration).SetTarget(this).OnComplete(onComplete);
        }

        /// <summary>
        /// Plays forward here, the same as Play(); FairyGUI's PlayReverse runs the transition from
        /// its end back to its start.
        /// </summary>
        public void PlayReverse()
        {
            Play(null);
        }

        public void Stop()
        {
            GTween.Kill(this);
        }
    }
}
