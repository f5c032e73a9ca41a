// Stand-in for the Unity engine: objects, components and the assets they hold.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Here only a GameObject can be cloned; the copy keeps its name and no component field
        /// except an Image sprite. Unity clones any Object with its fields and appends (Clone) to
        /// the name.
        /// </summary>
        public static Object Instantiate(Object original) => ((GameObject)original).Clone(null);

        /// <summary>
        /// Does nothing here; Unity keeps the object alive through scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        /// <summary>
        /// Here this only drops MonoBehaviours from the update list and leaves the GameObject in
        /// the tree; Unity removes the object itself.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is MonoBehaviour mb)
            {
                MonoBehaviour.live.Remove(mb);
            }
            else if (obj is GameObject go)
            {
                foreach (Component c in go.components)
                {
                    Destroy(c);
                }
            }
        }

        public override string ToString() => name;
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public Transform transform { get; }

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = (Transform)AddComponent(typeof(Transform));
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            c.name = name;
            components.Add(c);
            if (c is MonoBehaviour mb)
            {
                MonoBehaviour.live.Add(mb);
            }
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);

        public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));

        internal GameObject Clone(Transform parent)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = parent;
            parent?.children.Add(go.transform);
            foreach (Component c in components)
            {
                if (c is Transform)
                {
                    continue;
                }
                Component copy = go.AddComponent(c.GetType());
                if (c is UI.Image image)
                {
                    ((UI.Image)copy).sprite = image.sprite;
                }
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Clone(go.transform);
            }
            return go;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public Component GetComponent(Type type) => gameObject.GetComponent(type);
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        internal static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();

        protected virtual void Update()
        {
        }

        internal static void UpdateAll()
        {
            foreach (MonoBehaviour mb in live.ToArray())
            {
                mb.Update();
            }
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Transform parent { get; internal set; }

        /// <summary>
        /// Matches only a direct child with the exact name here; Unity also follows slash-separated
        /// paths.
        /// </summary>
        public Transform Find(string n) => children.Find(t => t.gameObject.name == n);
    }

    public class AudioListener : Behaviour
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        public bool mute;

        public void Play()
        {
            if (clip != null && !mute)
            {
                Console.WriteLine($"[audio] music {clip.name} {volume}");
            }
        }

        public void Stop()
        {
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1)
        {
            if (clip != null && !mute)
            {
                Console.WriteLine($"[audio] sound {clip.name}");
            }
        }
    }

    public class Sprite : Object
    {
    }

    public class TextAsset : Object
    {
        public byte[] bytes;
        public string text => new System.IO.StreamReader(new System.IO.MemoryStream(bytes)).ReadToEnd();
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying;

        public void Play()
        {
            isPlaying = true;
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
    }
}
