using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ELNEVAN.TripleMatchingLegend;
using ELNEVAN.TripleMatchingLegend.Com;
using ELNEVAN.TripleMatchingLegend.Utils;
using FairyGUI;
using GameServer;
using Mirage.Unity.Utils;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TripleMatchingLegend.Tests
{
    // Starts the game as the Player does, against the server stand-in run in this process on a free port.
    internal static class Game
    {
        public static readonly Server Server;
        public static readonly Player.Player Player;
        private static StringWriter output = new StringWriter();

        static Game()
        {
            string root = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "Assets")))
            {
                root = Path.GetDirectoryName(root);
            }
            Directory.SetCurrentDirectory(root);
            Server = new Server(root, 0, 10);
            Server.Start();
            Environment.SetEnvironmentVariable("TML_SERVER", Server.BaseUrl.TrimEnd('/'));
            Player = new Player.Player();
        }

        // A fresh client data folder; `before` runs in it before the start, e.g. to save a uuid, level or language.
        public static void Start(string source = "organic", Action before = null, string data = null)
        {
            Environment.SetEnvironmentVariable("TML_ADS", null);
            Environment.SetEnvironmentVariable("TML_PLATFORM", null);
            Environment.SetEnvironmentVariable("TML_INSTALL_SOURCE", source);
            Environment.SetEnvironmentVariable("TML_DATA", data ?? Directory.CreateTempSubdirectory("tml").FullName);
            before?.Invoke();
            GameServerUtils.ServerData = new ClientData();
            while (GRoot.inst.numChildren > 0)
            {
                GRoot.inst.GetChildAt(0).Dispose();
            }
            UnityEngine.Random.InitState(7);
            output = new StringWriter();
            Console.SetOut(output);
            Player.Start();
        }

        public static string Output => output.ToString();
        public static string Show => GRoot.inst.Dump();
        public static UserCom User => ScriptConst.User;
        public static GameMainCom Main => (GameMainCom)ScriptConst.Game.MainCom;
        public static LevelCom Level => Main.levelCom;
        public static GComponent Page => GRoot.inst.GetChildAt(GRoot.inst.numChildren - 1).asCom.GetChildAt(0).asCom;
        public static PlayerState ServerPlayer => Server.Players[GameServerUtils.ServerData.uuid];

        public static void Run(params string[] commands)
        {
            foreach (string command in commands)
            {
                Player.Run(command);
            }
        }

        public static bool Has(string name) => GRoot.inst.Find(name) != null;

        // A saved player whose server record holds these values; the game goes on after the highest level cleared.
        public static Action Saved(int power, int maxLevel = 0, int freePower = 5, decimal money = 0)
        {
            string uuid = Guid.NewGuid().ToString();
            Server.Players[uuid] = new PlayerState { Uuid = uuid, Power = power, MaxLevel = maxLevel, FreePower = freePower, Money = money };
            return () =>
            {
                ClientUtils.SetString("ELNEVAN_TripleMatchingLegend_ClientID", "uuid", uuid);
                ClientUtils.SetString("ELNEVAN_TripleMatchingLegend_Level", "level", (maxLevel + 1).ToString());
            };
        }

        // The board's tiles that can be tapped now, with their kind.
        public static List<GButton> Cells()
        {
            List<GButton> cells = new List<GButton>();
            for (int t = 1; t <= 5; t++)
            {
                GList list = Page.GetChild("tier" + t).asList;
                for (int i = 0; i < list.numChildren; i++)
                {
                    GObject cell = list.GetChildAt(i);
                    if (cell.visible && cell.touchable)
                    {
                        cells.Add(cell.asButton);
                    }
                }
            }
            return cells;
        }

        // The tiles left on the board, covered or not.
        public static int Tiles() => Enumerable.Range(0, 5).Sum(t => Enumerable.Range(0, (8 - t) * (10 - t)).Count(i => Level.GetVisible(t, i)));

        // The kinds in the tray, slot by slot.
        public static List<string> Tray() => Enumerable.Range(1, 18).Select(i => Page.GetChild("item" + i).asButton)
            .Where(b => b.visible).OrderBy(b => b.sortingOrder).Select(b => b.icon).ToList();

        // Taps tiles, never a third of a kind, until the tray holds seven.
        public static void FillTray()
        {
            while (Tray().Count < 7)
            {
                GButton cell = Cells().First(c => Tray().Count(k => k == c.icon) < 2);
                Run("tap " + cell.name);
            }
        }

        // Clears the board with hints, three tiles at a time.
        public static void ClearBoard()
        {
            while (Cells().Count > 0)
            {
                Run("tap btn_prompt");
            }
        }
    }
}
