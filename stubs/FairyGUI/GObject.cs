// Stand-in for the FairyGUI UI toolkit: the base object, its click events and its tweens.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI
{
    public class GObject
    {
        public string name = "";
        /// <summary>
        /// Setting these only stores the value, whereas FairyGUI's matching properties also update
        /// what is displayed.
        /// </summary>
        public float x, y, width, height, rotation, alpha = 1;
        public bool visible = true, touchable = true, grayed;
        public Vector2 scale = Vector2.one;
        public int sortingOrder;
        public readonly EventListener onClick = new EventListener();

        public GComponent parent { get; internal set; }
        public Vector2 xy { get => new Vector2(x, y); set { x = value.x; y = value.y; } }
        public Vector3 position { get => new Vector3(x, y, 0); set { x = value.x; y = value.y; } }
        public virtual string text { get; set; }
        public virtual string icon { get; set; }

        public GComponent asCom => this as GComponent;
        public GButton asButton => this as GButton;
        public GLabel asLabel => this as GLabel;
        public GList asList => this as GList;
        public GLoader asLoader => this as GLoader;
        public GTextField asTextField => this as GTextField;
        public GTextInput asTextInput => this as GTextInput;
        public GProgressBar asProgress => this as GProgressBar;
        public GImage asImage => this as GImage;
        public GGraph asGraph => this as GGraph;

        public void SetXY(float xv, float yv)
        {
            x = xv;
            y = yv;
        }

        public void SetSize(float wv, float hv)
        {
            width = wv;
            height = hv;
        }

        /// <summary>
        /// The body is empty, so the pivot is ignored; in FairyGUI it sets the point that scaling
        /// and rotation turn about, and with asAnchor also the point placed at x, y.
        /// </summary>
        public void SetPivot(float xv, float yv, bool asAnchor = false)
        {
        }

        public virtual void Dispose()
        {
            parent?.RemoveChild(this);
            GTween.Kill(this);
        }

        public GTweener TweenFade(float end, float duration) =>
            GTween.To(new Vector2(alpha, 0), new Vector2(end, 0), duration).SetTarget(this).Bind(v => alpha = v.x);

        public GTweener TweenMoveY(float end, float duration) =>
            GTween.To(xy, new Vector2(x, end), duration).SetTarget(this).Bind(v => y = v.y);

        public GTweener TweenMove(Vector2 end, float duration) =>
            GTween.To(xy, end, duration).SetTarget(this).Bind(v => xy = v);

        public GTweener TweenScale(Vector2 end, float duration) =>
            GTween.To(scale, end, duration).SetTarget(this).Bind(v => scale = v);

        // What the object shows, for GRoot.Dump: " part part ..." or "".
        internal string Describe()
        {
            List<string> parts = new List<string>();
            switch (this)
            {
                case GTextInput input:
                    parts.Add(Quote(input.text));
                    if (string.IsNullOrEmpty(input.text) && !string.IsNullOrEmpty(input.promptText))
                    {
                        parts.Add("prompt " + Quote(input.promptText));
                    }
                    break;
                case GTextField field when !string.IsNullOrEmpty(field.text):
                    parts.Add(Quote(field.text));
                    break;
                case GLoader loader when loader.url != null || loader.texture?.sprite != null:
                    parts.Add(loader.url != null ? "url=" + Short(loader.url) : "texture=" + loader.texture.sprite.name);
                    break;
                case GProgressBar bar:
                    parts.Add("value=" + Num(bar.value) + "/" + Num(bar.max));
                    break;
                case GButton or GLabel:
                    if (!string.IsNullOrEmpty(text))
                    {
                        parts.Add(Quote(text));
                    }
                    if (!string.IsNullOrEmpty(icon))
                    {
                        parts.Add("icon=" + Short(icon));
                    }
                    if (this is GButton { selected: true })
                    {
                        parts.Add("selected");
                    }
                    break;
            }
            if (grayed)
            {
                parts.Add("grayed");
            }
            if (!touchable)
            {
                parts.Add("untouchable");
            }
            return parts.Count == 0 ? "" : " " + string.Join(" ", parts);
        }

        private static string Quote(string s)
        {
            s = (s ?? "").Replace("\r", "").Replace("\n", "\\n");
            return "\"" + (s.Length > 200 ? s.Substring(0, 200) + "..." : s) + "\"";
        }

        private static string Short(string url) => url.StartsWith("ui://") ? url.Substring(url.LastIndexOf('/') + 1) : url;

        private static string Num(double v) => v.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Carries only data; FairyGUI's EventContext also gives the sender, the event type and input
    /// details.
    /// </summary>
    public class EventContext
    {
        public object data;
    }

    public class EventListener
    {
        private readonly List<Action<EventContext>> callbacks = new List<Action<EventContext>>();

        public void Add(Action callback)
        {
            callbacks.Add(context => callback());
        }

        public void Add(Action<EventContext> callback)
        {
            callbacks.Add(callback);
        }

        internal void Call(object data)
        {
            EventContext context = new EventContext { data = data };
            foreach (Action<EventContext> callback in callbacks.ToArray())
            {
                callback(context);
            }
        }
    }
}
