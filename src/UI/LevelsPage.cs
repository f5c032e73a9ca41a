/*
 * Shows a scrolling level chooser with ScriptConst.TotalNum entries, where item index i stands for
 * level i + 1. Levels below the user's current level are open, the current level is selected and
 * open, and later levels are locked because touch is turned off. Clicking an open level calls
 * GameMainCom.SetLevel with the number parsed from the button name and then closes. An
 * interstitial ad must succeed first when Energy is -1 or less and LastEnergy is -1.
 */
using UnityEngine;
using FairyGUI;
using Mirage.Sys;
using Nuts.ELNEVAN.Game;
using Nuts.PPA.Com.AppLovin;
using ELNEVAN.TripleMatchingLegend.Com;
using ELNEVAN.TripleMatchingLegend.Utils;

namespace ELNEVAN.TripleMatchingLegend.UI
{
    /// <summary>
    /// 关卡弹窗
    /// </summary>
    public class LevelsPage : IDialog
    {
        private GComponent view;
        private GList list;

        public void OnCreate(GComponent root)
        {
            this.view = root;
            root.GetChild("btn_back").onClick.Add(this.onClickClose);

            root.GetChild("txt_title").asTextField.text = ScriptConst.I18nM.GetString("choose_lv");
            // The background sprite is loaded through GameConst.Res under game_bg and wrapped in
            // an NTexture for the loader.
            root.GetChild("bg").asLoader.texture = new NTexture((Sprite)GameConst.Res.Load("game_bg", typeof(Sprite)));

            this.list = root.GetChild("list").asList;
            // Virtual mode reuses item objects, so RenderListItem sets selected, touchable, title
            // colour and icon in every branch instead of only the values that differ.
            this.list.SetVirtual();
            this.list.itemRenderer = RenderListItem;
            this.list.onClickItem.Add(this.onClickItem);

            this.list.numItems = ScriptConst.TotalNum;
            // Scrolls to the current level, at index Level - 1, since item index i shows level i + 1.
            this.list.ScrollToView(ScriptConst.User.UserData.Level - 1, true);
        }

        public void OnDestroy()
        {

        }

        private void onClickClose()
        {
            ScriptConst.UIM.Close(this.view);
        }

        private void RenderListItem(int index, GObject obj)
        {
            int num = index + 1;
            string str = num.ToString();
            GButton btn = obj.asButton;
            // The name holds the level number as text, which onClickItem later reads back with
            // int.Parse.
            btn.name = str;
            btn.title = str;
            GLoader icon = btn.GetChild("n0").asLoader;

            // For example, with Level 5, items 1 to 4 use lv_bg0, item 5 uses lv_bg1 and is
            // selected, and items from 6 on use lv_bg2 and cannot be clicked.
            if (num < ScriptConst.User.UserData.Level)
            {
                btn.selected = false;
                btn.touchable = true;
                btn.titleColor = new Color(0.5647059f, 0.1882353f, 0.07058824f);
                icon.url = "ui://TripleMatchingLegendUI/lv_bg0";
            }
            else if (num == ScriptConst.User.UserData.Level)
            {
                btn.selected = true;
                btn.touchable = true;
                btn.titleColor = new Color(0.5647059f, 0.1882353f, 0.07058824f);
                icon.url = "ui://TripleMatchingLegendUI/lv_bg1";
            }
            else
            {
                btn.selected = false;
                btn.touchable = false;
                btn.titleColor = new Color(0.19607843f, 0.09411765f, 0.06666667f);
                icon.url = "ui://TripleMatchingLegendUI/lv_bg2";
            }
        }

        private void onClickItem(EventContext context)
        {
            GButton btn = context.data as GButton;
            if (btn != null)
            {
                if (ScriptConst.User.UserData.Energy <= -1 && ScriptConst.User.LastEnergy == -1)
                {
                    ((InterADCom)ScriptConst.ADEntity.GetOrNewCom(typeof(InterADCom))).Play((bool r) =>
                    {
                        Log.Debug("【LevelsPage】Play inter AD : " + r);
                        if (r)
                        {
                            ((GameMainCom)ScriptConst.Game.MainCom).SetLevel(int.Parse(btn.name));
                            // Closes only after the ad succeeds; on failure the dialog stays open
                            // and a failure log with code 2 is sent.
                            ScriptConst.UIM.Close(this.view);
                        }
                        else
                        {
                            PubUtils.ShowScrollMsg(ScriptConst.I18nM.GetString("ad_fail"));
                            ((GameListenerCom)ScriptConst.Game.GetCom(typeof(GameListenerCom))).SendLog_Play_Fail(this, 2);
                        }
                    });
                }
                else
                {
                    ((GameMainCom)ScriptConst.Game.MainCom).SetLevel(int.Parse(btn.name));
                    ScriptConst.UIM.Close(this.view);
                }
            }
        }
    }
}
