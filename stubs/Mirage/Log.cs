// Stand-in for the framework's log and message types (Mirage.Sys, Mirage.Msg).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Mirage.Sys
{
    public static class Log
    {
        public static void Debug(object message)
        {
            Console.WriteLine("[debug] " + message);
        }

        public static void Error(object message)
        {
            Console.WriteLine("[error] " + message);
        }
    }
}

namespace Mirage.Msg
{
    public class MsgData
    {
        private readonly Dictionary<string, object> data = new Dictionary<string, object>();

        public string Name { get; }

        public MsgData(string name)
        {
            Name = name;
        }

        public MsgData SetData(string key, object value)
        {
            data[key] = value;
            return this;
        }

        public int GetInt(string key)
        {
            if (!data.TryGetValue(key, out object v) || v == null)
            {
                return 0;
            }
            return Convert.ToInt32(v, CultureInfo.InvariantCulture);
        }

        public string GetString(string key)
        {
            return data.TryGetValue(key, out object v) ? Convert.ToString(v, CultureInfo.InvariantCulture) : null;
        }
    }
}
