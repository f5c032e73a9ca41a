// Stand-in for the FairyGUI UI toolkit: loaders, text fields, inputs, images, graphs and the wrapped engine assets.
using UnityEngine;

namespace FairyGUI
{
    public class GLoader : GObject
    {
        private string ownUrl;
        private NTexture ownTexture;

        public string url { get => ownUrl; set { ownUrl = value; ownTexture = null; } }
        public NTexture texture { get => ownTexture; set { ownTexture = value; ownUrl = null; } }
        public override string icon { get => url; set => url = value; }
    }

    public class GTextField : GObject
    {
        public int stroke;
    }

    public class GTextInput : GTextField
    {
        public string promptText;
        public bool editable = true;
    }

    public class GImage : GObject
    {
    }

    public class GGraph : GObject
    {
        /// <summary>
        /// The body is empty, so nothing is shown; in FairyGUI it displays the wrapped GameObject
        /// inside the graph.
        /// </summary>
        public void SetNativeObject(GoWrapper obj)
        {
        }
    }

    public class GoWrapper
    {
        public GoWrapper(GameObject go)
        {
        }
    }

    public class NTexture
    {
        internal readonly Sprite sprite;

        public NTexture(Sprite sprite)
        {
            this.sprite = sprite;
        }
    }

    public class NAudioClip
    {
        internal readonly AudioClip nativeClip;

        public NAudioClip(AudioClip audioClip)
        {
            nativeClip = audioClip;
        }
    }

    public static class UIConfig
    {
        public static NAudioClip buttonSound;
    }

    public class UIContentScaler
    {
        public enum ScreenMatchMode
        {
            MatchWidth
        }
    }
}
