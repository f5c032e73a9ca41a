/*
 * Turns ad and level-start events into server log entries. OnInit subscribes to eight reward and
 * interstitial ad events on the shared ad entity, and to the level-start message on its own game
 * entity. OnDestroy removes the same handlers under the same keys, so the two lists must stay in
 * step. Each handler reads one int from its message and forwards it to GameServerUtils.SendLog
 * under its own tag. Dialogs call SendLog_Play_Fail when an ad fails to play, and it limits how
 * often the same object's failures are reported.
 */
using Mirage.Msg;
using Mirage.Unity.Entity;
using Mirage.Unity.Core;
using ELNEVAN.TripleMatchingLegend.Utils;
using ELNEVAN.TripleMatchingLegend.Config;


namespace ELNEVAN.TripleMatchingLegend.Com
{
    public class GameListenerCom : IGameCom
    {
        /// <summary>
        /// Kept only so OnDestroy can unregister the level-start listener; OnDestroy clears it
        /// afterwards.
        /// </summary>
        private GameEntity entity;

        public void OnInit(GameEntity entity)
        {
            this.entity = entity;

            ScriptConst.ADEntity.AddListener("PlayStart@RewardADCom", PlayStart_RewardAD);
            ScriptConst.ADEntity.AddListener("PlayEnd@RewardADCom", PlayEnd_RewardAD);
            ScriptConst.ADEntity.AddListener("PlayFail@RewardADCom", PlayFail_RewardAD);
            ScriptConst.ADEntity.AddListener("LoadFail@RewardADCom", LoadFail_RewardAD);
            ScriptConst.ADEntity.AddListener("PlayStart@InterADCom", PlayStart_InterAD);
            ScriptConst.ADEntity.AddListener("PlayEnd@InterADCom", PlayEnd_InterAD);
            ScriptConst.ADEntity.AddListener("PlayFail@InterADCom", PlayFail_InterAD);
            ScriptConst.ADEntity.AddListener("LoadFail@InterADCom", LoadFail_InterAD);

            this.entity.AddListener(MsgConfig.MSG_OnLevelStart, OnLevelStart);

        }
        public void OnDestroy()
        {
            ScriptConst.ADEntity.RemoveListener("PlayStart@RewardADCom", PlayStart_RewardAD);
            ScriptConst.ADEntity.RemoveListener("PlayEnd@RewardADCom", PlayEnd_RewardAD);
            ScriptConst.ADEntity.RemoveListener("PlayFail@RewardADCom", PlayFail_RewardAD);
            ScriptConst.ADEntity.RemoveListener("LoadFail@RewardADCom", LoadFail_RewardAD);
            ScriptConst.ADEntity.RemoveListener("PlayStart@InterADCom", PlayStart_InterAD);
            ScriptConst.ADEntity.RemoveListener("PlayEnd@InterADCom", PlayEnd_InterAD);
            ScriptConst.ADEntity.RemoveListener("PlayFail@InterADCom", PlayFail_InterAD);
            ScriptConst.ADEntity.RemoveListener("LoadFail@InterADCom", LoadFail_InterAD);

            this.entity.RemoveListener(MsgConfig.MSG_OnLevelStart, OnLevelStart);


            entity = null;
        }

        /// <summary>
        /// Handles MSG_OnLevelStart, which GameMainCom.SetLevel sends with a 'level' int, so a
        /// restart of the same level is logged again.
        /// </summary>
        private void OnLevelStart(MsgData obj)
        {
            int level = obj.GetInt("level");
            GameServerUtils.SendLog("level.start", "level=" + level);
        }

        #region AD事件监听
        /// <summary>
        /// Start and end events carry a 'time' value; the fail handlers below read 'code' instead.
        /// </summary>
        private void PlayStart_RewardAD(MsgData obj)
        {
            int time = obj.GetInt("time");
            GameServerUtils.SendLog("ad.reward.start", "time=" + time);
        }

        private void PlayEnd_RewardAD(MsgData obj)
        {
            int time = obj.GetInt("time");
            GameServerUtils.SendLog("ad.reward.end", "time=" + time);
        }

        private void PlayFail_RewardAD(MsgData obj)
        {
            int code = obj.GetInt("code");
            GameServerUtils.SendLog("ad.reward.fail", "code=" + code);
        }

        private void LoadFail_RewardAD(MsgData obj)
        {
            int code = obj.GetInt("code");
            GameServerUtils.SendLog("ad.reward.load_error", "code=" + code);
        }

        private void PlayStart_InterAD(MsgData obj)
        {
            int time = obj.GetInt("time");
            GameServerUtils.SendLog("ad.inter.start", "time=" + time);
        }

        private void PlayEnd_InterAD(MsgData obj)
        {
            int time = obj.GetInt("time");
            GameServerUtils.SendLog("ad.inter.end", "time=" + time);
        }

        private void PlayFail_InterAD(MsgData obj)
        {
            int code = obj.GetInt("code");
            GameServerUtils.SendLog("ad.inter.fail", "code=" + code);
        }

        private void LoadFail_InterAD(MsgData obj)
        {
            int code = obj.GetInt("code");
            GameServerUtils.SendLog("ad.inter.load_error", "code=" + code);
        }

        #endregion

        /// <summary>
        /// Object and engine time of the last play-fail log actually sent; the time only changes on
        /// a send, so suppressed calls don't extend the window.
        /// </summary>
        private object play_failObj;
        private double play_failTime;

        /// <summary>
        /// 2秒内不会相同obj连续发送相同播放失败Log
        /// </summary>
        public void SendLog_Play_Fail(object obj, int type)
        {
            // The first call has nothing to compare against and always sends.
            if (play_failObj == null)
            {
                SendPlay_FailLog(obj, type);
                return;
            }

            if (play_failObj.Equals(obj))
            {
                // Example: a log was sent at TotalTime 10.0; the same object at 11.5 is dropped,
                // and at 12.1 it is sent and restarts the window. A different object sends at
                // once.
                if (MirageEngine.TotalTime - play_failTime < 2)
                {
                    return;
                }
                else
                {
                    SendPlay_FailLog(obj, type);
                }
            }
            else
            {
                SendPlay_FailLog(obj, type);
            }
        }

        private void SendPlay_FailLog(object obj, int type)
        {
            // These are recorded before the type switch, so an unknown type still starts the
            // 2-second suppression while logging nothing.
            play_failObj = obj;
            play_failTime = MirageEngine.TotalTime;
            switch (type)
            {
                case 1:
                    // The 'code=' field carries the object's string form, not a numeric code;
                    // WinPage passes type 1 for reward ads and PayPage type 2 for interstitials.
                    GameServerUtils.SendLog("ad.reward.play_fail", "code=" + play_failObj + ",time=" + play_failTime);
                    break;
                case 2:
                    GameServerUtils.SendLog("ad.inter.play_fail", "code=" + play_failObj + ",time=" + play_failTime);
                    break;
                default:
                    break;
            }
        }
    }
}
