/*
 * Fetches a versioned resource list, queues a download for each entry not yet done, reports
 * progress to the loading page, then switches scene. StartGame is the single exit: it runs after
 * the downloads finish, or at once when the list is empty or unparsable, and loads InitScene if
 * anything was queued, GameScene otherwise.
 */
using System;
using FairyGUI;
using Nuts.ELNEVAN;
using Nuts.ELNEVAN.Dynamic;
using Nuts.ELNEVAN.Game;
using Nuts.ELNEVAN.Loading;
using Mirage.Unity.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using ELNEVAN.TripleMatchingLegend.UI;

namespace ELNEVAN.TripleMatchingLegend.Actions
{
    public static class LoadingAction
    {
        private static LoadingTasks tasks;
        /// <summary>
        /// Shared between Init's callback and StartGame; it is reset only once a list parses, so
        /// the early exits keep its last value, false on first use.
        /// </summary>
        private static bool isUpdate;

        public static void Init(LoadingPage loadingPage)
        {
            var resUrl = GameConst.ResURL + GameConst.Ver.Name + "_res.json";

            WebUtils.GetText(resUrl, (r) =>
            {
                if (string.IsNullOrEmpty(r))
                {
                    Mirage.Sys.Log.Error("Get file list eror : " + resUrl);
                    StartGame();
                    return;
                }
                var json = SimpleJSON.JSONNode.Parse(r);
                if (json == null || json.Count < 1)
                {
                    StartGame();
                    return;
                }
                tasks = new LoadingTasks();
                isUpdate = false;
                for (int i = 0; i < json.Count; i++)
                {
                    var item = new DownloadResTask(new ResInfo(json[i]));
                    // Finished entries are skipped, so isUpdate stays false when every resource is
                    // current.
                    if (!item.IsDone)
                    {
                        isUpdate = true;
                        tasks.Add(item);
                    }
                }

                tasks.Start(() =>
                {
                    StartGame();
                }, (r1) =>
                {
                    Mirage.Sys.Log.Debug("Process : " + r1);
                    loadingPage.SetProValue(r1);
                });
            });
        }

        public static void StartGame()
        {
            tasks = null;
            if (isUpdate)
            {
                SceneManager.LoadScene("InitScene");
            }
            else
            {
                SceneManager.LoadScene("GameScene");
            }

            ScriptConst.UIM.Close(typeof(LoadingPage));
        }
    }
}
