// Stand-in for the framework's client storage, time and input helpers (Mirage.Unity.Utils, Mirage.Utils, Mirage.Unity.InputEvent).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Mirage.Unity.Utils
{
    // Each "file" is a text file of key=value lines in the client data folder.
    public static class ClientUtils
    {
        public static string CientDataPath(string name)
        {
            return Path.Combine(Application.persistentDataPath, name);
        }

        public static string GetString(string file, string key)
        {
            return Read(file).TryGetValue(key, out string value) ? value : null;
        }

        public static void SetString(string file, string key, string value)
        {
            Dictionary<string, string> values = Read(file);
            values[key] = value;
            File.WriteAllLines(CientDataPath(file), values.Select(kv => kv.Key + "=" + kv.Value));
        }

        private static Dictionary<string, string> Read(string file)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            string path = CientDataPath(file);
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0)
                    {
                        values[line.Substring(0, eq)] = line.Substring(eq + 1);
                    }
                }
            }
            return values;
        }
    }
}

namespace Mirage.Utils
{
    public static class TimeUtils
    {
        // Unix time in seconds.
        public static int GetTimeStamp()
        {
            return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }
    }
}

namespace Mirage.Unity.InputEvent
{
    public class InputEventManager
    {
    }
}
