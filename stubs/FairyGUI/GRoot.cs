// Stand-in for the FairyGUI UI toolkit: the root of the screen, with the input and dump the Player uses.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace FairyGUI
{
    public class GRoot : GComponent
    {
        public static GRoot inst { get; } = new GRoot();

        public GObject touchTarget;
        private bool soundOff;
        private AudioSource audio;

        private GRoot()
        {
            name = "GRoot";
            SetSize(Screen.width, Screen.height);
        }

        // Matching the design width: the root is as wide as the design and as tall as the screen's aspect gives.
        public void SetContentScaleFactor(int designResolutionX, int designResolutionY, UIContentScaler.ScreenMatchMode screenMatchMode)
        {
            SetSize(designResolutionX, designResolutionX * (float)Screen.height / Screen.width);
        }

        public void EnableSound()
        {
            soundOff = false;
        }

        public void DisableSound()
        {
            soundOff = true;
        }

        // The top-most visible, touchable object called `objName`; a dialog root "MenuPage.3" answers to "MenuPage".
        public GObject Find(string objName)
        {
            GObject found = null;
            Find(this, objName, ref found);
            return found;
        }

        // A child that covers all of its parent (a dialog, the dim background) takes the touches of those drawn before it.
        private static void Find(GComponent com, string objName, ref GObject found)
        {
            List<GObject> order = com.drawOrder.ToList();
            int top = order.FindLastIndex(c => c.visible && c.touchable && c.x <= 0 && c.y <= 0 && c.width >= com.width && c.height >= com.height);
            foreach (GObject child in order.Skip(Math.Max(top, 0)))
            {
                if (!child.visible || !child.touchable)
                {
                    continue;
                }
                int dot = child.name.IndexOf('.');
                if (child.name == objName || (dot > 0 && child.name.Substring(0, dot) == objName))
                {
                    found = child;
                }
                if (child is GComponent sub)
                {
                    Find(sub, objName, ref found);
                }
            }
        }

        public void Tap(GObject target)
        {
            touchTarget = target;
            List<GObject> chain = new List<GObject>();
            for (GObject o = target; o != null; o = o.parent)
            {
                chain.Add(o);
            }
            if (!soundOff && UIConfig.buttonSound != null && chain.Exists(o => o is GButton))
            {
                audio ??= new GameObject("UISound").AddComponent<AudioSource>();
                audio.PlayOneShot(UIConfig.buttonSound.nativeClip);
            }
            for (int i = 0; i < chain.Count; i++)
            {
                if (chain[i] is GList list && i > 0)
                {
                    list.onClickItem.Call(chain[i - 1]);
                }
                chain[i].onClick.Call(null);
            }
        }

        public string Dump()
        {
            StringBuilder sb = new StringBuilder();
            foreach (GObject child in drawOrder)
            {
                Dump(child, 0, sb);
            }
            return sb.ToString();
        }

        // A button's plain parts go on its own line in braces; things that show nothing are left out, buttons and inputs never.
        private static void Dump(GObject obj, int depth, StringBuilder sb)
        {
            if (!obj.visible || obj is GGraph)
            {
                return;
            }
            string line = new string(' ', depth * 2) + obj.name + obj.Describe();
            StringBuilder sub = new StringBuilder();
            foreach (GObject child in (obj as GComponent)?.drawOrder ?? new GObject[0])
            {
                if ((obj is GButton || obj is GLabel) && (child.name == "title" || child.name == "icon"))
                {
                    continue;
                }
                if (obj is GButton && !(child is GComponent))
                {
                    string part = child.visible && !(child is GGraph) ? child.Describe() : "";
                    line += part == "" ? "" : " {" + child.name + part + "}";
                    continue;
                }
                Dump(child, depth + 1, sub);
            }
            if (line.Length > depth * 2 + obj.name.Length || sub.Length > 0 || obj is GButton || obj is GTextInput)
            {
                sb.AppendLine(line).Append(sub);
            }
        }
    }
}
