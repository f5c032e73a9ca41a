/*
 * Client for the game server. Each call maps an action name to an API id, sends it with name/value
 * arguments through one shared GameServer, and writes reply fields into the static ServerData as
 * strings before running the callback. Init must run first, since it settles the uuid, hooks up
 * install-source reporting, and chains client_data, money_state and money_info. Several handlers
 * refresh UserCom through ScriptConst.User. Most handlers return early when a reply fails to
 * parse, and then the given callback never runs.
 */
using ELNEVAN.TripleMatchingLegend.Com;
using Mirage.Msg;
using Mirage.Nets.Http;
using Mirage.Sys;
using Mirage.Unity.Utils;
using Nuts.ELNEVAN.Game;
using Nuts.PPA.Com;
using SimpleJSON;
using System;
using System.Collections;
using UnityEngine;

namespace ELNEVAN.TripleMatchingLegend.Utils {

    /// <summary>
    /// Holds server reply fields as raw strings copied from JSON values; nothing here converts them
    /// to numbers.
    /// </summary>
    public class ClientData {
        public string uuid;
        public string power;
        public string freePower;
        public string maxLevel;
        public string money;
        public string currentLevelMoney;
    }

    public class UserData {
        public int Level;
        public int Energy;
        public int Gold;
    }

    public class GameServerUtils {
        /// <summary>
        /// Shared by every request handler; each reply overwrites only the fields it carries.
        /// </summary>
        public static ClientData ServerData = new ClientData();
        private static GameServer gameServer = new GameServer(GameConst.ServerURL,null);

        private static string PayAccount;
        private static string PayName;
        private static string PayMail;

        /// <summary>
        /// A locally saved uuid is sent with init_client. When none exists, the server's reply
        /// supplies one, which is stored so later launches reuse it. The callback passed in runs
        /// only after the later client_data reply.
        /// </summary>
        public static void Init(Action callback) {
            string uuid = ClientUtils.GetString("ELNEVAN_TripleMatchingLegend_ClientID", "uuid");
            if (!string.IsNullOrEmpty(uuid)) {
                ServerData.uuid = uuid;
            }

            gameServer.Init(ActToURL("init_client"), ServerData.uuid, (string text) => {
                if (string.IsNullOrEmpty(ServerData.uuid) && !string.IsNullOrEmpty(text)) {
                    JSONNode jn = JSON.Parse(text);
                    Log.Debug(string.Format("init_client: {0}", jn));
                    ServerData.uuid = jn["uuid"].Value;
                    ClientUtils.SetString("ELNEVAN_TripleMatchingLegend_ClientID", "uuid", ServerData.uuid);
                }

                // The handler is set before AppsFlyer starts, so the install source it reports
                // reaches the server's source action. That reply becomes UserSource and is
                // announced to UserCom by message.
                AppsFlyerBehaviour.Instance.onGetInstallSource = (source) => {
                    gameServer.Request(ActToURL("source"), (src) => {
                        Log.Debug("Get client source : " + src);

                        ScriptConst.UserSource = src;
                        ScriptConst.User.Entity.SendMsg(new MsgData(UserCom.MSG_UserSourceChange));
                    }, "source", source);
                };
                //AppsFly 初始化必须在最后，并且制定接收数据者
                if (Mirage.Unity.Core.MirageEngine.Platform == Mirage.Unity.Core.Platform.IOS) {
                    AppsFlyerBehaviour.Instance.Init("YOUR_APPSFLYER_DEV_KEY", "YOUR_IOS_APP_ID");
                } else {
                    AppsFlyerBehaviour.Instance.Init("YOUR_APPSFLYER_DEV_KEY");
                }
                // These three requests go out back to back, and only client_data carries the
                // caller's callback. money_state gets no handlers, so its reply is only logged.
                GetClientData(callback);

                CheckMoneyState();
                GetMoneyInfo(null);
            });

        }

        //获取最大关卡与行动力值
        public static void GetClientData(Action callback) {
            // The callback runs even when the reply is empty, and in that case ServerData keeps
            // its earlier values.
            gameServer.Request(ActToURL("client_data"), (string text) => {
                if (!string.IsNullOrEmpty(text)) {
                    JSONNode jn = JSON.Parse(text);
                    Log.Debug(string.Format("client_data: {0}", jn));
                    ServerData.uuid = jn["uuid"].Value;
                    ServerData.power = jn["power"].Value;
                    ServerData.maxLevel = jn["maxLevel"].Value;
                    ServerData.freePower = jn["freePower"].Value;
                }
                callback?.Invoke();
            });

        }

        public static void OnChangeHighestLevel(int value, Action action = null) {
            gameServer.Request(ActToURL("pass"), (string text) => {
                Log.Debug("OnPassLevel CallBack:" + text);
                JSONNode obj = JSON.Parse(text);
                if (obj == null) {
                    return;
                }
                ServerData.maxLevel = obj["maxLevel"].Value;

                // en and cn read the plain change field; any other language reads a prefixed
                // field, so jp reads jp_change.
                if (ScriptConst.Lang == "en" || ScriptConst.Lang == "cn") {
                    ServerData.currentLevelMoney = obj["change"].Value;
                } else {
                    ServerData.currentLevelMoney = obj[ScriptConst.Lang + "_change"].Value;
                }

                ScriptConst.User.CheckMaxLevelData();

                // The caller's action runs before the follow-up money_info refresh, so it sees the
                // new maxLevel but the old money value.
                action?.Invoke();
                GetMoneyInfo(null);
            }, "level", value);
        }

        public static void GetMoneyInfo(Action callback) {
            gameServer.Request(ActToURL("money_info"), (string text) => {
                // A reply that does not parse returns before the callback, so a caller waiting on
                // it is never resumed.
                JSONNode jn = JSON.Parse(text);
                if (jn == null) {
                    return;
                }
                string moneyStr = "";
                if (ScriptConst.Lang == "en" || ScriptConst.Lang == "cn") {
                    moneyStr = jn["money"].Value;
                } else {
                    moneyStr = jn[ScriptConst.Lang + "_money"].Value;
                }
                ServerData.money = moneyStr;
                callback?.Invoke();
            });
        }

        public static void GetLevelMoneyInfo(Action callback, int level) {
            gameServer.Request(ActToURL("level_money"), (string text) => {
                JSONNode jn = JSON.Parse(text);
                if (jn == null) {
                    return;
                }
                // Unlike GetMoneyInfo, the prefix applies to every language, so en reads en_money.
                ServerData.currentLevelMoney = jn[ScriptConst.Lang + "_money"].Value;
                callback?.Invoke();
            }, "level", level);
        }

        public static void OnChangeEnergy(int value, Action callback = null) {
            gameServer.Request(ActToURL("power"), (string text) => {
                Log.Debug("OnChangeEnergy：" + text);
                JSONNode jn = JSON.Parse(text);
                if (jn == null) {
                    return;
                }
                ServerData.power = jn["power"].Value;
                ScriptConst.User.CheckEnergyData();
                callback?.Invoke();
            }, "value", value);
        }

        public static void OnChangeFreePower(int value) {
            gameServer.Request(ActToURL("free_power"), (string text) => {
                Log.Debug("OnChangeFreePower：" + text);
                JSONNode jn = JSON.Parse(text);
                if (jn == null) {
                    return;
                }
                ServerData.freePower = jn["value"].Value;
                ScriptConst.User.CheckFreeEnergyData();
            }, "value", value);
        }

        #region 用户充值
        public static void FillAccountInfo(string account, string name, string mail, Action callback) {
            Log.Debug("Fill User Account Info");

            gameServer.Request(ActToURL("money_request"), (string text) => {
                Log.Debug("money_request:" + text);
                JSONNode jn = JSON.Parse(text);
                // Stores the returned pay details and runs the callback only for a nonempty reply
                // that parses; otherwise the caller gets no callback.
                if (!string.IsNullOrEmpty(text) && jn != null) {
                    PayAccount = jn["payAccount"].Value;
                    PayName = jn["payName"].Value;
                    PayMail = jn["payMail"].Value;
                    callback?.Invoke();
                }
            }, "money", 0, "type", ScriptConst.Lang, "account", account, "name", name, "mail", mail);
        }

        public static void CheckMoneyState(params Action[] funs) {
            gameServer.Request(ActToURL("money_state"), (string text) => {
                Log.Debug("money_state:" + text);
                if (string.IsNullOrEmpty(text)) {
                    return;
                }
                JSONNode jn = JSON.Parse(text);
                if (jn != null) {
                    int state = jn["state"].AsInt;
                    // The reply's state selects the handler at that index, so state 1 with three
                    // handlers runs the second one. A state outside the list runs nothing.
                    for (int i = 0; i < funs.Length; i++) {
                        if (state == i) {
                            funs[i]?.Invoke();
                        }
                    }
                }
            });
        }

        public static void GetMoneyInfo(Action callback, Action callback1) {
            gameServer.Request(ActToURL("money_info"), (string text) => {
                JSONNode jn = JSON.Parse(text);
                Log.Debug(string.Format("money_info: {0}", jn));
                if (jn != null) {
                    // Uses the money_info action but only branches on the request flag: true runs
                    // callback, false runs callback1, and an unparsable reply runs neither.
                    if (jn["request"].AsBool) {
                        callback?.Invoke();
                    } else {
                        callback1?.Invoke();
                    }
                }
            });
        }
        #endregion

        public static void SendLog(string act, string data) {
            // No callback is given, so the reply is ignored.
            gameServer.Request(ActToURL("log"), null, "act", act, "data", data);
        }

        static Hashtable actMap = new Hashtable();

        /// <summary>
        /// Maps readable action names to the server's API ids; ActToURL looks them up here.
        /// </summary>
        static GameServerUtils() {
            actMap["init_client"] = "api1001";
            actMap["client_data"] = "api1002";
            actMap["log"] = "api1003";
            actMap["source"] = "api1004";
            actMap["pass"] = "api1005";
            actMap["money_info"] = "api1006";
            actMap["level_money"] = "api1007";
            actMap["power"] = "api1008";
            actMap["free_power"] = "api1009";
            actMap["money_request"] = "api1010";
            actMap["money_state"] = "api1011";
            actMap["money_info"] = "api1012";
        }

        /// <summary>
        /// An unknown name is logged and sent unchanged, so a misspelled action reaches the server
        /// as the raw name instead of throwing.
        /// </summary>
        private static string ActToURL(string act) {
            if (actMap.ContainsKey(act)) {
                return (string)actMap[act];
            } else {
                Log.Error("Cannot find act mapping : " + act);
                return act;
            }
        }
    }
}
