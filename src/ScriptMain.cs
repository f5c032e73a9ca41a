/*
 * Lifecycle hooks run in sequence. Startup creates input, audio, the ad SDK and the language. Init
 * loads assets and data, creates the user entity and switches to LoadingScene. That scene's start
 * hook builds the UI and i18n and waits for the server before LoadingAction runs. Game scene start
 * builds the game entity and pages and installs a resume handler that may play an interstitial ad.
 * Later hooks read the statics that earlier ones set, so the order matters; for example, UIM
 * exists only once the loading scene starts.
 */
using ELNEVAN.TripleMatchingLegend.Actions;
using ELNEVAN.TripleMatchingLegend.Com;
using ELNEVAN.TripleMatchingLegend.UI;
using ELNEVAN.TripleMatchingLegend.Utils;
using FairyGUI;
using Mirage.Data;
using Mirage.Msg;
using Mirage.Sys;
using Mirage.Unity.Core;
using Mirage.Unity.Entity;
using Mirage.Unity.I18n;
using Mirage.Unity.InputEvent;
using Mirage.Unity.Res;
using Mirage.Unity.Utils;
using Nuts.ELNEVAN.Game;
using Nuts.PPA.Com;
using Nuts.PPA.Com.AppLovin;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

namespace ELNEVAN.TripleMatchingLegend {

    public static class ScriptMain {
        public static void OnSceneChanged(Scene srcScene, Scene destScene) {
            Log.Debug("Change scene To " + destScene.name);
            if ("InitScene".Equals(destScene.name,StringComparison.CurrentCultureIgnoreCase)) {
            } else if ("GameScene".Equals(destScene.name, StringComparison.CurrentCultureIgnoreCase)) {
            }
        }

        public static void OnStartupGame() {
            //初始化基础服务类
            GameConst.IEM = new InputEventManager();
            // Created once and kept across scene loads, so the single AudioListener and the
            // AudioManager built on it survive every scene change.
            GameObject audioLG = new GameObject("[InitOnceGo]");
            GameObject.DontDestroyOnLoad(audioLG);
            audioLG.AddComponent(typeof(AudioListener)); //全边只允许一个

            // With MatchWidth the logical width stays 1080 and the height follows the aspect
            // ratio. A 1440x3120 screen therefore gives a logical height of 2340, which UIHeight
            // records below.
            GRoot.inst.SetContentScaleFactor(1080, 1920, UIContentScaler.ScreenMatchMode.MatchWidth);

            ScriptConst.ADEntity = new GameEntity("AD");
            MaxSDKCom sdkCom = (MaxSDKCom)ScriptConst.ADEntity.GetOrNewCom(typeof(MaxSDKCom));
            if(MirageEngine.Platform == Platform.IOS) {
                sdkCom.Init("YOUR_APPLOVIN_SDK_KEY",
              "IOS_AD_UNIT_ID_1", "IOS_AD_UNIT_ID_2");
            } else {
                sdkCom.Init("YOUR_APPLOVIN_SDK_KEY",
              "ANDROID_AD_UNIT_ID_1", "ANDROID_AD_UNIT_ID_2");
            }
           

            ScriptConst.UIHeight = GRoot.inst.height;
            Log.Debug(string.Format("Screen.size: ({0},{1}),  UIHeight: {2}", GRoot.inst.width, GRoot.inst.height, ScriptConst.UIHeight));

            ScriptConst.AudioM = new AudioManager(audioLG);

            //更新语言信息
            string lang = ClientUtils.GetString(GameConst.Ver.GameID + ".props", "lang");
            // A language saved in the props store wins. Otherwise the system language maps
            // Japanese to jp, Korean to kr and anything else to en. Lang later drives MaxMoney and
            // the server money fields.
            if (string.IsNullOrEmpty(lang)) {
                switch (Application.systemLanguage) {
                    case SystemLanguage.Japanese:
                        ScriptConst.Lang = "jp";
                        break;
                    case SystemLanguage.Korean:
                        ScriptConst.Lang = "kr";
                        break;
                    default:
                        ScriptConst.Lang = "en";
                        break;
                }
            }else {
                ScriptConst.Lang = lang;
            }

            Log.Debug(string.Format("System Lang is {0}, ScriptConst.Lang: {1}", Application.systemLanguage, ScriptConst.Lang));
        }

        public static void OnInitGame() {
            // Must run first, because the config, the level count and the i18n text below all read
            // through GameConst.Res, which LoadAsset creates.
            AssetAction.LoadAsset();

            ScriptConst.InitData = DataUtils.InitData();
            ScriptConst.TotalNum = DataUtils.ReadNumDataJson();

            // Any existing User entity is destroyed first, so running init again leaves exactly
            // one, and ScriptConst.User points at the new UserCom.
            GameEntity userE = GameEntity.Get("User");
            if (userE != null) {
                userE.Destroy();
            }

            userE = new GameEntity("User");
            ScriptConst.User = (UserCom)userE.NewCom(typeof(UserCom));

            ScriptConst.AudioM.PlayMusic("sound_bg", 0.8f);

            SceneManager.LoadScene("LoadingScene");
        }

        public static void OnLoadingSceneStart(GameScene sceneCom) {
            // UIManager is created only here, so no page can open before LoadingScene starts.
            ScriptConst.UIM = new UIManager();
            LoadingPage loading = new LoadingPage();
            ScriptConst.UIM.Open(loading, true);

            // Null when the lang text is missing; I18nManager receives it as is.
            CSVData lang = loadI18nData();
            ScriptConst.I18nM = new I18nManager(ScriptConst.Lang, lang, GameConst.Res);

            //获取服务器数据
            GameServerUtils.Init(() => {
                Log.Debug("GameServer Init OK！！！");
                
                ScriptConst.User.CheckData();
                ScriptConst.User.OfflineRecoverEnergy();

                LoadingAction.Init(loading);
            });
        }

        public static void OnGameSceneStart(GameScene sceneCom) {

            ScriptConst.Game = new GameEntity();
            ScriptConst.Game.NewCom(typeof(GameMainCom));

            ScriptConst.UIM.Open(new MainPage(), false);

            string playerData = ClientUtils.GetString("ELNEVAN_TripleMatchingLegend_Enter", "Enter");

            GameMainCom gameMain = (GameMainCom)ScriptConst.Game.MainCom;
            // A null value means the first-entry flag was never written. The privacy page opens
            // only when that is true and the player is still on level 1. The flag is set right
            // away so the page shows once.
            if (playerData == null && gameMain.currentLevel == 1) {
                ScriptConst.UIM.Open(new PrivacyPage(1), true);
                ClientUtils.SetString("ELNEVAN_TripleMatchingLegend_Enter", "Enter", "enter");
            }

            // Installed here, so a pause and resume before the game scene starts triggers no ad.
            MirageEngine.ON_ACTIVE = OnGameActive;
        }

        public static void OnGameSceneDestroy() {
            ScriptConst.Game.Destroy();
        }

        private static void OnGameActive(bool state) {
            Log.Debug("Game Active : " + state);
            // On resume nothing happens while a reward or interstitial ad is still marked as
            // playing. Otherwise one interstitial is requested and its result is only logged.
            if (state) {
                RewardADCom rewardADCom = (RewardADCom)ScriptConst.ADEntity.GetOrNewCom(typeof(RewardADCom));
                if (rewardADCom.IsPlaying) {
                    return;
                }
                InterADCom interADCom = (InterADCom)ScriptConst.ADEntity.GetOrNewCom(typeof(InterADCom));
                if (interADCom.IsPlaying) {
                    return;
                }
                interADCom.Play((r) => {
                    Log.Debug("Play inter AD on Active : " + r);
                });
            }
        }

        private static CSVData loadI18nData() {
            string data = GameConst.Res.LoadText("lang");
            if (string.IsNullOrEmpty(data)) {
                Log.Error("Cannot find i18n data!");
                return null;
            }
            // Data rows start at index 2. A missing lang text returns null rather than an empty
            // table.
            CSVData csv = new CSVData(data, -1, -1) {
                StartLine = 2
            };
            csv.ParseColumnName(); //第1行为列名
            return csv;
        }
    }
}
