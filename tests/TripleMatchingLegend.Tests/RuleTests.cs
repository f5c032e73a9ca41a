/*
 * Checks single rules from exact states rather than whole levels. Deal writes a hand-built board
 * into LevelCom's non-public level data by reflection and sends the message that redraws it, so
 * trays, hints and undo can be traced tile by tile. Other tests call UserCom, UIManager, PubUtils,
 * GameServerUtils and DataUtils directly. Where a call leaves work pending, Player.Settle or
 * EngineLoop.Step runs the game on.
 */
using System.Collections;
using System.Linq;
using System.Reflection;
using ELNEVAN.TripleMatchingLegend;
using ELNEVAN.TripleMatchingLegend.Com;
using ELNEVAN.TripleMatchingLegend.UI;
using ELNEVAN.TripleMatchingLegend.Utils;
using FairyGUI;
using Mirage.Unity.Utils;
using Mirage.Utils;
using UnityEngine;
using Xunit;
using static TripleMatchingLegend.Tests.Game;

namespace TripleMatchingLegend.Tests
{
    public class RuleTests
    {
        // An empty board with only `top` set on the top tier (cells 4_0, 4_1, ...); kinds are numbers.
        private static TCMapData Deal(params int[] top)
        {
            TCMapData map = new TCMapData { TripleMatchingLegend = new ArrayList() };
            for (int t = 0; t < 5; t++)
            {
                // Tier t has (8 - t) x (10 - t) cells in rows 8 - t wide: 80 on tier 0 down to 24
                // on tier 4.
                int n = (8 - t) * (10 - t);
                map.TripleMatchingLegend.Add(new TCItem { tier = t, x_y_activate = new bool[n], food_name = new string[n] });
            }
            for (int i = 0; i < top.Length; i++)
            {
                map.GetItem(4).x_y_activate[i] = true;
                map.GetItem(4).food_name[i] = "k" + top[i];
            }
            // Puts the map into LevelCom's non-public level data and sends the redraw message, so
            // the board shows only these tiles.
            typeof(LevelCom).GetField("cur_level_data", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Level, map);
            ScriptConst.Game.SendMsg("OnRefreshMapActivity@LevelCom");
            return map;
        }

        private static void Tap(params int[] cells)
        {
            foreach (int cell in cells)
            {
                Run("tap 4_" + cell);
            }
        }

        [Fact]
        public void AFullTrayFailsOnlyWhenNoClearIsPending()
        {
            Start();
            Run("tap btn");
            // Taps 0 to 6 give k1, k1, k2, k2, k3, k4, k1. The seventh tile fills the tray but
            // completes k1, which clears and leaves four.
            Deal(1, 1, 2, 2, 3, 4, 1, 5, 6, 7);
            Tap(0, 1, 2, 3, 4, 5, 6);
            Assert.False(Has("FailPage"));
            Assert.Equal(new[] { "k2", "k2", "k3", "k4" }, Tray());
            // k5, k6 and k7 bring the tray to seven with no three of a kind, and that fails.
            Tap(7, 8, 9);
            Assert.True(Has("FailPage"));
        }

        [Fact]
        public void UndoRefundsWhileTheLastTileClearsAndThenCostsTheSame()
        {
            Start();
            Run("tap btn");
            Deal(1, 1, 1, 2);
            Tap(0, 1);
            // The third k1 is tapped without settling, and frames are stepped only until a clear
            // effect shows, so undo is tried mid-clear; the refused undo charges nothing, and the
            // later paid one still costs 20.
            GRoot.inst.Tap(GRoot.inst.Find("4_2"));
            while (!Enumerable.Range(1, 18).Any(i => Page.GetChild("item" + i).asCom.GetChild("effect_eliminate").visible))
            {
                EngineLoop.Step(Player.Player.Frame);
            }
            Assert.False(Level.Undo());
            Assert.Equal(100, User.UserData.Gold);
            Game.Player.Settle();
            Tap(3);
            Run("tap btn_undo");
            Assert.Equal(80, User.UserData.Gold);
            Assert.Empty(Tray());
        }

        [Fact]
        public void HintCompletesALoneTileUnlessTheTrayWouldOverflow()
        {
            Start();
            Run("tap btn");
            // Tile 0 is a lone k1, cells 6 and 7 hold the other two k1, and cells 9 and 10 hold
            // two more k2.
            Deal(1, 2, 3, 4, 5, 6, 1, 1, 7, 2, 2);
            Tap(0);
            Run("tap btn_prompt");
            Assert.Empty(Tray());
            // The hint pulls the two k1 from the board, so the 11 dealt tiles less the three
            // cleared leaves 8.
            Assert.Equal(8, Tiles());
            Tap(1, 2, 3, 4, 5, 8);
            Run("tap btn_prompt");
            // The taps put k2 to k7 in the tray, six in all. Completing k2 would add two tiles and
            // make eight, more than the seven the tray can take, so the hint does nothing.
            Assert.Equal(6, Tray().Count);
            Assert.False(Has("FailPage"));
        }

        [Fact]
        public void ATileIsCoveredByTheTiersAboveIt()
        {
            Start(before: Saved(power: 20, maxLevel: 4));
            TCMapData map = Deal();
            // Tier 4 cell (1,1): it covers the 2x2 block (1..2, 1..2) of tier 3 and the one cell (2,2) of tier 2.
            map.GetItem(4).x_y_activate[Level.GetIndexByXY(4, 1, 1)] = true;
            bool[] tier3 = Enumerable.Range(0, 35).Select(i => Level.GetTouchable(3, i)).ToArray();
            // Tier 3 rows are five wide, so 6, 7, 11 and 12 are (1,1), (2,1), (1,2) and (2,2).
            Assert.Equal(new[] { 6, 7, 11, 12 }, Enumerable.Range(0, 35).Where(i => !tier3[i]));
            // Tier 2 rows are six wide, so 14 is (2,2).
            Assert.Equal(new[] { 14 }, Enumerable.Range(0, 48).Where(i => !Level.GetTouchable(2, i)));
            Assert.True(Level.GetTouchable(4, 5));
            // Tier 4 rows are four wide, so (1,1) is index 5, and this removes the tile set above.
            map.GetItem(4).x_y_activate[5] = false;
            // From tier 3 (2,2), the cover takes tier 2's block (2..3, 2..3), then tier 1 (3,3)
            // and tier 0 (4,4), one step further along the diagonal per tier, while tier 1 (2,2)
            // and tier 0 (5,5) stay open.
            map.GetItem(3).x_y_activate[Level.GetIndexByXY(3, 2, 2)] = true;
            Assert.False(Level.GetTouchable(2, Level.GetIndexByXY(2, 3, 3)));
            Assert.False(Level.GetTouchable(1, Level.GetIndexByXY(1, 3, 3)));
            Assert.True(Level.GetTouchable(1, Level.GetIndexByXY(1, 2, 2)));
            Assert.False(Level.GetTouchable(0, Level.GetIndexByXY(0, 4, 4)));
            Assert.True(Level.GetTouchable(0, Level.GetIndexByXY(0, 5, 5)));
        }

        [Fact]
        public void EnergyStopsAtMinusOneGoldAtZeroAndOfflineRecoveryStopsShortOfTheLimit()
        {
            Start(before: Saved(power: 0));
            User.ChangeEnergy(-1);
            // Energy already sits at -1 (power 0 less the start's 1), and spending more keeps it
            // there.
            Assert.Equal((-1, -1), (User.UserData.Energy, User.LastEnergy));
            Assert.False(User.ChangeGold(-101));
            Game.Player.Settle();
            Assert.Equal(100, User.UserData.Gold);
            Assert.Contains("[message] " + ScriptConst.I18nM.GetString("coin_not_enough"), Output);

            System.Action saved = Saved(power: 20);
            Start(before: () =>
            {
                saved();
                ClientUtils.SetString("ELNEVAN_TripleMatchingLegend_Time", "offlineTime", (TimeUtils.GetTimeStamp() - 3100).ToString());
                ClientUtils.SetString("ELNEVAN_TripleMatchingLegend_Time", "residue", "100");
            });
            // 3100 s at 300 s each is 10 energy, enough to take 20 to the limit of 30, yet 28
            // after the start's 1 shows that recovery stopped one short, at 29.
            Assert.Equal(28, User.UserData.Energy);

            Start(before: Saved(power: 20));
            Assert.Equal(19, User.UserData.Energy);
        }

        [Fact]
        public void EnergyRecoversFromMinusOneOnBothSides()
        {
            Start(before: Saved(power: 0));
            Run("tap btn");
            Assert.Equal((-1, -1), (User.UserData.Energy, ServerPlayer.Power));
            // One recovery period of 300 s takes both the client and the server from -1 to 0.
            Run("wait 300");
            Assert.Equal((0, 0), (User.UserData.Energy, ServerPlayer.Power));
        }

        [Fact]
        public void AGameSceneLeftBehindNoLongerHearsTheAds()
        {
            Start(before: Saved(power: 20, maxLevel: 4));
            Run("tap btn_menu", "tap lang", "tap jp", "tap btn_menu", "tap lang", "tap en", "tap btn_refresh");
            // The language changes leave earlier game scenes behind; if those still heard ad
            // events, this one refresh ad would be logged more than once.
            Assert.Single(Server.Lines, l => l.Contains(ServerPlayer.Uuid + " ad.inter.start"));
            Assert.Single(Server.Lines, l => l.Contains(ServerPlayer.Uuid + " ad.inter.end"));
        }

        [Fact]
        public void TheMenuShowsTheMuteItOpensWith()
        {
            Start(before: Saved(power: 20, maxLevel: 2));
            Run("tap btn_menu", "tap sound", "tap close", "tap btn_menu");
            Assert.Equal("ui://TripleMatchingLegendUI/icon_sound0", GRoot.inst.Find("sound").icon);
            Run("tap sound");
            Assert.False(ScriptConst.AudioM.Mute);
            Assert.Equal("ui://TripleMatchingLegendUI/icon_sound", GRoot.inst.Find("sound").icon);
        }

        [Fact]
        public void ClosingByTypeTakesTheNewestDialogAndTheDimBackgroundFollowsTheDialogs()
        {
            Start(before: Saved(power: 20, maxLevel: 2));
            GImage dim = GRoot.inst.Find("RootPage").asCom.GetChild("bg").asImage;
            Assert.False(dim.visible);
            typeof(UIManager).GetField("IDIndex", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 9);
            ScriptConst.UIM.Open(new CoinBuyPage(1));
            ScriptConst.UIM.Open(new CoinBuyPage(2));
            Assert.True(dim.visible);
            // Closing by type shuts the newest dialog, page 2, and leaves page 1 showing +1.
            ScriptConst.UIM.Close(typeof(CoinBuyPage));
            Assert.Equal("+1", GRoot.inst.Find("CoinBuyPage").asCom.GetChild("txt").text);
            Run("tap close");
            Assert.False(Has("CoinBuyPage"));
            Assert.False(dim.visible);

            // A dialog closed from under the top one takes only itself off the stack.
            ScriptConst.UIM.Open(new CoinBuyPage(3));
            GComponent under = GRoot.inst.Find("CoinBuyPage").asCom;
            ScriptConst.UIM.Open(new CoinBuyPage(4));
            // Page 3 leaves from under 4 and page 5 opens on top, so closing the top then uncovers
            // 4.
            ScriptConst.UIM.Close(under);
            ScriptConst.UIM.Open(new CoinBuyPage(5));
            Run("tap close");
            Assert.Equal("+4", GRoot.inst.Find("CoinBuyPage").asCom.GetChild("txt").text);
        }

        [Fact]
        public void TimeShowsHoursOnlyWhenThereAreAny()
        {
            // 3725 s is 1 h 2 min 5 s; 125 s is 2 min 5 s, so it gets no hours field.
            Assert.Equal("01:02:05", PubUtils.FormatTime(3725));
            Assert.Equal("02:05", PubUtils.FormatTime(125));
            Assert.Equal("00:00:00", PubUtils.FormatTime(0));
            Assert.Equal("", PubUtils.FormatTime(-1));
        }

        [Fact]
        public void ServerMoneyIsReadFromTheFieldsOfTheLanguage()
        {
            Start("campaign", Saved(power: 20, money: 20));
            Assert.Equal("20", GameServerUtils.ServerData.money);
            ScriptConst.Lang = "jp";
            GameServerUtils.GetMoneyInfo(null);
            GameServerUtils.OnChangeHighestLevel(1);
            Game.Player.Settle();
            // With jp set, both amounts come from the server's jp fields, unlike the en values
            // read before and after.
            Assert.Equal(("1000", "3000"), (GameServerUtils.ServerData.currentLevelMoney, GameServerUtils.ServerData.money));
            ScriptConst.Lang = "en";
            GameServerUtils.GetLevelMoneyInfo(null, 2);
            Game.Player.Settle();
            Assert.Equal("10", GameServerUtils.ServerData.currentLevelMoney);
        }

        [Fact]
        public void TheCfgIsReadByRowAndEachLevelHasFiveTiers()
        {
            Start();
            InitData cfg = DataUtils.InitData();
            Assert.Equal(new[] { 30, 5, 2, 300, 1, 100, 10, 3, 20 }, new[] { cfg.EnergyLimit, cfg.AdvertiseEnergyLimit, cfg.AdvertiseEnergyAdd,
                cfg.EnergyRecoverySpeed, cfg.EnergyExpend, cfg.DefaultGold, cfg.goldReward, cfg.UndoOperation, cfg.UndoOperationGold });
            TCMapData level = DataUtils.ReadMapDataJson(5);
            Assert.Equal(new[] { 80, 63, 48, 35, 24 }, Enumerable.Range(0, 5).Select(t => level.GetItem(t).x_y_activate.Length));
            // 48 set tiles make 16 threes.
            Assert.Equal(48, Enumerable.Range(0, 5).Sum(t => level.GetItem(t).x_y_activate.Count(a => a)));
            Assert.Null(level.GetItem(5));
        }
    }
}
