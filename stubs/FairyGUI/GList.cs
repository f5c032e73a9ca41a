// Stand-in for the FairyGUI UI toolkit: lists of items made from a default item.
using System;

namespace FairyGUI
{
    public class GList : GComponent
    {
        public Action<int, GObject> itemRenderer;
        public readonly EventListener onClickItem = new EventListener();
        public int lineGap, columnGap;
        internal string defaultItem;
        internal int columns = 1;
        private bool isVirtual;
        private int count, first;

        public int numItems
        {
            get => count;
            set
            {
                count = value;
                Refresh();
            }
        }

        // A virtual list holds items only for the rows that fit its height, starting at item `first`.
        public void SetVirtual()
        {
            isVirtual = true;
        }

        public void ScrollToView(int index, bool ani = false)
        {
            if (index < 0 || index >= count)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }
            int page = Page();
            // Nothing scrolls here: a non-virtual list stays as it is, and a virtual one only
            // rerenders from a new first item, whereas FairyGUI scrolls its scroll pane to bring
            // the item into view.
            if (isVirtual && (index < first || index >= first + page))
            {
                first = index < first ? index - index % columns : (index / columns + 1) * columns - page;
                Refresh();
            }
        }

        private int Page()
        {
            if (!isVirtual || count == 0)
            {
                return count;
            }
            GObject sample = children.Count > 0 ? children[0] : UIPackage.CreateFromURL(defaultItem);
            return Math.Max(1, (int)((height + lineGap) / (sample.height + lineGap))) * columns;
        }

        private void Refresh()
        {
            int page = Page();
            first = Math.Max(0, Math.Min(first, count - page));
            int shown = Math.Min(page, count - first);
            while (children.Count < shown)
            {
                AddChild(UIPackage.CreateFromURL(defaultItem));
            }
            while (children.Count > shown)
            {
                children[children.Count - 1].Dispose();
            }
            for (int i = 0; i < shown; i++)
            {
                GObject item = children[i];
                item.SetXY(i % columns * (item.width + columnGap), i / columns * (item.height + lineGap));
                itemRenderer?.Invoke(first + i, item);
            }
        }
    }
}
