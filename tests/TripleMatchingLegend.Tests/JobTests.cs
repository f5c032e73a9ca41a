/*
 * Plays the game end to end: each test opens sessions with Game.Start, feeds tap, type and wait
 * commands, and checks the UI tree, the console output, and the server's log lines and player
 * records. Saved seeds a server record, and its returned action writes the matching uuid and next
 * level into the client folder; passing an earlier TML_DATA folder to Start resumes that client.
 * Setting TML_ADS to off makes the following ads fail until it is cleared, which each Start does.
 * Expected numbers follow the stored cfg: 100 starting gold, 10 gold per win, an energy limit of
 * 30 and one energy per 300 s.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using ELNEVAN.TripleMatchingLegend;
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
    public class JobTests
    {
        /// <summary>
        /// Reads the string in whatever language is loaded at call time, so an expected message
        /// follows any language change made earlier in the test.
        /// </summary>
        private static string Text(string key, params object[] args) => ScriptConst.I18nM.GetString(key, args);

        private static string Child(string name) => GRoot.inst.Find(name)?.text;

        [Fact]
        public void StartUpReadsTheSavedLanguageAndUserData()
        {
            Action saved = Saved(power: 12, maxLevel: 2);
            Start(before: () =>
            {
                saved();
                ClientUtils.SetString("tml.props", "lang", "kr");
                ClientUtils.SetString("ELNEVAN_TripleMatchingLegend_Level", "level", "3");
                ClientUtils.SetString("ELNEVAN_TripleMatchingLegend_Gold", "gold", "55");
            });
            Assert.Equal("kr", ScriptConst.Lang);
            Assert.Equal("메뉴", Text("menu"));
            Assert.Equal(30, ScriptConst.InitData.EnergyLimit);
            Assert.Equal(10, ScriptConst.TotalNum);
            // Energy 11 is the server's 12 less the 1 spent on entering level 3, while gold 55
            // comes from the local save and not from the server record.
            Assert.Equal((3, 11, 55), (User.UserData.Level, User.UserData.Energy, User.UserData.Gold));
            Assert.Contains("Change scene To LoadingScene", Output);

            // A new data folder has no saved language or player, so the game falls back to
            // English, level 1, 29 energy (one under the limit of 30) and the default 100 gold.
            Start();
            Assert.Equal("en", ScriptConst.Lang);
            Assert.Equal((1, 29, 100), (User.UserData.Level, User.UserData.Energy, User.UserData.Gold));
        }

        [Fact]
        public void LoadingTakesTheServerDataAndDownloadsMissingBundles()
        {
            Start();
            string data = Environment.GetEnvironmentVariable("TML_DATA");
            string uuid = GameServerUtils.ServerData.uuid;
            Assert.Equal(uuid, ClientUtils.GetString("ELNEVAN_TripleMatchingLegend_ClientID", "uuid"));
            // Every bundle the server offers must land byte for byte in the client data folder.
            foreach (string bundle in Server.Bundles.Keys)
            {
                Assert.Equal(Server.Bundles[bundle], File.ReadAllBytes(ClientUtils.CientDataPath(bundle)));
            }
            Assert.Contains("Process : 1", Output);
            Assert.Equal(2, Output.Split("Change scene To InitScene").Length - 1);
            Assert.Equal("organic", ScriptConst.UserSource);

            // The same folder with a campaign source keeps the uuid and downloads nothing, since
            // no Process progress line is printed, and the source then reads as AD.
            Start("campaign", data: data);
            Assert.Equal(uuid, GameServerUtils.ServerData.uuid);
            Assert.DoesNotContain("Process", Output);
            Assert.Equal("AD", ScriptConst.UserSource);
            Start(data: data, before: () => Environment.SetEnvironmentVariable("TML_PLATFORM", "Android"));
            // Level 1 deals six tiles, three each of two kinds (as the tray test traces), so the
            // whole board is still there.
            Assert.Equal(6, Tiles());

            Action saved = Saved(power: 10, maxLevel: 4, freePower: 2);
            Start(before: () =>
            {
                saved();
                // The stored offline time is a seconds timestamp 700 s back; at the cfg's 300 s
                // per energy that is two whole energy, with 100 s over.
                ClientUtils.SetString("ELNEVAN_TripleMatchingLegend_Time", "offlineTime", (TimeUtils.GetTimeStamp() - 700).ToString());
                ClientUtils.SetString("ELNEVAN_TripleMatchingLegend_Time", "residue", "0");
            });
            // 10 from the server, 2 recovered in 700 s offline, 1 spent on level 5.
            Assert.Equal((5, 11, 2), (User.UserData.Level, User.UserData.Energy, User.RemainRewardEnergyCount));
            Assert.Contains("GameScene", Output);

            // Out of the server's reach, the game still starts, and no reply is read.
            Server.Stop();
            Start();
            // The server is restarted before the asserts, so a failing assert still leaves the
            // shared server running for later tests.
            Server.Start();
            Assert.Contains("GameScene", Output);
            Assert.DoesNotContain("Exception", Output);
        }

        [Fact]
        public void TheGameSceneShowsTheBoardAndTheCashButtonOnlyForAdUsers()
        {
            Start();
            Assert.True(Has("PrivacyPage"));
            Run("tap btn");
            Assert.False(Has("PrivacyPage"));
            // Organic players get no cash button, and the server logs that choice.
            Assert.False(Page.GetChild("btn_money").visible);
            Assert.Contains(Server.Lines, l => l.EndsWith("ui.show_money btn_visible=False"));
            // Reopening the same folder skips the privacy dialog, so the acceptance is stored on
            // the client.
            Start(data: Environment.GetEnvironmentVariable("TML_DATA"));
            Assert.False(Has("PrivacyPage"));

            Start("campaign", Saved(power: 20, maxLevel: 1));
            Assert.False(Has("PrivacyPage"));
            Assert.Equal("2", Child("txt_lv"));
            Assert.Equal("20/30", Show.Split('\n').First(l => l.Contains("energy")).Split('=')[1]);
            Assert.Equal("100", Page.GetChild("coin").text);
            // Counting t from 0, tier t holds (8 - t) x (10 - t) cells: 8x10 = 80 on the lowest
            // tier down to 4x6 = 24 on the top one.
            Assert.Equal(new[] { 80, 63, 48, 35, 24 }, Enumerable.Range(1, 5).Select(t => Page.GetChild("tier" + t).asList.numItems));
            // Level 2: a ring of eight on tier 4, all under the 2x2 block of tier 5.
            GList tier4 = Page.GetChild("tier4").asList;
            // Cell names are tier index then cell index, so 3_11 is cell 11 of the fourth tier; a
            // covered tile stays visible but untouchable under its mash overlay.
            GObject covered = tier4.GetChild("3_11");
            Assert.True(covered.visible);
            Assert.False(covered.touchable);
            Assert.True(covered.asCom.GetChild("mash").visible);
            // Only the four tiles of the 2x2 block on top can be tapped.
            Assert.Equal(4, Cells().Count);
            Assert.True(Page.GetChild("btn_money").visible);
            Assert.Equal("ui://TripleMatchingLegendUI/icon_en", Page.GetChild("btn_money").icon);
            Assert.True(Has("com_guide"));

            Run("pause", "resume");
            Assert.Contains(Server.Lines, l => l.Contains("ad.inter.start"));
        }

        [Fact]
        public void TilesGroupByKindInTheTrayClearInThreesAndAnEmptyBoardWins()
        {
            Start();
            Run("tap btn");
            // Level 1 holds three each of two kinds. Tapping a, then b, then a again must leave
            // the tray as a, a, b, and a third a clears its group.
            GButton a = Cells().First();
            GButton b = Cells().First(c => c.icon != a.icon);
            Run("tap " + a.name, "tap " + b.name);
            Run("tap " + Cells().First(c => c.icon == a.icon).name);
            Assert.Equal(new[] { a.icon, a.icon, b.icon }, Tray());
            Vector2 slot = Page.GetChild("item_pos").xy;
            Assert.Equal(new[] { slot.x, slot.x + 118, slot.x + 236 }, Enumerable.Range(1, 18).Select(i => Page.GetChild("item" + i))
                .Where(t => t.visible).OrderBy(t => t.sortingOrder).Select(t => t.x));
            Run("tap " + Cells().First(c => c.icon == a.icon).name);
            Assert.Equal(new[] { b.icon }, Tray());
            Assert.False(Has("WinPage"));
            Run("tap " + Cells()[0].name);
            Run("tap " + Cells()[0].name);
            Assert.Empty(Tray());
            Assert.True(Has("WinPage"));
            // The win raises the server's highest level to 1 and adds 10 money, and no
            // interstitial plays after level 1.
            Assert.Equal((1, 10m), (ServerPlayer.MaxLevel, ServerPlayer.Money));
            Assert.Contains(Server.Lines, l => l.EndsWith("level.start level=1"));
            Assert.DoesNotContain(Server.Lines, l => l.Contains(ServerPlayer.Uuid + " ad.inter"));

            Start(before: Saved(power: 20, maxLevel: 3));
            // This is level 4 from maxLevel 3, and its win does play an interstitial.
            ClearBoard();
            Assert.True(Has("WinPage"));
            Assert.Contains(Server.Lines, l => l.Contains(ServerPlayer.Uuid + " ad.inter.end"));
            Assert.Equal(4, ServerPlayer.MaxLevel);

            // A win still counts when its interstitial fails.
            Start(before: Saved(power: 20, maxLevel: 3));
            // Each hint takes three tiles, which leaves the last three for manual taps once the
            // ads are turned off.
            while (Tiles() > 3)
            {
                Run("tap btn_prompt");
            }
            Environment.SetEnvironmentVariable("TML_ADS", "off");
            while (Cells().Count > 0)
            {
                Run("tap " + Cells()[0].name);
            }
            Assert.Contains("[message] " + Text("ad_fail"), Output);
            Assert.Equal(4, ServerPlayer.MaxLevel);
        }

        [Fact]
        public void SevenUnmatchedTilesLoseAndTheFailPageRelivesOrResets()
        {
            Start(before: Saved(power: 0, maxLevel: 2));
            // With power 0 on level 3, seven tiles that never make three of a kind fill the tray
            // and fail.
            FillTray();
            Assert.True(Has("FailPage"));
            Run("tap btn_video");
            Assert.False(Has("FailPage"));
            Assert.Equal(4, Tray().Count);

            FillTray();
            Run("tap btn_reset");
            Assert.False(Has("FailPage"));
            Assert.Empty(Tray());
            // Reset redeals level 3 in full, 27 tiles, and empties the tray.
            Assert.Equal(27, Tiles());
            // With 0 saved power, energy sits at -1, the floor RuleTests checks, both on the
            // client and in LastEnergy.
            Assert.Equal((-1, -1), (User.UserData.Energy, User.LastEnergy));
            Assert.DoesNotContain(Server.Lines, l => l.Contains(ServerPlayer.Uuid + " ad.inter"));

            // Out of energy, a reset plays an interstitial first.
            FillTray();
            Environment.SetEnvironmentVariable("TML_ADS", "off");
            Run("tap btn_reset");
            Assert.True(Has("FailPage"));
            Assert.Contains("[message] " + Text("ad_fail"), Output);
            Environment.SetEnvironmentVariable("TML_ADS", null);
            Run("tap btn_reset");
            Assert.False(Has("FailPage"));
            Assert.Contains(Server.Lines, l => l.Contains(ServerPlayer.Uuid + " ad.inter.end"));
        }

        [Fact]
        public void UndoCostsMoreEachTimeAndTheCoinPageAdPaysForIt()
        {
            Start();
            // The first btn accepts privacy; undo with an empty tray only shows a message.
            Run("tap btn", "tap btn_undo");
            Assert.Contains("[message] " + Text("no_need_undo"), Output);
            int cells = Cells().Count;
            Run("tap " + Cells()[0].name, "tap btn_undo");
            // Undo puts the tile back on the board and costs 20 of the 100 gold; the next undo
            // costs 40, so the costs rise 20, 40, 60.
            Assert.Equal((0, cells, 80), (Tray().Count, Cells().Count, User.UserData.Gold));
            Assert.Contains("[message] " + Text("cost_coin", 20), Output);
            Run("tap " + Cells()[0].name, "tap btn_undo");
            Assert.Equal(40, User.UserData.Gold);
            Run("tap " + Cells()[0].name, "tap btn_undo");
            // The third undo needs 60 but only 40 is left, so the tile stays in the tray and the
            // coin page offers +60.
            Assert.Equal((1, 40), (Tray().Count, User.UserData.Gold));
            Assert.Equal("+60", Child("txt"));
            // Its btn watches the ad, which closes the page and does the undo without taking any
            // gold.
            Run("tap btn");
            Assert.False(Has("CoinBuyPage"));
            Assert.Equal((0, 40), (Tray().Count, User.UserData.Gold));
        }

        [Fact]
        public void ShuffleDealsTheSameTilesAgainAfterAnAd()
        {
            Start(before: Saved(power: 20, maxLevel: 4));
            string[] before = Cells().Select(c => c.name + c.icon).ToArray();
            Run("tap btn_refresh");
            string[] after = Cells().Select(c => c.name + c.icon).ToArray();
            // Each entry joins a cell name with its kind, so a reshuffle must change some pairing
            // while the count stays the same.
            Assert.NotEqual(before, after);
            Assert.Equal(before.Length, after.Length);

            Environment.SetEnvironmentVariable("TML_ADS", "off");
            Run("tap btn_refresh");
            Assert.Equal(after, Cells().Select(c => c.name + c.icon));
            Assert.Contains("[message] " + Text("ad_fail"), Output);
        }

        [Fact]
        public void HintCompletesAPairOrTakesThreeOfTheTopKind()
        {
            Start(before: Saved(power: 20, maxLevel: 2));
            // With an empty tray, the hint takes three of one kind straight off the board: 27
            // tiles become 24.
            Run("tap btn_prompt");
            Assert.Empty(Tray());
            Assert.Equal(24, Tiles());

            GButton a = Cells().First();
            // With a pair of one kind in the tray, the hint fetches the third and clears them,
            // leaving 21; with the ad failing, a later hint leaves that count as it is.
            Run("tap " + a.name, "tap " + Cells().First(c => c.icon == a.icon && c != a).name, "tap btn_prompt");
            Assert.Empty(Tray());

            Environment.SetEnvironmentVariable("TML_ADS", "off");
            Run("tap btn_prompt");
            Assert.Equal(21, Tiles());
            Assert.Contains("[message] " + Text("ad_fail"), Output);
        }

        [Fact]
        public void TheWinPageContinuesOrTriplesTheGold()
        {
            Start();
            Run("tap btn");
            ClearBoard();
            // Continue moves to level 2 with 100 + 10 reward = 110 gold.
            Run("tap btn_once");
            Assert.Equal((2, 110), (Main.currentLevel, User.UserData.Gold));
            Assert.Equal("2", Child("txt_lv"));

            ClearBoard();
            Environment.SetEnvironmentVariable("TML_ADS", "off");
            Run("tap btn_video");
            Assert.True(Has("WinPage"));
            Environment.SetEnvironmentVariable("TML_ADS", null);
            // The video triples the reward, 110 + 3 x 10 = 140 gold, and moves to level 3.
            Run("tap btn_video");
            Assert.Equal((3, 140), (Main.currentLevel, User.UserData.Gold));
            Assert.False(Has("WinPage"));
            Assert.False(Has("loader_money"));

            Start("campaign", Saved(power: 20, maxLevel: 2));
            ClearBoard();
            Assert.Equal("10$", Child("txt_money"));
            Assert.Equal(Text("grand_prize", 5), Child("txt_tip1"));
            Run("tap btn_once");
            Assert.Contains("[audio] sound sound_fly_money", Output);
        }

        [Fact]
        public void EnergyIsSpentRecoversAndTheEnergyPageAdRefillsIt()
        {
            Start(before: Saved(power: 20));
            Run("tap btn");
            Assert.Equal(19, User.UserData.Energy);
            int left = User.RemainRecoverTime;
            Run("wait 10");
            Assert.Equal(PubUtils.FormatTime(left - 10), Child("txt_time"));
            // After 300 s in all, the cfg's recovery time, the one energy spent is back, and the
            // server's power matches.
            Run("wait 290");
            Assert.Equal(20, User.UserData.Energy);
            Assert.Equal(20, ServerPlayer.Power);

            // With no energy left for the next level, its win opens the energy page instead.
            Start(before: Saved(power: 0, freePower: 1));
            Run("tap btn");
            ClearBoard();
            Run("tap btn_once");
            Assert.Equal((-1, -1), (User.UserData.Energy, User.LastEnergy));
            ClearBoard();
            Assert.True(Has("EnergyBuyPage"));
            Assert.Equal(Text("free_energy_left_count", 1), Child("txt"));
            Run("tap btn");
            // The one free refill adds the cfg's 2 energy, -1 + 2 = 1, on both sides, and uses up
            // the server's free count.
            Assert.Equal((1, 1, 0), (User.UserData.Energy, ServerPlayer.Power, ServerPlayer.FreePower));
            Assert.True(Has("WinPage"));
            Run("tap btn_once");
            ClearBoard();
            Run("tap btn_once");
            Run("tap " + Cells()[0].name, "tap btn_prompt");
            ClearBoard();
            Run("tap btn_once");
            ClearBoard();
            // With no free refills left, the energy page's claim button is grayed and cannot be
            // tapped.
            GButton claim = GRoot.inst.Find("EnergyBuyPage").asCom.GetChild("btn").asButton;
            Assert.True(claim.grayed);
            Assert.False(claim.touchable);
        }

        [Fact]
        public void TheMenuLeadsToLevelsSoundLanguageAndPrivacy()
        {
            Start(before: Saved(power: 20, maxLevel: 2));
            Run("tap btn_menu");
            Assert.Equal(GameServerUtils.ServerData.uuid, Child("uuid"));
            Run("tap level");
            GList levels = GRoot.inst.Find("LevelsPage").asCom.GetChild("list").asList;
            // Level 2, already cleared, shows lv_bg0; level 3, the current one, is selected; level
            // 4 cannot be tapped.
            Assert.Equal("ui://TripleMatchingLegendUI/lv_bg0", levels.GetChild("2").asCom.GetChild("n0").icon);
            Assert.True(levels.GetChild("3").asButton.selected);
            Assert.False(levels.GetChild("4").touchable);
            Run("tap 2");
            Assert.False(Has("LevelsPage"));
            Assert.Equal(2, Main.currentLevel);

            Run("tap btn_menu", "tap sound");
            Assert.True(ScriptConst.AudioM.Mute);
            Assert.Equal("ui://TripleMatchingLegendUI/icon_sound0", GRoot.inst.Find("sound").icon);
            Run("tap privacy");
            Assert.Equal(File.ReadAllText("Assets/Data/tml/privacy_text2.txt"), GRoot.inst.Find("PrivacyPage").asCom.GetChild("list").asList.GetChildAt(0).text);
            // close shuts the privacy dialog and a tap on MenuPage itself closes the menu; by then
            // an interstitial has ended on the server.
            Run("tap close", "tap MenuPage");
            Assert.False(Has("MenuPage"));
            Assert.Contains(Server.Lines, l => l.Contains(ServerPlayer.Uuid + " ad.inter.end"));

            Run("tap btn_menu", "tap lang", "tap jp");
            // The choice is stored under tml.props, the same key that start-up reads the language
            // from.
            Assert.Equal("jp", ClientUtils.GetString("tml.props", "lang"));
            Run("tap btn_menu");
            Assert.Equal("メニュー", GRoot.inst.Find("MenuPage").asCom.GetChild("bg").text);

            // The list scrolls to the last level too.
            Start(before: Saved(power: 20, maxLevel: 9));
            Run("tap btn_menu", "tap level");
            Assert.True(GRoot.inst.Find("LevelsPage").asCom.GetChild("list").asCom.GetChild("10").asButton.selected);
        }

        [Fact]
        public void AdUsersCashOutThroughThePayAndBindPages()
        {
            Start("campaign", Saved(power: 20, maxLevel: 2, money: 20));
            Run("tap btn_money", "wait 1");
            Assert.Equal("20", Child("txt_money"));
            Assert.Equal(Text("pay_cash_tip2", 50), Child("txt_tip2"));
            Run("tap btn");
            // The player has 20 of the 50 needed, so the message asks for 30 more.
            Assert.Contains("[message] " + Text("pay_cash_tip3", 30), Output);

            Start("campaign", Saved(power: 20, maxLevel: 2, money: 60));
            Run("tap btn_money", "tap btn");
            // 60 passes the 50 threshold, so btn opens the bind page, and its three inputs reach
            // the server as a payout request.
            Run("type input0 acc-1", "type input1 Ann", "type input2 ann@example.org", "tap btn");
            Assert.Equal(("acc-1", "Ann", "ann@example.org", true), (ServerPlayer.Account, ServerPlayer.Name, ServerPlayer.Mail, ServerPlayer.Request));
            Assert.Equal(Text("got_it_tip1"), Child("txt"));
            Run("tap btn");
            Assert.False(Has("BindPage") || Has("PayPage"));

            Run("tap btn_money");
            Assert.Equal(Text("got_it_tip2"), GRoot.inst.Find("MsgPage").asCom.GetChild("txt").text);

            // The server's amounts read the same where a comma is the decimal separator.
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            Start("campaign", Saved(power: 20, maxLevel: 2, money: 20.5m));
            // Read correctly, 20.5 leaves 29.5 to the threshold of 50, which the message shows as
            // 30.
            Run("tap btn_money", "tap btn");
            // The culture is set back before the asserts, so a failure cannot leave German
            // formatting for later tests.
            CultureInfo.CurrentCulture = culture;
            Assert.Contains("[message] " + Text("pay_cash_tip3", 30), Output);
        }

        [Fact]
        public void AdsLevelsAndTheCashButtonAreLoggedOnTheServer()
        {
            Start();
            Run("tap btn", "tap btn_prompt");
            string uuid = ServerPlayer.Uuid;
            Environment.SetEnvironmentVariable("TML_ADS", "off");
            // Two prompt taps reach the game before Settle runs its pending work; a third then
            // comes through Run.
            GRoot.inst.Tap(GRoot.inst.Find("btn_prompt"));
            GRoot.inst.Tap(GRoot.inst.Find("btn_prompt"));
            Game.Player.Settle();
            Run("tap btn_prompt");
            // Keeps this player's lines, cut to their third space-separated field, which is the
            // event name that follows the uuid.
            string[] lines = Server.Lines.Where(l => l.Contains(uuid)).Select(l => l.Split(' ')[2]).ToArray();
            Assert.Equal(new[] { "level.start", "ui.show_money", "ad.reward.start", "ad.reward.end" }, lines.Take(4));
            Assert.Equal(3, lines.Count(l => l == "ad.reward.load_error"));
            Assert.Equal(3, lines.Count(l => l == "ad.reward.fail"));
            Assert.Equal(2, lines.Count(l => l == "ad.reward.play_fail"));
        }
    }
}
