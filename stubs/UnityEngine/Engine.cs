// Stand-in for the Unity engine: the frame loop, time, screen, application and asset loading.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private static readonly List<Func<bool>> updaters = new List<Func<bool>>();

        public static void Add(Func<bool> updater)
        {
            updaters.Add(updater);
        }

        public static bool Step(float dt)
        {
            Time.deltaTime = dt;
            Time.time += dt;
            Time.frameCount++;
            bool busy = SceneManager.LoadPending();
            foreach (Func<bool> updater in updaters.ToArray())
            {
                busy |= updater();
            }
            MonoBehaviour.UpdateAll();
            return busy || SceneManager.pending != null;
        }
    }

    public static class Time
    {
        public static float time;
        public static float deltaTime;
        public static int frameCount;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1080 by 1920 here; in Unity these are read-only properties that give the actual
        /// screen or window size.
        /// </summary>
        public static int width = 1080;
        public static int height = 1920;
    }

    public enum SystemLanguage
    {
        Chinese,
        English,
        Japanese,
        Korean
    }

    public static class Application
    {
        public static SystemLanguage systemLanguage
        {
            get
            {
                // Maps the current UI culture to one of four values, so any language but Japanese,
                // Korean or Chinese gives English; Unity's enum covers many more languages.
                switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
                {
                    case "ja":
                        return SystemLanguage.Japanese;
                    case "ko":
                        return SystemLanguage.Korean;
                    case "zh":
                        return SystemLanguage.Chinese;
                    default:
                        return SystemLanguage.English;
                }
            }
        }

        public static string persistentDataPath
        {
            get
            {
                // Taken from env TML_DATA, else from a .tml_data folder in the user profile, and
                // the folder is created on each read; Unity gives a fixed app folder for each
                // platform.
                string path = Environment.GetEnvironmentVariable("TML_DATA");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".tml_data");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }

    public static class Resources
    {
        public static Object Load(string path, Type type)
        {
            string dir = Path.Combine("Assets/Resources", Path.GetDirectoryName(path));
            if (!Directory.Exists(dir))
            {
                return null;
            }
            string file = Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path));
            return file == null ? null : Make(Path.GetFileName(path), File.ReadAllBytes(file), type);
        }

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Make(string name, byte[] data, Type type)
        {
            Object obj;
            // Only TextAsset, GameObject, AudioClip and Sprite are built here, and clips and
            // sprites come out empty; any other type gives null, where Unity would load the asset.
            if (type == typeof(TextAsset))
            {
                obj = new TextAsset { bytes = data };
            }
            else if (type == typeof(GameObject))
            {
                obj = Prefab(new TextAsset { bytes = data }.text);
            }
            else if (type == typeof(AudioClip) || type == typeof(Sprite))
            {
                obj = (Object)Activator.CreateInstance(type);
            }
            else
            {
                return null;
            }
            obj.name = name;
            return obj;
        }

        private static GameObject Prefab(string text)
        {
            GameObject root = null;
            List<Transform> path = new List<Transform>();
            foreach (string line in text.Split('\n'))
            {
                string[] parts = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0)
                {
                    continue;
                }
                int depth = (line.Length - line.TrimStart().Length) / 2;
                GameObject go = new GameObject(parts[0]);
                foreach (string part in parts.Skip(1))
                {
                    string[] kv = part.Split('=');
                    if (kv[0] == "Image")
                    {
                        go.AddComponent<UI.Image>().sprite = new Sprite { name = kv[1] };
                    }
                    else if (kv[0] == "ParticleSystem")
                    {
                        go.AddComponent<ParticleSystem>();
                    }
                }
                path.RemoveRange(depth, path.Count - depth);
                if (depth > 0)
                {
                    go.transform.parent = path[depth - 1];
                    path[depth - 1].children.Add(go.transform);
                }
                else
                {
                    root = go;
                }
                path.Add(go.transform);
            }
            return root;
        }
    }

    public class AssetBundle : Object
    {
        private static readonly List<AssetBundle> loaded = new List<AssetBundle>();
        private readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            AssetBundle bundle = new AssetBundle { name = Path.GetFileNameWithoutExtension(path) };
            using (ZipArchive zip = ZipFile.OpenRead(path))
            {
                foreach (ZipArchiveEntry entry in zip.Entries.Where(e => e.Name != ""))
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        entry.Open().CopyTo(ms);
                        bundle.entries[Path.GetFileNameWithoutExtension(entry.Name)] = ms.ToArray();
                    }
                }
            }
            loaded.Add(bundle);
            return bundle;
        }

        public static void UnloadAllAssetBundles(bool unloadAllObjects)
        {
            // unloadAllObjects is ignored here; in Unity, true also destroys the objects already
            // loaded from the bundles.
            foreach (AssetBundle bundle in loaded)
            {
                bundle.entries.Clear();
            }
            loaded.Clear();
        }

        public bool Contains(string assetName) => entries.ContainsKey(assetName);

        public Object LoadAsset(string assetName, Type type) =>
            entries.TryGetValue(assetName, out byte[] data) ? Resources.Make(assetName, data, type) : null;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        internal static string pending;
        private static Scene active;

        public static event Action<Scene, Scene> activeSceneChanged;

        public static void LoadScene(string sceneName)
        {
            pending = sceneName;
        }

        internal static bool LoadPending()
        {
            if (pending == null)
            {
                return false;
            }
            Scene src = active;
            active = new Scene { name = pending };
            pending = null;
            activeSceneChanged?.Invoke(src, active);
            return true;
        }
    }
}
