/*
 * Shared UI helpers: number and time formatting, a floating toast, opening the message dialog, and
 * attaching a particle prefab to a FairyGUI holder. The UI helpers go through ScriptConst.UIM and
 * GameConst.Res, so they work only once both exist.
 */
using ELNEVAN.TripleMatchingLegend.UI;
using FairyGUI;
using Mirage.Msg;
using Mirage.Nets.Http;
using Mirage.Sys;
using Mirage.Unity.Utils;
using Nuts.ELNEVAN.Game;
using SimpleJSON;
using System;
using UnityEngine;

namespace ELNEVAN.TripleMatchingLegend.Utils {
    public class PubUtils {

        public static string FormatNumber(int v) {
            // N0 groups thousands using the current culture and shows no decimals, so 1234567
            // appears as 1,234,567 under an English culture.
            return string.Format("{0:N0}", v);
        }

        /// <summary>
        /// Hours appear only when nonzero: 75 gives 01:15 and 3725 gives 01:02:05. A value of 0
        /// gives 00:00:00, and a negative value gives an empty string.
        /// </summary>
        public static string FormatTime(int s) {
            string time = "";
            if (s > 0) {
                //600s = 10m
                int hour = s / 3600;
                int min = s % 3600 / 60;
                int sec = s % 60;
                if (hour > 0) {
                    if (hour < 10) {
                        time += "0" + hour;
                    } else {
                        time += hour;
                    }
                    time += ":";
                }

                if (min < 10) {
                    time += "0" + min;
                } else {
                    time += min;
                }
                time += ":";

                if (sec < 10) {
                    time += "0" + sec;
                } else {
                    time += sec;
                }
            } else if (s == 0) {
                time = "00:00:00";
            }

            return time;
        }

        public static void ShowScrollMsg(string content) {
            // The toast starts 200 below screen centre and rises 400 over three seconds, ending
            // 200 above centre. The fade waits one second, then runs for two seconds to alpha 0.2,
            // and the view is disposed when the move ends.
            Vector2 pos = new Vector2(GRoot.inst.width / 2f, GRoot.inst.height / 2f + 200f);
            GComponent view = ScriptConst.UIM.AddObject("com_txt_scroll", pos).asCom;
            view.GetChild("txt").asTextField.text = content;
            float duration = 3f;
            view.TweenFade(0.2f, duration - 1f).SetDelay(1f);
            view.TweenMoveY(pos.y - 400f, duration).OnComplete(() => {
                view.Dispose();
            });
        }

        public static void OpenMsgPage(string key, Action fun = null) {
            ScriptConst.UIM.Open(new MsgPage(key, fun), true);
        }

        public static GameObject PlayParticle(string name, GGraph holder) {
            GameObject go = (GameObject)UnityEngine.Object.Instantiate(GameConst.Res.Load(name, typeof(GameObject)));
            go.transform.localPosition = new Vector3(0f, 0f, 0f);
            GoWrapper wrapper = new GoWrapper(go);
            holder.SetNativeObject(wrapper);
            // Only a ParticleSystem on the root object is started. The returned GameObject lets
            // the caller remove it later.
            ParticleSystem particle = (ParticleSystem)go.GetComponent(typeof(ParticleSystem));
            if (particle != null) {
                particle.Play();
            }
            return go;
        }
    }
}
