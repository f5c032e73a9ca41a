/*
 * Runs the main puzzle screen. It connects the view's tier lists, moving item buttons, energy bar,
 * coin label and action buttons to GameMainCom and its levelCom, which hold the level state.
 * OnCreate builds everything in a fixed order: it computes each tier cell's screen position, hands
 * the positions and the 18 moving buttons to GameMainCom, then subscribes to the game and user
 * messages that OnDestroy unsubscribes. Those messages drive the redraws: a whole-map refresh, a
 * single-cell update that also redraws cells in lower tiers, energy, gold and level changes, and
 * the guide pointer and money button. Tile clicks go back to levelCom through item names of the
 * form "tire_index", which RenderListItem writes.
 */
using Mirage;
using Mirage.Msg;
using Mirage.Sys;
using Mirage.Unity.Core;
using System.Collections;
using FairyGUI;
using UnityEngine;
using Nuts.ELNEVAN.Game;
using ELNEVAN.TripleMatchingLegend.Utils;
using ELNEVAN.TripleMatchingLegend.Com;
using ELNEVAN.TripleMatchingLegend.Config;
using Nuts.PPA.Com.AppLovin;

namespace ELNEVAN.TripleMatchingLegend.UI
{
    public class MainPage : IDialog, IOnFrame
    {
        /// <summary>
        /// Message name this page listens for on the user entity; each time it arrives, flyEffect
        /// runs the coin flight toward the money button.
        /// </summary>
        public const string MSG_MoneyFlyEffect = "MoneyFlyEffect@MainPage";

        private GComponent view;
        private GTextField lvTxt;
        private GameMainCom com;
        private GProgressBar pro;
        private GTextField proTxt;
        private GLabel coinLabel;
        private GButton menuBtn, refreshBtn, moneyBtn, promptBtn, undoBtn;
        private GComponent guideCom;
        /// <summary>
        /// The five GLists tier1 to tier5, added in order, so a list's position here is the 0-based
        /// tire number that levelCom uses.
        /// </summary>
        private ArrayList tierGlistList = new ArrayList();
        /// <summary>
        /// The 18 buttons item1 to item18, handed to GameMainCom in OnCreate; RefreshMapActivity
        /// updates their background.
        /// </summary>
        private ArrayList moveItemList = new ArrayList();
        /// <summary>
        /// Scratch list of (tire, index) pairs, cleared and rebuilt by each OnSetMapItem call.
        /// </summary>
        private ArrayList setItemList = new ArrayList();
        /// <summary>
        /// Guard flag for onClickItem; it is false only while a click is being handled.
        /// </summary>
        private bool click_cko = true;

        /// <summary>
        /// Step between neighbouring cells across and down. It is measured once, from the first
        /// item of the first tier list, and shared by all tiers.
        /// </summary>
        private float skewingx, skewingy;

        public void OnCreate(GComponent root)
        {
            view = root;

            // com has to be set before anything below, because the level label, the tier sizes and
            // the cell positions all read from it.
            com = ScriptConst.Game.MainCom as GameMainCom;
            root.GetChild("bg").asLoader.texture = new NTexture((Sprite)GameConst.Res.Load("game_bg", typeof(Sprite)));
            lvTxt = root.GetChild("txt_lv").asTextField;
            lvTxt.text = com.currentLevel.ToString();
            pro = root.GetChild("energy").asProgress;
            pro.max = ScriptConst.InitData.EnergyLimit;
            pro.min = 0;
            proTxt = pro.GetChild("txt_time").asTextField;
            proTxt.text = "";
            coinLabel = root.GetChild("coin").asLabel;
            // The bar holds energy plus one; changeProps uses the same offset when it animates, so
            // the two places must change together.
            pro.value = ScriptConst.User.UserData.Energy + 1;
            coinLabel.title = ScriptConst.User.UserData.Gold.ToString();
            menuBtn = root.GetChild("btn_menu").asButton;
            menuBtn.onClick.Add(onClickMenu);
            refreshBtn = root.GetChild("btn_refresh").asButton;
            refreshBtn.onClick.Add(onRefresh);
            GLoader adIcon_refresh = root.GetChild("refresh_video").asLoader;
            adIcon_refresh.onClick.Add(onRefresh);
            promptBtn = root.GetChild("btn_prompt").asButton;
            promptBtn.onClick.Add(OnPrompt);
            GLoader adIcon_1 = root.GetChild("prompt_video").asLoader;
            adIcon_1.onClick.Add(OnPrompt);
            undoBtn = root.GetChild("btn_undo").asButton;
            undoBtn.onClick.Add(OnUndo);
            GLoader undoIcon = root.GetChild("undo_coin").asLoader;
            undoIcon.onClick.Add(OnUndo);
            moneyBtn = root.GetChild("btn_money").asButton;
            moneyBtn.onClick.Add(onClickMoney);
            // Called once with no message to set the money button's initial state; it needs
            // moneyBtn and com, which are assigned above.
            changeUserSource(null);
            GGraph moneyEff = moneyBtn.GetChild("effect").asGraph;
            PubUtils.PlayParticle("effect_light", moneyEff);
            // RenderListItem gets the tire from the last character of these list names, so tier1
            // maps to 0 and tier5 to 4.
            tierGlistList.Add(root.GetChild("tier1").asList);
            tierGlistList.Add(root.GetChild("tier2").asList);
            tierGlistList.Add(root.GetChild("tier3").asList);
            tierGlistList.Add(root.GetChild("tier4").asList);
            tierGlistList.Add(root.GetChild("tier5").asList);
            SetGLists();

            // The position of the item_pos placeholder is handed to GameMainCom as the position
            // for the selected item.
            var item_pos = root.GetChild("item_pos").xy;
            com.SetSeleItemPosition(item_pos);

            // i runs from 1 to 18, so item1 through item18 must exist in the view; each one starts
            // its trail and eliminate particles before it is added.
            for (int i = 1; i < 19; i++)
            {
                var item = root.GetChild("item" + i.ToString()).asCom;
                GGraph trail = item.GetChild("effect_trail").asGraph;
                PubUtils.PlayParticle("effect_trail", trail);
                GGraph eliminate = item.GetChild("effect_eliminate").asGraph;
                PubUtils.PlayParticle("effect_eliminate", eliminate);
                moveItemList.Add(item.asButton);
            }
            com.SetMoveItemList(moveItemList);
            RefreshMapActivity();

            // Each listener added here has a matching RemoveListener in OnDestroy; adding one
            // without the other leaves a handler pointing at a destroyed page.
            ScriptConst.User.Entity.AddListener(MsgConfig.MSG_UserPropChange, changeProps);
            ScriptConst.Game.AddListener(MsgConfig.MSG_OnRefreshMapActivity, OnRefreshMapActivity);
            ScriptConst.Game.AddListener(MsgConfig.MSG_OnSetMapItem, OnSetMapItem);
            ScriptConst.Game.AddListener(MsgConfig.MSG_OnLevelStart, resetGame);
            ScriptConst.User.Entity.AddListener(UserCom.MSG_UserSourceChange, changeUserSource);
            ScriptConst.Game.AddListener(MsgConfig.MSG_OnGuideExecute, changeGuide);
            ScriptConst.User.Entity.AddListener(MSG_MoneyFlyEffect, flyEffect);
            ObjectBus.Add(this);

            GTextField txt_debug = root.GetChild("txt_debug").asTextField;
            GLoader ico_debug = root.GetChild("ico_debug").asLoader;
            // Outside release builds, the version label is filled in and the debug icon opens the
            // MaxSDKCom debugger; in release both are hidden.
            if (!GameConst.Ver.IsRelease)
            {
                txt_debug.visible = true;
                ico_debug.visible = true;
                txt_debug.text = $"{GameConst.Ver.Name} {GameConst.Ver.Version}({GameConst.Ver.BuildVersion})";

                ico_debug.onClick.Add(()=> {
                    (ScriptConst.ADEntity.GetOrNewCom(typeof(MaxSDKCom)) as MaxSDKCom).ShowDebugger();
                });
            }
            else
            {
                txt_debug.visible = false;
                ico_debug.visible = false;
            }
        }

        /// <summary>
        /// Removes the page from ObjectBus and drops the same seven listeners that OnCreate added.
        /// </summary>
        public void OnDestroy()
        {
            ObjectBus.Remove(this);
            ScriptConst.User.Entity.RemoveListener(MsgConfig.MSG_UserPropChange, changeProps);
            ScriptConst.Game.RemoveListener(MsgConfig.MSG_OnRefreshMapActivity, OnRefreshMapActivity);
            ScriptConst.Game.RemoveListener(MsgConfig.MSG_OnLevelStart, resetGame);
            ScriptConst.User.Entity.RemoveListener(UserCom.MSG_UserSourceChange, changeUserSource);
            ScriptConst.Game.RemoveListener(MsgConfig.MSG_OnGuideExecute, changeGuide);
            ScriptConst.User.Entity.RemoveListener(MSG_MoneyFlyEffect, flyEffect);
            ScriptConst.Game.RemoveListener(MsgConfig.MSG_OnSetMapItem, OnSetMapItem);

        }

        #region tier相关

        /// <summary>
        /// Each list gets its renderer and click handler before numItems is set, so the items that
        /// numItems creates are drawn through RenderListItem. Then a screen position is recorded
        /// for every cell under the key "tire_item". Example: a list at (100, 200) whose first item
        /// is 80x90, with gaps of 4 and 6, gives steps of 84 and 96, so cell (2, 1) sits at (268,
        /// 296).
        /// </summary>
        private void SetGLists()
        {
            for (int tire = 0; tire < tierGlistList.Count; tire++)
            {
                GList tiers = tierGlistList[tire] as GList;
                tiers.itemRenderer = RenderListItem;
                tiers.onClickItem.Add(onClickItem);
                Vector2Int xy = com.levelCom.GetMaxXYByTier(tire);
                tiers.numItems = xy.x * xy.y;

                var startX = tiers.position.x;
                var startY = tiers.position.y;
                // Measured only while skewingx is still 0, which means the first list needs at
                // least one item when this runs.
                if (0 == skewingx)
                {
                    var firstItem = tiers.GetChildAt(0);
                    skewingx = firstItem.width + tiers.columnGap;
                    skewingy = firstItem.height + tiers.lineGap;
                }

                for (int item = 0; item < tiers.numItems; item++)
                {
                    // Same key format that RenderListItem writes into item names.
                    var key = tire + "_" + item;
                    Vector2Int tier_xy = com.levelCom.GetXYByIndex(tire, item);
                    var itemPos = new Vector2(startX + skewingx * tier_xy.x, startY + skewingy * tier_xy.y);
                    com.AddItemPosition(key, itemPos);
                }
            }
        }

        /// <summary>
        /// Resizes every tier list to its current grid size from levelCom, which redraws its items,
        /// and sets the moving buttons' background to levelCom.bg_string. It runs from OnCreate, on
        /// MSG_OnRefreshMapActivity and after a successful refresh ad.
        /// </summary>
        public void RefreshMapActivity()
        {
            for (int tire = 0; tire < tierGlistList.Count; tire++)
            {
                GList tiers = tierGlistList[tire] as GList;
                Vector2Int xy = com.levelCom.GetMaxXYByTier(tire);
                tiers.numItems = xy.x * xy.y;
            }
            for (int item = 0; item < moveItemList.Count; item++)
            {
                GLoader bg = (moveItemList[item] as GButton).GetChild("bg").asLoader;
                bg.url = this.com.levelCom.bg_string;
            }
        }

        private void OnRefreshMapActivity(MsgData obj)
        {
            RefreshMapActivity();
        }

        /// <summary>
        /// Handles one changed cell, given by the message's "index" and "tire" entries. It collects
        /// that cell plus any visible cells in each lower-numbered tier at offsets set by the tier
        /// gap, then redraws all of them.
        /// </summary>
        private void OnSetMapItem(MsgData obj)
        {
            setItemList.Clear();
            int index = obj.GetInt("index");
            int tier = obj.GetInt("tire");
            setItemList.Add(new Vector2Int(tier, index));
            Vector2Int xy = com.levelCom.GetXYByIndex(tier, index);
            int diff = 0;

            // For each lower tier, the gap diff sets the shape. An even gap checks one cell
            // shifted by diff/2 on both axes; an odd gap checks the 2x2 block that starts at that
            // shift. Example: cell (2, 1) in tier 3 checks (2,1), (3,1), (2,2) and (3,2) in tier
            // 2, (3,2) in tier 1, and (3,2), (4,2), (3,3) and (4,3) in tier 0.
            for (int tire = 0; tire < tier; tire++)
            {
                Vector2Int txy = com.levelCom.GetMaxXYByTier(tire);
                diff = tier - tire;
                if (diff % 2 == 0)
                {
                    int add = diff / 2;
                    int left = xy.x + add;
                    int right = xy.y + add;

                    // Cells outside the lower tier's grid are skipped, and only cells that
                    // levelCom reports as visible are added.
                    if(left >= 0 && right >= 0 && left < txy.x && right < txy.y)
                    {
                        int add_index = com.levelCom.GetIndexByXY(tire, left, right);
                        var visible = com.levelCom.GetVisible(tire, add_index);
                        if (visible)
                        {
                            setItemList.Add(new Vector2Int(tire, add_index));
                        }
                    }
                    
                }
                else
                {
                    int add = diff / 2;
                    int left = xy.x + add;
                    int right = xy.y + add;

                    if (left >= 0 && right >= 0 && left < txy.x && right < txy.y)
                    {
                        int add_index = com.levelCom.GetIndexByXY(tire, left, right);
                        var visible = com.levelCom.GetVisible(tire, add_index);
                        if (visible)
                        {
                            setItemList.Add(new Vector2Int(tire, add_index));
                        }
                    }
                    
                    int left1 = left + 1;
                    int right1 = right;
                    if (left1 >= 0 && right1 >= 0 && left1 < txy.x && right1 < txy.y)
                    {
                        int add_index1 = com.levelCom.GetIndexByXY(tire, left1, right1);
                        var visible1 = com.levelCom.GetVisible(tire, add_index1);
                        if (visible1)
                        {
                            setItemList.Add(new Vector2Int(tire, add_index1));
                        }
                    }

                    int left2 = left;
                    int right2 = right + 1;
                    if (left2 >= 0 && right2 >= 0 && left2 < txy.x && right2 < txy.y)
                    {
                        int add_index2 = com.levelCom.GetIndexByXY(tire, left2, right2);
                        var visible2 = com.levelCom.GetVisible(tire, add_index2);
                        if (visible2)
                        {
                            setItemList.Add(new Vector2Int(tire, add_index2));
                        }
                    }

                    int left3 = left + 1;
                    int right3 = right + 1;
                    if (left3 >= 0 && right3 >= 0 && left3 < txy.x && right3 < txy.y)
                    {
                        int add_index3 = com.levelCom.GetIndexByXY(tire, left3, right3);
                        var visible3 = com.levelCom.GetVisible(tire, add_index3);
                        if (visible3)
                        {
                            setItemList.Add(new Vector2Int(tire, add_index3));
                        }
                    }
                }
            }

            // x holds the tire and y the index; the child at that index in that tier's list is
            // redrawn.
            for (int i = 0; i < setItemList.Count; i++)
            {
                Vector2Int tier_index_add = (Vector2Int)setItemList[i];
                var glist = tierGlistList[tier_index_add.x] as GList;
                RenderListItem(tier_index_add.y, glist.GetChildAt(tier_index_add.y));
            }
        }

        #endregion

        #region win press-------------------------------------------------------------------------win press

        private void onClickMenu()
        {
            ScriptConst.UIM.Open(new MenuPage(), true);
        }

        private void OnUndo()
        {
            com.levelCom.Undo();
        }

        /// <summary>
        /// Plays an interstitial ad. Only on success does it call levelCom.RandomItem and redraw
        /// the map; on failure the player sees the localized ad_fail text and a failure log is sent
        /// with code 2.
        /// </summary>
        private void onRefresh()
        {
            InterADCom ad = ScriptConst.ADEntity.GetOrNewCom(typeof(InterADCom)) as InterADCom;
            ad.Play(r =>
            {
                Log.Debug($"【MainPage-onRefresh】Play inter AD : {r}");
                if (r)
                {
                    com.levelCom.RandomItem();
                    RefreshMapActivity();
                }
                else
                {
                    PubUtils.ShowScrollMsg(ScriptConst.I18nM.GetString("ad_fail"));
                    (ScriptConst.Game.GetCom(typeof(GameListenerCom)) as GameListenerCom).SendLog_Play_Fail(this, 2);
                }
            });
        }

        /// <summary>
        /// Same pattern with a rewarded ad: success calls levelCom.Prompt, failure shows ad_fail
        /// and logs code 1.
        /// </summary>
        private void OnPrompt()
        {
            RewardADCom ad = ScriptConst.ADEntity.GetOrNewCom(typeof(RewardADCom)) as RewardADCom;
            ad.Play(r =>
            {
                Log.Debug($"【MainPage-OnPrompt】Play reward AD : {r}");
                if (r)
                {
                    com.levelCom.Prompt();
                }
                else
                {
                    PubUtils.ShowScrollMsg(ScriptConst.I18nM.GetString("ad_fail"));
                    (ScriptConst.Game.GetCom(typeof(GameListenerCom)) as GameListenerCom).SendLog_Play_Fail(this, 1);
                }
            });
        }

        /// <summary>
        /// Item renderer for all tier lists, also used for the single-cell redraws in OnSetMapItem.
        /// The tire comes from the last character of the parent list's name (tier3 gives 2), so it
        /// relies on list names that end in one digit. The item is renamed "tire_index" so that
        /// onClickItem can parse it.
        /// </summary>
        private void RenderListItem(int index, GObject obj)
        {
            if (null == obj)
                return;
            int tire = int.Parse(obj.parent.name[obj.parent.name.Length-1].ToString()) - 1;
            bool visible = com.levelCom.GetVisible(tire, index);
            GButton item = obj.asButton;
            item.name = tire + "_" + index;
            GLoader bg = item.GetChild("bg").asLoader;
            bg.url = this.com.levelCom.bg_string;
            // A cell that turns invisible while still touchable is hidden and disabled, and
            // returns without an icon update. An invisible cell that is already untouchable goes
            // to the else branch and still gets its touchable state and icon set below.
            if (!visible && obj.touchable)
            {
                obj.touchable = visible;
                obj.visible = visible;
                return;
            }
            else
            {
                obj.visible = visible;
            }
            bool touchable = com.levelCom.GetTouchable(tire, index);
            obj.touchable = touchable;
            item.icon = this.com.levelCom.GetFoodName(tire, index);
            GObject mash = item.GetChild("mash");
            // The mash overlay is shown exactly on the cells that cannot be clicked.
            mash.visible = !touchable;
        }

        /// <summary>
        /// Passes a click to levelCom.SetActivity only when levelCom.JudgeCan allows it; the tire
        /// and index are parsed back from the item name that RenderListItem wrote.
        /// </summary>
        private void onClickItem(EventContext context)
        {
            GButton item = context.data as GButton;
            if(item != null)
            {
                if (click_cko)
                {
                    // Held false for the length of the call, so a re-entrant click during
                    // SetActivity is ignored.
                    click_cko = false;

                    GameMainCom com = ScriptConst.Game.MainCom as GameMainCom;
                    if (com.levelCom.JudgeCan())
                    {
                        string[] str = item.name.Split('_');
                        int tire = int.Parse(str[0]);
                        int index = int.Parse(str[1]);
                        com.levelCom.SetActivity(tire, index);
                    }
                    click_cko = true;
                }
            }
        }
        #endregion win press-------------------------------------------------------------------------win press

        private void changeProps(MsgData msg)
        {
            if (null == msg)
                return;
            string key = msg.GetString("name");
            int value = msg.GetInt("value");
            int change = msg.GetInt("change");
            Log.Debug(string.Format("change prop: {0}, value: {1}, change: {2}", key, value, change));
            if (key.Equals("Energy"))
            {
                // The bar first jumps to the old value and then tweens to the new one over 0.5 s,
                // both with the +1 offset. Example: value 5 with change -1 starts at 7 and ends at
                // 6.
                pro.value = value - change + 1;
                pro.TweenValue(value + 1, 0.5f);
            }
            else if (key.Equals("Gold"))
            {
                coinLabel.title = value.ToString();
            }
            else if (key.Equals("Level"))
            {
                // Shows com.currentLevel rather than the message value.
                lvTxt.text = com.currentLevel.ToString();
            }
        }

        /// <summary>
        /// On each level start, disposes the guide pointer if one exists and refreshes the level
        /// label.
        /// </summary>
        private void resetGame(MsgData msg)
        {
            if(null != guideCom)
            {
                guideCom.Dispose();
            }

            lvTxt.text = com.currentLevel.ToString();
        }

        /// <summary>
        /// Sets the energy countdown text from User.RemainRecoverTime each time it is called, and
        /// returns 1.
        /// </summary>
        public float OnFrame()
        {
            proTxt.text = PubUtils.FormatTime(ScriptConst.User.RemainRecoverTime);
            return 1;
        }
        /// <summary>
        /// Shows the money button only when ScriptConst.UserSource is "AD", using the jp or kr icon
        /// for those languages and the en icon otherwise. On level 2 it also replaces any guide
        /// pointer with a new one placed next to the button. Every call ends by logging the
        /// button's visibility to the server.
        /// </summary>
        private void changeUserSource(MsgData msg)
        {
            Log.Debug("UserSource: " + ScriptConst.UserSource);
            if ("AD".Equals(ScriptConst.UserSource))
            {
                moneyBtn.visible = true;
                if (ScriptConst.Lang.Equals("jp") || ScriptConst.Lang.Equals("kr"))
                {
                    moneyBtn.icon = "ui://TripleMatchingLegendUI/icon_" + ScriptConst.Lang;
                }
                else
                {
                    moneyBtn.icon = "ui://TripleMatchingLegendUI/icon_en";
                }

                if (null != com.levelCom && com.currentLevel == 2)
                {
                    guideCom?.Dispose();
                    guideCom = ScriptConst.UIM.CreateObject("com_guide").asCom;
                    guideCom.rotation = -120;
                    guideCom.SetXY(moneyBtn.x + 150, moneyBtn.y - 120);
                    view.AddChild(guideCom);
                }
            }
            else
                moneyBtn.visible = false;

            GameServerUtils.SendLog("ui.show_money", string.Format("btn_visible={0}", moneyBtn.visible));
        }

        /// <summary>
        /// Asks the server for money info; the first callback opens the got_it_tip2 message page
        /// and the second opens PayPage.
        /// </summary>
        private void onClickMoney()
        {
            GameServerUtils.GetMoneyInfo(() =>
            {
                PubUtils.OpenMsgPage("got_it_tip2");
            },
            () =>
            {
                ScriptConst.UIM.Open(new PayPage(), true);
            });
        }

        /// <summary>
        /// Same guide placement as in changeUserSource, run on MSG_OnGuideExecute for AD users on
        /// level 2.
        /// </summary>
        private void changeGuide(MsgData obj)
        {
            if (com.currentLevel == 2 && "AD".Equals(ScriptConst.UserSource))
            {
                guideCom?.Dispose();
                guideCom = ScriptConst.UIM.CreateObject("com_guide").asCom;
                guideCom.rotation = -120;
                guideCom.SetXY(moneyBtn.x + 150, moneyBtn.y - 120);
                view.AddChild(guideCom);
            }
        }

        /// <summary>
        /// Flies six coin icons from 100 px above the screen centre to the money button along
        /// random curved paths. Icon i takes 0.5 s plus (6 - i) / 10, so i = 0 takes 1.1 s and i =
        /// 5 takes 0.6 s. Each arrival disposes its icon and plays the view's tt_money transition.
        /// </summary>
        private void flyEffect(MsgData msg)
        {
            string lang = "en";
            if (ScriptConst.Lang.Equals("jp") || ScriptConst.Lang.Equals("kr"))
            {
                lang = ScriptConst.Lang;
            }

            Vector2 startPos = new Vector2(GRoot.inst.width / 2, GRoot.inst.height / 2 - 100);
            Vector2 endPos = moneyBtn.position;
            int count = 6;
            float time = 1;

            for (int i = 0; i < count; i++)
            {
                GImage img = ScriptConst.UIM.AddObject("icon_" + lang, startPos).asImage;

                // Scales over the first half of the time, then shrinks to 0.7 over the second
                // half.
                img.TweenScale(Vector2.one, time / 2).OnComplete(()=> {
                    img.TweenScale(Vector2.one*0.7f, time/2);
                });

                GPath path = createPath(startPos, endPos);
                img.TweenMove(endPos, time / 2 + (count - i) / 10f).SetPath(path).SetEase(EaseType.Linear).OnComplete(() =>
                {
                    img.Dispose();
                    view.GetTransition("tt_money").Play();
                });
            }
            ScriptConst.AudioM.PlaySound("sound_fly_money");
        }

        /// <summary>
        /// path动画
        /// </summary>
        private GPath createPath(Vector2 startPos, Vector2 endPos)
        {
            // Builds a four-point path: the start, one of three random points around and above the
            // start, the midpoint shifted by -100 to 99 px sideways, and the end. Integer
            // Random.Range excludes its maximum, so the index is 0, 1 or 2.
            GPath path = new GPath();
            Vector2 midPos = (startPos + endPos) / 2;
            path.Clear();
            GPathPoint point0 = new GPathPoint(startPos);
            GPathPoint[] point1 = new GPathPoint[3]
            {
            new GPathPoint(startPos + new Vector2(Random.Range(0, 200), Random.Range(-200, 0))),
            new GPathPoint(startPos + new Vector2(Random.Range(-200, 200), Random.Range(-300, 0))),
            new GPathPoint(startPos + new Vector2(Random.Range(-100, 100), Random.Range(-100, 0)))
            };
            GPathPoint point2 = new GPathPoint(midPos + new Vector2(Random.Range(-100, 100), 0));
            GPathPoint point3 = new GPathPoint(endPos);
            path.Create(point0, point1[Random.Range(0, 3)], point2, point3);
            return path;
        }

    }
}
