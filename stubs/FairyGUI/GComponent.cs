// Stand-in for the FairyGUI UI toolkit: components, buttons, labels and progress bars.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FairyGUI
{
    public class GComponent : GObject
    {
        internal readonly List<GObject> children = new List<GObject>();
        internal readonly List<Transition> transitions = new List<Transition>();
        public bool fairyBatching;

        public int numChildren => children.Count;

        // Children in drawing order: a higher sortingOrder draws later.
        internal IEnumerable<GObject> drawOrder => children.OrderBy(c => c.sortingOrder);

        public GObject AddChild(GObject child) => AddChildAt(child, children.Count);

        public GObject AddChildAt(GObject child, int index)
        {
            child.parent?.RemoveChild(child);
            // An index past the end is clamped to the end here, whereas FairyGUI's AddChildAt
            // throws for an index outside 0 to numChildren.
            children.Insert(System.Math.Min(index, children.Count), child);
            child.parent = this;
            return child;
        }

        internal void RemoveChild(GObject child)
        {
            children.Remove(child);
            child.parent = null;
        }

        public GObject GetChild(string childName) => children.Find(c => c.name == childName);

        public GObject GetChildAt(int index) => children[index];

        public Transition GetTransition(string transName) => transitions.Find(t => t.name == transName);

        public override void Dispose()
        {
            foreach (GObject child in children.ToArray())
            {
                child.Dispose();
            }
            transitions.ForEach(t => t.Stop());
            base.Dispose();
        }

        // A button's or label's title and icon live in its "title" and "icon" children when it has them.
        protected string Read(string part, string own)
        {
            GObject child = GetChild(part);
            return child == null ? own : part == "icon" ? child.icon : child.text;
        }

        protected string Write(string part, string value)
        {
            GObject child = GetChild(part);
            if (child != null && part == "icon")
            {
                child.icon = value;
            }
            else if (child != null)
            {
                child.text = value;
            }
            return value;
        }
    }

    public class GButton : GLabel
    {
        /// <summary>
        /// selected and titleColor are plain fields here; in FairyGUI they change the button's
        /// selected state and the colour of its title.
        /// </summary>
        public bool selected;
        public Color titleColor;
    }

    public class GLabel : GComponent
    {
        private string ownTitle, ownIcon;

        public string title { get => Read("title", ownTitle); set => ownTitle = Write("title", value); }
        public override string text { get => title; set => title = value; }
        public override string icon { get => Read("icon", ownIcon); set => ownIcon = Write("icon", value); }
    }

    public class GProgressBar : GComponent
    {
        public double min, max = 100, value;

        public GTweener TweenValue(double end, float duration)
        {
            GTween.Kill(this);
            return GTween.To(new Vector2((float)value, 0), new Vector2((float)end, 0), duration).SetTarget(this).Bind(v => value = v.x);
        }
    }
}
