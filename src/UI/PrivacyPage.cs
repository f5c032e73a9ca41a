/*
 * Shows a privacy text dialog whose content depends on the type passed to the constructor. The
 * list holds one item, which RenderListItem fills with the text resource named 'privacy_text' plus
 * the type. The agree button just closes the view through UIManager, and so does a touch on the
 * backdrop or on a 'close' child.
 */
using FairyGUI;
using Mirage.Sys;
using static Nuts.ELNEVAN.Game.GameConst;

namespace ELNEVAN.TripleMatchingLegend.UI
{
    public class PrivacyPage : IDialog
    {
        private GComponent view;

        private int type;

        public PrivacyPage(int type)
        {
            this.type = type;
        }

        public void OnCreate(GComponent root)
        {
            view = root;

            root.onClick.Add(onClickClose);
            GLabel bg = root.GetChild("bg").asLabel;
            bg.title = ScriptConst.I18nM.GetString("privacy_title");

            GList list = root.GetChild("list").asList;
            list.itemRenderer = RenderListItem;
            list.numItems = 1;

            GButton btn = root.GetChild("btn").asButton;
            btn.onClick.Add(onClick);
            btn.title = ScriptConst.I18nM.GetString("agree");
        }

        public void OnDestroy()
        {
        }

        private void onClickClose()
        {
            string name = GRoot.inst.touchTarget.name;
            // Matches the '<TypeName>.<n>' view name that UIManager assigns, so touching the
            // backdrop closes the dialog.
            if (name.Equals("close") || name.Contains(GetType().Name))
            {
                ScriptConst.UIM.Close(view);
            }
        }

        private void onClick()
        {
            ScriptConst.UIM.Close(view);
        }

        private void RenderListItem(int index, GObject obj)
        {
            // Loaded on each render; with a single item that is once per list refresh.
            string data = Res.LoadText("privacy_text" + type);
            if (!string.IsNullOrEmpty(data))
            {
                GLabel label = obj.asLabel;
                label.title = data;
            }
            else
            {
                Log.Error(string.Format("Cannot find  data: privacy_{0}", type));
            }
        }
    }
}
