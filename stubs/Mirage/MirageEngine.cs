// Stand-in for the framework's core loop services (Mirage.Unity.Core): platform, game time, delayed calls, ObjectBus.
using System;
using System.Collections.Generic;
using System.Linq;
using Mirage.Sys;
using UnityEngine;

namespace Mirage.Unity.Core
{
    public enum Platform
    {
        WINDOWS,
        ANDROID,
        IOS
    }

    public static class MirageEngine
    {
        private class Delayed
        {
            public float Due;
            public int Frame;
            public Action Action;
        }

        private static readonly List<Delayed> pending = new List<Delayed>();

        public static Action<bool> ON_ACTIVE;

        static MirageEngine()
        {
            EngineLoop.Add(Update);
        }

        public static Platform Platform
        {
            get
            {
                switch ((Environment.GetEnvironmentVariable("TML_PLATFORM") ?? "").ToUpperInvariant())
                {
                    case "ANDROID":
                        return Platform.ANDROID;
                    case "IOS":
                        return Platform.IOS;
                    default:
                        return Platform.WINDOWS;
                }
            }
        }

        public static float TotalTime => Time.time;

        public static void DelayInvoke(float seconds, Action action)
        {
            pending.Add(new Delayed { Due = Time.time + seconds, Frame = Time.frameCount, Action = action });
        }

        private static bool Update()
        {
            // Only calls made before this frame and due by now; in due order, then in call order.
            List<Delayed> ready = pending.Where(d => d.Frame < Time.frameCount && d.Due <= Time.time + 1e-4f).OrderBy(d => d.Due).ToList();
            foreach (Delayed d in ready)
            {
                pending.Remove(d);
            }
            foreach (Delayed d in ready)
            {
                Run(d.Action);
            }
            return pending.Count > 0;
        }

        internal static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }
    }

    public interface IOnFrame
    {
        float OnFrame();
    }

    public static class ObjectBus
    {
        private class Entry
        {
            public IOnFrame Target;
            public float Next;
            public int Frame;
        }

        private static readonly List<Entry> entries = new List<Entry>();

        static ObjectBus()
        {
            EngineLoop.Add(Update);
        }

        public static void Add(IOnFrame target)
        {
            if (!entries.Exists(e => e.Target == target))
            {
                entries.Add(new Entry { Target = target, Next = Time.time, Frame = Time.frameCount });
            }
        }

        public static void Remove(IOnFrame target)
        {
            entries.RemoveAll(e => e.Target == target);
        }

        private static bool Update()
        {
            foreach (Entry e in entries.ToArray())
            {
                if (!entries.Contains(e) || e.Frame >= Time.frameCount || e.Next > Time.time + 1e-4f)
                {
                    continue;
                }
                float wait = 0;
                MirageEngine.Run(() => wait = e.Target.OnFrame());
                // OnFrame's answer is the time until the next call; keep the cadence, never run twice a frame.
                e.Next = Math.Max(e.Next + Math.Max(wait, 0), Time.time);
            }
            return false;
        }
    }
}
