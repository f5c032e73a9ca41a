// Stand-in for the game library's server client and web helper (Nuts.ELNEVAN.Game.GameServer, Nuts.ELNEVAN.WebUtils).
using System;
using System.Collections.Generic;
using System.Globalization;
using Mirage.Nets.Http;
using SimpleJSON;

namespace Nuts.ELNEVAN.Game
{
    public class GameServer
    {
        private readonly string url;
        private string uuid;

        public GameServer(string url, string key)
        {
            this.url = url;
        }

        // Keeps the given uuid, or else the one the answer brings, for every later request.
        public void Init(string act, string uuid, Action<string> cb)
        {
            this.uuid = uuid;
            Dictionary<string, string> form = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(uuid))
            {
                form["uuid"] = uuid;
            }
            HttpUtils.Post(url + act, form, text =>
            {
                if (string.IsNullOrEmpty(this.uuid) && !string.IsNullOrEmpty(text))
                {
                    try
                    {
                        string got = JSON.Parse(text)?["uuid"].Value;
                        if (!string.IsNullOrEmpty(got))
                        {
                            this.uuid = got;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                cb?.Invoke(text);
            });
        }

        // POSTs the key/value pairs plus "uuid" to url + act; the answer body (null on failure) goes to cb on a later frame.
        public void Request(string act, Action<string> cb, params object[] keyValuePairs)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            for (int i = 0; i + 1 < keyValuePairs.Length; i += 2)
            {
                form[Convert.ToString(keyValuePairs[i], CultureInfo.InvariantCulture)] = Convert.ToString(keyValuePairs[i + 1], CultureInfo.InvariantCulture);
            }
            form["uuid"] = uuid ?? "";
            HttpUtils.Post(url + act, form, cb);
        }
    }
}

namespace Nuts.ELNEVAN
{
    public static class WebUtils
    {
        public static void GetText(string url, Action<string> cb)
        {
            HttpUtils.GetText(url, cb);
        }
    }
}
