/*
 * Shows a localized message for a language key with an OK button. Pressing the button, or clicking
 * a close target, closes the dialog and then runs the optional callback given to the constructor.
 */
using Mirage;
using FairyGUI;
using System;

namespace ELNEVAN.TripleMatchingLegend.UI
{
    public class MsgPage : IDialog
    {
        private GComponent view;
        private string langKey;
        private Action fun;

        public MsgPage(string key, Action fun)
        {
            this.langKey = key;
            this.fun = fun;
        }

        public void OnCreate(GComponent root)
        {
            view = root;

            root.onClick.Add(onClickClose);
            root.GetChild("bg").asLabel.title = ScriptConst.I18nM.GetString("tips");
            root.GetChild("txt").asTextField.text = ScriptConst.I18nM.GetString(langKey);
            GButton button = root.GetChild("btn").asButton;
            button.title = ScriptConst.I18nM.GetString("okey");
            button.onClick.Add(onClick);
        }

        public void OnDestroy()
        {

        }

        private void onClickClose()
        {
            // Only a target named close, or one whose name contains MsgPage, counts as closing; it
            // acts the same as the OK button.
            string str = GRoot.inst.touchTarget.name;
            if (str.Equals("close") || str.Contains(GetType().Name))
            {
                onClick();
            }
        }

        private void onClick()
        {
            ScriptConst.UIM.Close(view);
            if (null != fun)
            {
                fun();
            }
        }
        

    }
}
