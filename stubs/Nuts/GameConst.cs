// Stand-in for the game library's settings and shared services (Nuts.ELNEVAN.Game.GameConst).
using System;
using Mirage.Sys;
using Mirage.Unity.InputEvent;
using Mirage.Unity.Res;
using SimpleJSON;
using UnityEngine;

namespace Nuts.ELNEVAN.Game
{
    public class GameVer
    {
        public string Name;
        public string Resource;
        public string GameID;
        public string Version;
        public string BuildVersion;
        public bool IsRelease;
    }

    // Values from Assets/Resources/settings.json; env TML_SERVER replaces scheme, host and port of both URLs.
    public static class GameConst
    {
        private static readonly string serverUrl;
        private static readonly string resUrl;

        public static ResManager Res;
        public static InputEventManager IEM;
        public static readonly GameVer Ver = new GameVer();

        static GameConst()
        {
            TextAsset settings = Resources.Load("settings", typeof(TextAsset)) as TextAsset;
            if (settings == null)
            {
                Log.Error("Cannot find Assets/Resources/settings.json");
                return;
            }
            JSONNode json = JSON.Parse(settings.text);
            Ver.Name = json["Name"].Value;
            Ver.Resource = json["Resource"].Value;
            Ver.GameID = json["GameID"].Value;
            Ver.Version = json["Version"].Value;
            Ver.BuildVersion = json["BuildVersion"].Value;
            Ver.IsRelease = json["IsRelease"].AsBool;
            serverUrl = json["ServerURL"].Value;
            resUrl = json["ResURL"].Value;
        }

        public static string ServerURL => Rebase(serverUrl);
        public static string ResURL => Rebase(resUrl);

        private static string Rebase(string url)
        {
            string server = Environment.GetEnvironmentVariable("TML_SERVER");
            if (string.IsNullOrEmpty(server) || string.IsNullOrEmpty(url))
            {
                return url;
            }
            Uri baseUri = new Uri(server);
            return new UriBuilder(url) { Scheme = baseUri.Scheme, Host = baseUri.Host, Port = baseUri.Port }.Uri.ToString();
        }
    }
}
