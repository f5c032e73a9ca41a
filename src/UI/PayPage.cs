/*
 * Shows a cash-out dialog whose balance counts up from a random start to the amount the server
 * reports. OnCreate fills in localized texts, picks a currency image by language, parses the
 * server money into max and registers with ObjectBus so OnFrame runs. OnFrame steps the shown
 * amount toward max over 20 calls and then unregisters. The confirm button asks the server for the
 * money again and either reports how much is still missing or opens BindPage. Closing the dialog
 * plays an interstitial ad.
 */
using System;
using System.Globalization;
using ELNEVAN.TripleMatchingLegend.Utils;
using FairyGUI;
using Mirage.Msg;
using Mirage.Sys;
using Mirage.Unity.Core;
using Nuts.PPA.Com.AppLovin;
using UnityEngine;
using Random = UnityEngine.Random;

namespace ELNEVAN.TripleMatchingLegend.UI
{
    public class PayPage : IDialog, IOnFrame
    {
        private GComponent view;

        private GTextField moneyTxt;
        /// <summary>
        /// Stays 0 when the server money string is empty.
        /// </summary>
        private float      max;
        
        private int times = 20;
        private float current;
        private float tick;

        public void OnCreate(GComponent root)
        {
            view = root;
            
            root.onClick.Add(onClickClose);

            GLabel bg = root.GetChild("bg").asLabel;
            bg.title = ScriptConst.I18nM.GetString("pay_cash");

            GLoader loader = root.GetChild("loader_money").asLoader;
            moneyTxt = root.GetChild("txt_money").asTextField;
            GTextField txt_lang = root.GetChild("txt_lang").asTextField;
            // Only kr and jp have their own currency image; every other language uses the en one.
            if (ScriptConst.Lang.Equals("kr") || ScriptConst.Lang.Equals("jp"))
            {
                loader.url = "ui://TripleMatchingLegendUI/money_" + ScriptConst.Lang;
            }
            else
            {
                loader.url = "ui://TripleMatchingLegendUI/money_en";
            }

            txt_lang.text = ScriptConst.I18nM.GetString("cash_unit");

            GTextField tip_1 = root.GetChild("txt_tip1").asTextField;
            tip_1.text = ScriptConst.I18nM.GetString("pay_cash_tip1");
            GTextField tip_2 = root.GetChild("txt_tip2").asTextField;
            tip_2.text = ScriptConst.I18nM.GetString("pay_cash_tip2", (int)ScriptConst.MaxMoney);

            GButton btn = root.GetChild("btn").asButton;
            btn.onClick.Add(onClick);
            btn.title = ScriptConst.I18nM.GetString("got_it");

            if (!string.IsNullOrEmpty(GameServerUtils.ServerData.money))
            {
                max = float.Parse(GameServerUtils.ServerData.money, CultureInfo.InvariantCulture);
            }

            // With max 10 the start lands between 0 and 9; when max is below 1 the upper bound
            // goes negative, and the clamp below keeps the start at 0 or more.
            current = Random.Range(0, max - 1);
            if (current < 0)
            {
                current = 0;
            }
            moneyTxt.text = current.ToString();
            tick = 0;
            
            ObjectBus.Add(this);
        }

        public void OnDestroy()
        {
            ObjectBus.Remove(this);
        }

        private void onClickClose()
        {
            string name = GRoot.inst.touchTarget.name;
            // UIManager names each dialog view '<TypeName>.<n>', so a touch on the view itself
            // matches GetType().Name and closes the dialog, as does a touch on any child named
            // 'close'.
            if (name.Equals("close") || name.Contains(GetType().Name))
            {
                ScriptConst.UIM.Close(view);
                (ScriptConst.ADEntity.GetOrNewCom(typeof(InterADCom)) as InterADCom).Play(delegate(bool r)
                {
                    Log.Debug("【PayPage】Play inter AD : " + r);
                    if (!r)
                    {
                        // A failed ad is reported as type 2, which GameListenerCom logs as an
                        // interstitial play failure, throttled per dialog instance.
                        PubUtils.ShowScrollMsg(ScriptConst.I18nM.GetString("ad_fail"));
                        ((Com.GameListenerCom)ScriptConst.Game.GetCom(typeof(Com.GameListenerCom))).SendLog_Play_Fail(this, 2);
                    }
                });
            }
        }

        private void onClick()
        {
            GameServerUtils.GetMoneyInfo(delegate
            {
                PubUtils.OpenMsgPage("got_it_tip2");
            }, delegate
            {
                if (string.IsNullOrEmpty(GameServerUtils.ServerData.money))
                {
                    return;
                }

                // Example: with MaxMoney 100 and server money 37.5, the message shows 63 still
                // needed (62.5 rounded up).
                if (float.Parse(GameServerUtils.ServerData.money, CultureInfo.InvariantCulture) < ScriptConst.MaxMoney)
                {
                    PubUtils.ShowScrollMsg(ScriptConst.I18nM.GetString("pay_cash_tip3",
                        Mathf.CeilToInt(ScriptConst.MaxMoney - float.Parse(GameServerUtils.ServerData.money, CultureInfo.InvariantCulture))));
                }
                else
                {
                    ScriptConst.UIM.Open(new BindPage());
                }
            });
        }

        public float OnFrame()
        {
            tick++;
            
            // current never changes here, so each call shows current + (max - current) * tick /
            // 20: with current 4 and max 10, tick 5 shows 5.50 in the two-decimal F format.
            float add = (max - current) / times;
            moneyTxt.text = string.Format("{0:F}", current + add * tick);
            
            
            // The last step writes max itself and removes this page from ObjectBus, so counting
            // stops after 20 calls.
            if (tick >= times)
            {
                moneyTxt.text = max.ToString();
                ObjectBus.Remove(this);
            }

            return 0.02f;
        }
    }
}
