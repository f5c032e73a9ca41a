// Stand-in for the framework's entity/component system (Mirage.Unity.Entity).
using System;
using System.Collections.Generic;
using Mirage.Msg;

namespace Mirage.Unity.Entity
{
    public interface IGameCom
    {
        void OnInit(GameEntity entity);
        void OnDestroy();
    }

    public class GameEntity
    {
        private static readonly Dictionary<string, GameEntity> named = new Dictionary<string, GameEntity>();
        private readonly List<IGameCom> coms = new List<IGameCom>();
        private readonly Dictionary<string, List<Action<MsgData>>> listeners = new Dictionary<string, List<Action<MsgData>>>();
        private bool destroyed;

        private readonly string name;
        public IGameCom MainCom { get; private set; }

        public GameEntity() : this(null)
        {
        }

        public GameEntity(string name)
        {
            this.name = name;
            if (name != null)
            {
                named[name] = this;
            }
        }

        public static GameEntity Get(string name)
        {
            return named.TryGetValue(name, out GameEntity e) ? e : null;
        }

        public IGameCom NewCom(Type type)
        {
            IGameCom com = (IGameCom)Activator.CreateInstance(type, true);
            coms.Add(com);
            if (MainCom == null)
            {
                MainCom = com;
            }
            com.OnInit(this);
            return com;
        }

        public IGameCom GetCom(Type type)
        {
            return coms.Find(type.IsInstanceOfType);
        }

        public IGameCom GetOrNewCom(Type type)
        {
            return GetCom(type) ?? NewCom(type);
        }

        public void AddListener(string name, Action<MsgData> handler)
        {
            if (!listeners.TryGetValue(name, out List<Action<MsgData>> list))
            {
                listeners[name] = list = new List<Action<MsgData>>();
            }
            list.Add(handler);
        }

        public void RemoveListener(string name, Action<MsgData> handler)
        {
            if (listeners.TryGetValue(name, out List<Action<MsgData>> list))
            {
                list.Remove(handler);
            }
        }

        public void SendMsg(string name)
        {
            SendMsg(new MsgData(name));
        }

        public void SendMsg(MsgData msg)
        {
            if (!listeners.TryGetValue(msg.Name, out List<Action<MsgData>> list))
            {
                return;
            }
            foreach (Action<MsgData> handler in list.ToArray())
            {
                // A handler removed by an earlier one (or by a Destroy) is skipped.
                if (list.Contains(handler))
                {
                    handler(msg);
                }
            }
        }

        public void Destroy()
        {
            if (destroyed)
            {
                return;
            }
            destroyed = true;
            if (name != null && Get(name) == this)
            {
                named.Remove(name);
            }
            foreach (IGameCom com in coms.ToArray())
            {
                com.OnDestroy();
            }
            coms.Clear();
            foreach (List<Action<MsgData>> list in listeners.Values)
            {
                list.Clear();
            }
            listeners.Clear();
        }
    }
}
