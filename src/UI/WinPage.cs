/*
 * Shows the level-complete dialog with a gold reward and, for players whose source is 'AD', a cash
 * amount that arrives later. OnCreate sets up the visuals by user source and level, subscribes to
 * OnLevelMoney on the game entity and schedules the win sound. onPassLevel fills in the cash text
 * when that message comes. Both buttons grant gold, open the next level through GameMainCom and
 * close the view, the video button only after a reward ad succeeds. OnDestroy unsubscribes and may
 * trigger the money fly effect.
 */
using ELNEVAN.TripleMatchingLegend.Config;
using ELNEVAN.TripleMatchingLegend.Utils;
using FairyGUI;
using Mirage.Msg;
using Mirage.Sys;
using Mirage.Unity.Core;
using Nuts.PPA.Com.AppLovin;
using System.Globalization;

using UnityEngine;

namespace ELNEVAN.TripleMatchingLegend.UI
{
    public class WinPage:IDialog
    {
        private GComponent view;
        private GLoader    moneyLoader;
        private GTextField moneyTxt;

        /// <summary>
        /// Set only by onPassLevel; it stays 0 when no money arrives, and OnDestroy then skips the
        /// fly effect.
        /// </summary>
        private float levelMoney;

        public void OnCreate(GComponent root)
        {
            view = root;

            moneyLoader = root.GetChild("loader_money").asLoader;
            moneyTxt = root.GetChild("txt_money").asTextField;
            GImage coin = root.GetChild("coin").asImage;
            GObject tipbg = root.GetChild("bg_tip1");
            GTextField tipText = root.GetChild("txt_tip1").asTextField;
            if ("AD".Equals(ScriptConst.UserSource))
            {
                moneyLoader.visible = true;
                moneyTxt.visible = true;
                coin.visible = false;
                string lang = "en";
                if (ScriptConst.Lang.Equals("jp")|| ScriptConst.Lang.Equals("kr"))
                {
                    lang = ScriptConst.Lang;
                }

                moneyLoader.url = "ui://TripleMatchingLegendUI/money_" + lang;
                // Placeholder until onPassLevel replaces it with the real amount.
                moneyTxt.text = "???"+ScriptConst.I18nM.GetString("cash_unit");

                tipbg.visible = true;
                tipText.visible = true;
                // Thresholds by saved level: level 3 shows the prize at 5, level 7 at 10, and
                // level 10 or more the general tip.
                if (ScriptConst.User.UserData.Level<5)
                {
                    tipText.text = ScriptConst.I18nM.GetString("grand_prize",5);
                }else if (ScriptConst.User.UserData.Level < 10)
                {
                    tipText.text = ScriptConst.I18nM.GetString("grand_prize", 10);
                }
                else
                {
                    tipText.text = ScriptConst.I18nM.GetString("pay_cash_tip1");
                }
            }
            else
            {
                moneyLoader.visible = false;
                moneyTxt.visible = false;
                coin.visible = true;
                tipbg.visible = false;
                tipText.visible = false;
            }

            GTextField txt_coin = root.GetChild("txt_coin").asTextField;
            txt_coin.text = "+" + ScriptConst.InitData.goldReward;

            GButton triple = root.GetChild("btn_video").asButton;
            triple.onClick.Add(onClickVideo);
            triple.title = ScriptConst.I18nM.GetString("triple");
            
            GButton once = root.GetChild("btn_once").asButton;
            once.GetChild("n0").visible = false;
            once.onClick.Add(onClickOnce);
            once.title = ScriptConst.I18nM.GetString("continue_game");

            ScriptConst.Game.AddListener(MsgConfig.OnLevelMoney,onPassLevel);

            MirageEngine.DelayInvoke(0.3f, () => { ScriptConst.AudioM.PlaySound("sound_win"); });
        }
        
        public void OnDestroy()
        {
            ScriptConst.Game.RemoveListener(MsgConfig.OnLevelMoney,onPassLevel);
            // Fires only for AD users who were actually sent a positive amount.
            if ("AD".Equals(ScriptConst.UserSource)&&levelMoney>0)
            {
                ScriptConst.User.Entity.SendMsg(new MsgData(MainPage.MSG_MoneyFlyEffect));
            }
        }

        private void onClickVideo()
        {
            (ScriptConst.ADEntity.GetOrNewCom(typeof(RewardADCom)) as RewardADCom).Play(delegate(bool r)
                {
                    Log.Debug("【WinPage】Play reward AD : " + r);
                    if (r)
                    {
                        // Success pays three times the base gold and then follows the same path as
                        // onClickOnce.
                        ScriptConst.User.ChangeGold(ScriptConst.InitData.goldReward * 3, true);
                        ((Com.GameMainCom)ScriptConst.Game.MainCom).OpenNextLevel();
                        ScriptConst.UIM.Close(view);
                    }
                    else
                    {
                        // On failure the dialog stays open, and the failure is logged as type 1, a
                        // reward play failure, throttled per dialog instance by GameListenerCom.
                        PubUtils.ShowScrollMsg(ScriptConst.I18nM.GetString("ad_fail"));
                        ((Com.GameListenerCom)ScriptConst.Game.GetCom(typeof(Com.GameListenerCom))).SendLog_Play_Fail(this, 1);
                    }
                });
        }

        private void onClickOnce()
        {
            // OpenNextLevel runs before the close, so the next level, with its energy charge, is
            // already built when OnDestroy fires.
            ScriptConst.User.ChangeGold(ScriptConst.InitData.goldReward, true);
            ((Com.GameMainCom)ScriptConst.Game.MainCom).OpenNextLevel();
            ScriptConst.UIM.Close(view);
        }

        private void onPassLevel(MsgData msg)
        {
            string money = msg.GetString("money");
            if (!string.IsNullOrEmpty(money))
            {
                // Parsed with the invariant culture so '1.5' reads as 1.5 under any device locale;
                // the raw string, not the parsed value, is what gets displayed.
                levelMoney = float.Parse(money, CultureInfo.InvariantCulture);
            }
            moneyTxt.text =( string.IsNullOrEmpty(money)?"???":money )+ScriptConst.I18nM.GetString("cash_unit");
        }
    }
}
