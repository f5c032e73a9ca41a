// Stand-in for the engine host: starts the game through ScriptMain, runs its scenes and frames, and takes a player's commands.
using System;
using System.Globalization;
using ELNEVAN.TripleMatchingLegend;
using FairyGUI;
using Mirage.Unity.Core;
using Nuts.ELNEVAN.Game;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    public class Player
    {
        public const float Frame = 1f / 30;

        private GameObject scene;
        private GObject toast;

        public Player()
        {
            SceneManager.activeSceneChanged += OnSceneChanged;
        }

        public static void Main()
        {
            Player player = new Player();
            player.Start();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                try
                {
                    if (!player.Run(line))
                    {
                        break;
                    }
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                }
            }
        }

        public void Start()
        {
            ScriptMain.OnStartupGame();
            SceneManager.LoadScene("InitScene");
            Settle();
        }

        private void OnSceneChanged(Scene src, Scene dest)
        {
            ScriptMain.OnSceneChanged(src, dest);
            if (src.name == "GameScene")
            {
                ScriptMain.OnGameSceneDestroy();
            }
            if (scene != null)
            {
                UnityEngine.Object.Destroy(scene);
            }
            scene = new GameObject(dest.name);
            GameScene gameScene = scene.AddComponent<GameScene>();
            switch (dest.name)
            {
                case "InitScene":
                    ScriptMain.OnInitGame();
                    break;
                case "LoadingScene":
                    ScriptMain.OnLoadingSceneStart(gameScene);
                    break;
                case "GameScene":
                    ScriptMain.OnGameSceneStart(gameScene);
                    break;
            }
        }

        public bool Run(string line)
        {
            string[] parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return true;
            }
            switch (parts[0])
            {
                case "tap":
                    GObject target = parts.Length > 1 ? GRoot.inst.Find(parts[1]) : null;
                    if (target == null)
                    {
                        Console.WriteLine("nothing to tap: " + line);
                        return true;
                    }
                    GRoot.inst.Tap(target);
                    break;
                case "type":
                    GObject input = parts.Length > 1 ? GRoot.inst.Find(parts[1]) : null;
                    if (input == null)
                    {
                        Console.WriteLine("nothing to type in: " + line);
                        return true;
                    }
                    input.asTextInput.text = parts.Length > 2 ? parts[2] : "";
                    break;
                case "wait":
                    Wait(float.Parse(parts[1], CultureInfo.InvariantCulture));
                    break;
                case "pause":
                case "resume":
                    MirageEngine.ON_ACTIVE?.Invoke(parts[0] == "resume");
                    break;
                case "show":
                    Console.Write(GRoot.inst.Dump());
                    return true;
                case "quit":
                    return false;
                default:
                    Console.WriteLine("commands: tap NAME, type NAME TEXT, wait SECONDS, pause, resume, show, quit");
                    return true;
            }
            Settle();
            return true;
        }

        public void Wait(float seconds)
        {
            for (float t = 0; t < seconds; t += Frame)
            {
                EngineLoop.Step(Frame);
            }
        }

        // Messages that scroll by and vanish while the game settles are printed as they appear.
        public void Settle()
        {
            for (int i = 0; i < 60 / Frame && EngineLoop.Step(Frame); i++)
            {
                GObject shown = GRoot.inst.Find("com_txt_scroll");
                if (shown != null && shown != toast)
                {
                    toast = shown;
                    Console.WriteLine("[message] " + shown.asCom.GetChild("txt").text);
                }
            }
        }
    }
}
