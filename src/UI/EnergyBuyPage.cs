/*
 * Shows a dialog that grants energy for watching a reward ad while the user still has free claims
 * left. OnCreate hides the close button and turns off the receive button when
 * RemainRewardEnergyCount is zero or below. onClick plays the ad, and on success it adds energy,
 * updates the free-claim state, asks the level component to show its win page and then closes.
 */
using FairyGUI;
using Mirage.Sys;
using Nuts.PPA.Com.AppLovin;
using ELNEVAN.TripleMatchingLegend.Com;
using ELNEVAN.TripleMatchingLegend.Utils;

namespace ELNEVAN.TripleMatchingLegend.UI
{
    /// <summary>
    /// 免费获取体力值弹窗
    /// </summary>
    public class EnergyBuyPage : IDialog
    {
        private GComponent view;
        private GTextField leftTxt;

        public void OnCreate(GComponent root)
        {
            this.view = root;
            GLabel bg = root.GetChild("bg").asLabel;
            bg.GetChild("close").visible = false;

            bg.title = ScriptConst.I18nM.GetString("free_energy");

            root.GetChild("txt_energy").asTextField.text = "+2";

            GButton btn = root.GetChild("btn").asButton;
            btn.title = ScriptConst.I18nM.GetString("receive");
            btn.onClick.Add(this.onClick);

            this.leftTxt = root.GetChild("txt").asTextField;
            this.leftTxt.text = ScriptConst.I18nM.GetString("free_energy_left_count", ScriptConst.User.RemainRewardEnergyCount);
            // Touchable and grayed come from the same count so that a disabled button also looks
            // disabled; for example, count 0 gives touchable false and grayed true.
            btn.touchable = ScriptConst.User.RemainRewardEnergyCount > 0;
            btn.grayed = ScriptConst.User.RemainRewardEnergyCount <= 0;
        }

        public void OnDestroy()
        {

        }

        private void onClick()
        {
            ((RewardADCom)ScriptConst.ADEntity.GetOrNewCom(typeof(RewardADCom))).Play((bool r) =>
            {
                Log.Debug("【EnergyBuyPage】Play reward AD : " + r);
                if (r)
                {
                    ScriptConst.User.ChangeEnergy(ScriptConst.InitData.AdvertiseEnergyAdd, false, null);
                    ScriptConst.User.ChangeFreePower();
                    ((GameMainCom)ScriptConst.Game.MainCom).levelCom.ShowWinPage();
                    // The dialog stays open when the ad fails, so the user can try again; it
                    // closes only after a successful ad.
                    ScriptConst.UIM.Close(this.view);
                }
                else
                {
                    PubUtils.ShowScrollMsg(ScriptConst.I18nM.GetString("ad_fail"));
                    ((GameListenerCom)ScriptConst.Game.GetCom(typeof(GameListenerCom))).SendLog_Play_Fail(this, 1);
                }
            });
        }
    }
}
