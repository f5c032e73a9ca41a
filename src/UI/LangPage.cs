/*
 * Shows a language picker that lists the four codes in langs and highlights the current
 * ScriptConst.Lang. Each list item is named after its code, so a click reads the chosen code from
 * the button name. The click restyles the items, closes every dialog, stores the code in
 * ScriptConst.Lang and in client preferences, and then loads LoadingScene.
 */
using FairyGUI;
using Mirage.Sys;
using Mirage.Unity.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using Nuts.ELNEVAN.Game;

namespace ELNEVAN.TripleMatchingLegend.UI
{
    /// <summary>
    /// 语言选择
    /// </summary>
    public class LangPage : IDialog
    {
        private GComponent view;
        private GList list;
        /// <summary>
        /// The order of this array sets the list order and the index lookup in both the render
        /// handler and the click handler.
        /// </summary>
        private string[] langs = new string[] { "jp", "kr", "en", "cn" };

        public void OnCreate(GComponent root)
        {
            this.view = root;
            root.onClick.Add(this.onClickClose);

            root.GetChild("bg").asLabel.title = ScriptConst.I18nM.GetString("lang");

            this.list = root.GetChild("list").asList;
            this.list.itemRenderer = RenderListItem;
            this.list.onClickItem.Add(this.onClickItem);

            this.list.numItems = this.langs.Length;
        }

        public void OnDestroy()
        {
        }

        private void onClickClose()
        {
            string name = GRoot.inst.touchTarget.name;
            // Closes when the touched object is named close or when its name contains the class
            // name LangPage.
            if (name.Equals("close") || name.Contains(this.GetType().Name))
            {
                ScriptConst.UIM.Close(this.view);
            }
        }

        private void RenderListItem(int index, GObject obj)
        {
            GButton btn = obj.asButton;
            // The button name doubles as the language code, which is compared with
            // ScriptConst.Lang here and stored on click.
            btn.name = this.langs[index];
            btn.titleColor = new Color(0.36078432f, 0.1882353f, 0.023529412f);
            btn.GetChild("title").asTextField.stroke = 0;
            btn.title = ScriptConst.I18nM.GetString("lang_" + this.langs[index]);

            if (btn.name.Equals(ScriptConst.Lang))
            {
                btn.selected = true;
                btn.titleColor = new Color(0.94509804f, 0.91764706f, 0.84313726f);
                btn.GetChild("title").asTextField.stroke = 2;
            }
        }

        private void onClickItem(EventContext context)
        {
            GButton btn = context.data as GButton;
            if (btn != null)
            {
                // Clears the highlight style from every item first, so only the clicked button
                // keeps the stroke and the light title colour.
                for (int i = 0; i < this.langs.Length; ++i)
                {
                    GButton item = this.list.GetChildAt(i).asButton;
                    item.titleColor = new Color(0.36078432f, 0.1882353f, 0.023529412f);
                    item.GetChild("title").asTextField.stroke = 0;
                }
                btn.titleColor = new Color(0.94509804f, 0.91764706f, 0.84313726f);
                btn.GetChild("title").asTextField.stroke = 2;
                ScriptConst.UIM.CloseAll();

                ScriptConst.Lang = btn.name;
                Log.Debug("Choose Lang is " + ScriptConst.Lang);
                // Saves the choice under the key lang in a store named after GameID plus .props.
                ClientUtils.SetString(GameConst.Ver.GameID + ".props", "lang", ScriptConst.Lang);

                SceneManager.LoadScene("LoadingScene");
            }
        }
    }
}
