/*
 * Shows the level-failed dialog with two choices: reset the level, or watch a reward ad to revive.
 * Reset goes through GameMainCom.ResetLevel, and an interstitial ad must succeed first when
 * UserData.Energy is -1 or less and LastEnergy is -1. Revive plays a reward ad and, on success,
 * calls the level component's VideoUndo. When any ad fails, the dialog stays open, a message is
 * shown and a failure log is sent.
 */
using FairyGUI;
using Mirage.Sys;
using Nuts.PPA.Com.AppLovin;
using ELNEVAN.TripleMatchingLegend.Com;
using ELNEVAN.TripleMatchingLegend.Utils;

namespace ELNEVAN.TripleMatchingLegend.UI
{
    /// <summary>
    /// 失败弹窗
    /// </summary>
    public class FailPage : IDialog
    {
        private GComponent view;

        public void OnCreate(GComponent root)
        {
            this.view = root;

            GButton btn = root.GetChild("btn_reset").asButton;
            btn.title = ScriptConst.I18nM.GetString("reset");
            btn.onClick.Add(this.onReset);

            GButton btn2 = root.GetChild("btn_video").asButton;
            btn2.title = ScriptConst.I18nM.GetString("relive");
            btn2.onClick.Add(this.onVideo);

            root.GetChild("prompt").asLabel.text = ScriptConst.I18nM.GetString("relive_tips");
        }

        public void OnDestroy()
        {
        }

        private void onReset()
        {
            // Both energy checks must hold for the ad to be required; for example, Energy -1 with
            // LastEnergy 0 skips the ad and resets directly.
            if (ScriptConst.User.UserData.Energy <= -1 && ScriptConst.User.LastEnergy == -1)
            {
                ((InterADCom)ScriptConst.ADEntity.GetOrNewCom(typeof(InterADCom))).Play((bool r) =>
                {
                    Log.Debug("【FailPage-onReset】Play inter AD : " + r);
                    if (r)
                    {
                        // Closes the dialog before resetting, in the same order as the branch
                        // without an ad below.
                        ScriptConst.UIM.Close(this.view);
                        ((GameMainCom)ScriptConst.Game.MainCom).ResetLevel();
                    }
                    else
                    {
                        // The log code is 2 on this interstitial path, while the reward path below
                        // passes 1.
                        PubUtils.ShowScrollMsg(ScriptConst.I18nM.GetString("ad_fail"));
                        ((GameListenerCom)ScriptConst.Game.GetCom(typeof(GameListenerCom))).SendLog_Play_Fail(this, 2);
                    }
                });
            }
            else
            {
                ScriptConst.UIM.Close(this.view);
                ((GameMainCom)ScriptConst.Game.MainCom).ResetLevel();
            }
        }

        private void onVideo()
        {
            ((RewardADCom)ScriptConst.ADEntity.GetOrNewCom(typeof(RewardADCom))).Play((bool r) =>
            {
                Log.Debug("【FailPage-onVideo】Play reward AD : " + r);
                if (r)
                {
                    GameMainCom game = (GameMainCom)ScriptConst.Game.MainCom;
                    // A successful reward ad revives the player by calling VideoUndo three times in
                    // a row.
                    for (int i = 0; i < 3; ++i)
                    {
                        game.levelCom.VideoUndo();
                    }

                    // Closes the dialog only after all the undo calls have run.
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
