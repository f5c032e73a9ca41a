/*
 * Shows a dialog that offers a fixed coin amount for watching a reward ad. The amount arrives
 * through the constructor and is kept for the ad callback. The receive button starts the ad and
 * closes the dialog at once, and a successful ad later credits the coins and calls the level
 * component's Undo.
 */
using FairyGUI;
using Mirage.Sys;
using Nuts.PPA.Com.AppLovin;
using ELNEVAN.TripleMatchingLegend.Utils;
using ELNEVAN.TripleMatchingLegend.Com;

namespace ELNEVAN.TripleMatchingLegend.UI
{
    /// <summary>
    /// 免费领取金币弹窗
    /// </summary>
    public class CoinBuyPage : IDialog
    {
        private GComponent view;
        private int coin;

        public CoinBuyPage(int coin)
        {
            this.coin = coin;
        }

        public void OnCreate(GComponent root)
        {
            this.view = root;
            // Any tap on the root reaches onClickClose, which closes the dialog only when the
            // touched object is named close.
            root.onClick.Add(this.onClickClose);
            root.GetChild("bg").asLabel.title = ScriptConst.I18nM.GetString("free_coin");

            // Shows the amount with a plus sign; for example, coin 50 gives +50.
            root.GetChild("txt").asTextField.text = "+" + this.coin;

            GButton btn = root.GetChild("btn").asButton;
            btn.title = ScriptConst.I18nM.GetString("receive");
            btn.onClick.Add(this.onClick);
        }

        public void OnDestroy()
        {
        }

        private void onClickClose()
        {
            if (GRoot.inst.touchTarget.name.Equals("close"))
            {
                ScriptConst.UIM.Close(this.view);
            }
        }

        private void onClick()
        {
            ((RewardADCom)ScriptConst.ADEntity.GetOrNewCom(typeof(RewardADCom))).Play((bool r) =>
            {
                Log.Debug("【CoinBuyPage】Play reward AD : " + r);
                // On failure nothing is credited, a message is shown and a failure log is sent
                // with code 1.
                if (r)
                {
                    ScriptConst.User.ChangeGold(this.coin, true);
                    ((GameMainCom)ScriptConst.Game.MainCom).levelCom.Undo();
                }
                else
                {
                    PubUtils.ShowScrollMsg(ScriptConst.I18nM.GetString("ad_fail"));
                    ((GameListenerCom)ScriptConst.Game.GetCom(typeof(GameListenerCom))).SendLog_Play_Fail(this, 1);
                }
            });
            ScriptConst.UIM.Close(this.view);
        }
    }
}
