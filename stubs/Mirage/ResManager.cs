// Stand-in for the framework's asset loading (Mirage.Unity.Res): project folders or asset bundles.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Mirage.Unity.Res
{
    public interface IAssetSource
    {
        Object Load(string name, Type type);
    }

    public class ResManager
    {
        private readonly IAssetSource[] sources;

        public ResManager(params IAssetSource[] sources)
        {
            this.sources = sources;
        }

        public Object Load(string name, Type type)
        {
            foreach (IAssetSource source in sources)
            {
                Object obj = source.Load(name, type);
                if (obj != null)
                {
                    return obj;
                }
            }
            return null;
        }

        public string LoadText(string name)
        {
            return (Load(name, typeof(TextAsset)) as TextAsset)?.text;
        }

        // Reads one entry of a zip archive asset; null when either is missing.
        public string LoadZipText(string zip, string entry)
        {
            TextAsset asset = Load(zip, typeof(TextAsset)) as TextAsset;
            if (asset == null)
            {
                return null;
            }
            using (ZipArchive archive = new ZipArchive(new MemoryStream(asset.bytes), ZipArchiveMode.Read))
            {
                ZipArchiveEntry found = archive.GetEntry(entry);
                if (found == null)
                {
                    return null;
                }
                using (StreamReader reader = new StreamReader(found.Open()))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}

namespace Mirage.Unity.Res.Source
{
    // Files under the folders (searched recursively), found by name without extension; earlier folders win.
    public class DevelopAssetSource : IAssetSource
    {
        private readonly string[] folders;

        public DevelopAssetSource(params string[] folders)
        {
            this.folders = folders;
        }

        public Object Load(string name, Type type)
        {
            foreach (string folder in folders)
            {
                if (!Directory.Exists(folder))
                {
                    continue;
                }
                foreach (string file in Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories))
                {
                    if (Path.GetFileNameWithoutExtension(file) == name && !file.EndsWith(".meta"))
                    {
                        return Resources.Make(name, File.ReadAllBytes(file), type);
                    }
                }
            }
            return null;
        }
    }

    public class AssetBundleSource : IAssetSource
    {
        private readonly Dictionary<string, AssetBundle> bundles = new Dictionary<string, AssetBundle>();

        public void AddAssetBundle(string name, AssetBundle bundle)
        {
            if (bundle != null)
            {
                bundles[name] = bundle;
            }
        }

        public Object Load(string name, Type type)
        {
            foreach (AssetBundle bundle in bundles.Values)
            {
                if (bundle.Contains(name))
                {
                    return bundle.LoadAsset(name, type);
                }
            }
            return null;
        }
    }
}
