// Stand-in for the FairyGUI UI toolkit: UI packages read from a plain XML description.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using UnityEngine;

namespace FairyGUI
{
    // <package name="P"> holds items; each element is an object (tag = type), its attributes set properties,
    // its elements are children or <transition name time>; src="item" first builds that item's attributes and children.
    public class UIPackage
    {
        private static readonly Dictionary<string, UIPackage> packages = new Dictionary<string, UIPackage>();
        private readonly Dictionary<string, XElement> items = new Dictionary<string, XElement>();
        private string name;

        /// <summary>
        /// Reads assetPath plus .xml from disk; FairyGUI instead loads the binary package
        /// description assetPath_fui, through Resources by default.
        /// </summary>
        public static UIPackage AddPackage(string assetPath) => Add(File.ReadAllText(assetPath + ".xml"));

        public static UIPackage AddPackage(AssetBundle bundle) =>
            Add(((TextAsset)bundle.LoadAsset("TripleMatchingLegendUI", typeof(TextAsset))).text);

        private static UIPackage Add(string xml)
        {
            XElement root = XElement.Parse(xml);
            UIPackage pkg = new UIPackage { name = (string)root.Attribute("name") };
            foreach (XElement item in root.Elements())
            {
                pkg.items[(string)item.Attribute("name")] = item;
            }
            packages[pkg.name] = pkg;
            return pkg;
        }

        public static string GetItemURL(string pkgName, string resName) => "ui://" + pkgName + "/" + resName;

        public static GObject CreateObject(string pkgName, string resName)
        {
            if (packages.TryGetValue(pkgName, out UIPackage pkg) && pkg.items.TryGetValue(resName, out XElement item))
            {
                return pkg.Build(item);
            }
            Console.Error.WriteLine("[ui] no item " + resName + " in package " + pkgName);
            return null;
        }

        internal static GObject CreateFromURL(string url)
        {
            string[] parts = url.Substring(5).Split('/');
            return CreateObject(parts[0], parts[1]);
        }

        private GObject Build(XElement element)
        {
            List<XElement> chain = new List<XElement>();
            for (XElement e = element; e != null; e = e.Attribute("src") == null ? null : items[(string)e.Attribute("src")])
            {
                chain.Insert(0, e);
            }
            GObject obj = New(element.Name.LocalName);
            foreach (XElement e in chain)
            {
                foreach (XElement child in e.Elements())
                {
                    if (child.Name.LocalName == "transition")
                    {
                        obj.asCom.transitions.Add(new Transition((string)child.Attribute("name"), (float)child.Attribute("time")));
                    }
                    else
                    {
                        obj.asCom.AddChild(Build(child));
                    }
                }
            }
            foreach (XElement e in chain)
            {
                foreach (XAttribute a in e.Attributes())
                {
                    Set(obj, a.Name.LocalName, a.Value);
                }
            }
            return obj;
        }

        private static GObject New(string type)
        {
            switch (type)
            {
                case "com": return new GComponent();
                case "button": return new GButton();
                case "label": return new GLabel();
                case "list": return new GList();
                case "loader": return new GLoader();
                case "text": return new GTextField();
                case "input": return new GTextInput();
                case "progress": return new GProgressBar();
                case "image": return new GImage();
                case "graph": return new GGraph();
                default: throw new FormatException("unknown UI object type " + type);
            }
        }

        private void Set(GObject obj, string key, string value)
        {
            float f = float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : 0;
            switch (key)
            {
                case "name": obj.name = value; break;
                case "src": break;
                case "x": obj.x = f; break;
                case "y": obj.y = f; break;
                case "w": obj.width = f; break;
                case "h": obj.height = f; break;
                case "visible": obj.visible = value == "true"; break;
                case "touchable": obj.touchable = value == "true"; break;
                case "text": obj.text = value; break;
                case "icon": obj.icon = GetItemURL(name, value); break;
                case "value": obj.asProgress.value = f; break;
                case "max": obj.asProgress.max = f; break;
                case "item": obj.asList.defaultItem = GetItemURL(name, value); break;
                case "cols": obj.asList.columns = (int)f; break;
                case "gap": obj.asList.lineGap = obj.asList.columnGap = (int)f; break;
                default: throw new FormatException("unknown UI attribute " + key);
            }
        }
    }
}
