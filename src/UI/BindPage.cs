/*
 * A dialog that collects three payout account fields. Its labels and prompts come from the i18n
 * table, a click on the backdrop or a close element dismisses it, and the confirm button asks the
 * server whether a request already exists before submitting the fields.
 */
using ELNEVAN.TripleMatchingLegend.Utils;
using FairyGUI;
using Mirage.Unity.Core;
using Mirage.Unity.Entity;
using System;

namespace ELNEVAN.TripleMatchingLegend.UI {
    public class BindPage : IDialog {
        GComponent view;
        GTextInput input0;
        GTextInput input1;
        GTextInput input2;
        public void OnCreate(GComponent root) {
            view = root;
            root.onClick.Add(onClickClose);
            root.GetChild("bg").asLabel.title = ScriptConst.I18nM.GetString("bind_pay");
            root.GetChild("txt0").asTextField.text = ScriptConst.I18nM.GetString("bind_tip0");
            root.GetChild("txt1").asTextField.text = ScriptConst.I18nM.GetString("bind_tip1");
            root.GetChild("txt2").asTextField.text = ScriptConst.I18nM.GetString("bind_tip2");
            input0 = root.GetChild("input0").asTextInput;
            input0.promptText = ScriptConst.I18nM.GetString("bind_tip3");
            input1 = root.GetChild("input1").asTextInput;
            input1.promptText = ScriptConst.I18nM.GetString("bind_tip3");
            input2 = root.GetChild("input2").asTextInput;
            input2.promptText = ScriptConst.I18nM.GetString("bind_tip3");
            root.GetChild("txt_tips").asTextField.text = ScriptConst.I18nM.GetString("bind_tip4");
            GButton btn = root.GetChild("btn").asButton;
            btn.onClick.Add(onClick);
            btn.title = ScriptConst.I18nM.GetString("okey");
        }

        public void OnDestroy() {
        }

        /// <summary>
        /// Bound to the root, so it sees every click inside the dialog. It closes only when the
        /// touched object is named close or its name contains BindPage, so clicks on the inputs and
        /// the button are ignored.
        /// </summary>
        private void onClickClose() {
            string tName = GRoot.inst.touchTarget.name;
            if (tName.Equals("close") || tName.Contains(GetType().Name)) {
                ScriptConst.UIM.Close(view);
            }
        }

        private void onClick() {
            // If money_info reports request as true, only the got_it_tip2 message shows and
            // nothing is sent. Otherwise the three inputs go to FillAccountInfo, and the callback
            // given with its success message closes both this dialog and PayPage.
            GameServerUtils.GetMoneyInfo(() => {
                PubUtils.OpenMsgPage("got_it_tip2");
            }, () => {
                GameServerUtils.FillAccountInfo(input0.text, input1.text, input2.text, () => {
                    PubUtils.OpenMsgPage("got_it_tip1", () => {
                        ScriptConst.UIM.Close(view);
                        ScriptConst.UIM.Close(typeof(PayPage));
                    });
                });
            });

        }
    }
}
