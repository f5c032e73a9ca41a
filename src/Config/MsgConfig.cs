/*
 * Defines message keys, each an event name joined to a component name by '@'. Senders and
 * listeners match on the exact string, as GameMainCom and GameListenerCom do with
 * MSG_OnLevelStart.
 */
using Mirage.Msg;

using static Nuts.ELNEVAN.Game.GameConst;


namespace ELNEVAN.TripleMatchingLegend.Config
{
    class MsgConfig
    {
        public const string MSG_OnMoveEnd = "OnMoveEnd@LevelCom"; // 元素移动结束
        public const string MSG_OnClearEnd = "OnClearEnd@LevelCom"; // 元素消除结束
        public const string MSG_OnRefreshMapActivity = "OnRefreshMapActivity@LevelCom"; // 刷新机关层
        public const string MSG_OnSetMapItem = "OnSetMapItem@LevelCom"; //点击元素

        public const string MSG_UserPropChange = "PropChange@UserCom"; //道具数量变化
        
        public const string OnPassLevel = "OnPassLevel@LevelCom";
        public const string MSG_OnLevelStart = "OnLevelStart@GameMainCom";
        public const string MSG_OnGuideExecute = "MSG_OnGuideExecute@GuideCom";
        /// <summary>
        /// WinPage listens for this on the game entity and reads a 'money' string from it.
        /// </summary>
        public const string OnLevelMoney = "OnLevelMoney@LevelCom";
    }
}
