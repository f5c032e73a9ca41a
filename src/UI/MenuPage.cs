/*
 * Shows the menu dialog with three entries (levels, sound, language), a privacy link and the
 * player's uuid in a read-only field. The order of menus matters: index 0 opens LevelsPage, index
 * 1 toggles sound and index 2 opens LangPage, and RenderListItem picks icons and arrows by the
 * same indices. The dialog is closed by clicks on the root, and closing plays an interstitial ad.
 */
using Mirage;
using Mirage.Sys;
using FairyGUI;
using Nuts.PPA.Com.AppLovin;
using ELNEVAN.TripleMatchingLegend.Utils;
using ELNEVAN.TripleMatchingLegend.Com;

namespace ELNEVAN.TripleMatchingLegend.UI
{
    public class MenuPage : IDialog
    {
        private GComponent view;

        private string[] menus = { "level", "sound", "lang" };

        /// <summary>
        /// Read from AudioM.Mute when the page object is constructed, so the sound row starts in
        /// the current mute state.
        /// </summary>
        private bool soundSelected = !ScriptConst.AudioM.Mute;

        public void OnCreate(GComponent root)
        {
            view = root;

            root.onClick.Add(onClickClose);
            root.GetChild("bg").asLabel.title = ScriptConst.I18nM.GetString("menu");
            GList menuList = root.GetChild("list").asList;
            menuList.itemRenderer = RenderListItem;
            menuList.onClickItem.Add(onClickItem);
            menuList.numItems = menus.Length;
            GLabel privacy = root.GetChild("privacy").asLabel;
            privacy.onClick.Add(onClickPrivacy);
            privacy.title = ScriptConst.I18nM.GetString("privacy_policy");

            GTextInput text_uuid = root.GetChild("uuid").asTextInput;
            text_uuid.editable = false;
            text_uuid.text = GameServerUtils.ServerData.uuid;
        }

        public void OnDestroy()
        {

        }

        /// <summary>
        /// Closes only when the touched object is named close or its name contains MenuPage; other
        /// clicks that reach the root are ignored. After closing it plays an interstitial ad, and
        /// on failure it shows ad_fail and logs code 2.
        /// </summary>
        private void onClickClose()
        {
            string str = GRoot.inst.touchTarget.name;
            if (str.Equals("close") || str.Contains(GetType().Name))
            {
                ScriptConst.UIM.Close(view);

                InterADCom ad = ScriptConst.ADEntity.GetOrNewCom(typeof(InterADCom)) as InterADCom;
                ad.Play(r =>
                {
                    Log.Debug($"【MenuPage】Play inter AD : {r}");
                    if (!r)
                    {
                        PubUtils.ShowScrollMsg(ScriptConst.I18nM.GetString("ad_fail"));
                        (ScriptConst.Game.GetCom(typeof(GameListenerCom)) as GameListenerCom).SendLog_Play_Fail(this, 2);
                    }
                });
            }
        }

        #region GList RenderListItem
        /// <summary>
        /// The sound row uses the icon with a "0" suffix while sound is off and shows no arrow.
        /// Each item is named after its menus key so that onClickItem can match it.
        /// </summary>
        private void RenderListItem(int index, GObject obj)
        {
            GComponent item = obj.asCom;
            item.name = menus[index];
            GLoader bg = item.GetChild("icon").asLoader;
            GTextField title = item.GetChild("txt").asTextField;
            GImage arrow = item.GetChild("arrow").asImage;

            bg.url = "ui://TripleMatchingLegendUI/icon_" + menus[index] + (index == 1 && !soundSelected ? "0" : "");
            title.text = ScriptConst.I18nM.GetString(menus[index]);
            arrow.visible = index != 1;
        }

        private void onClickItem(EventContext context)
        {
            GButton item = context.data as GButton;
            if (null != item)
            {
                if (item.name.Equals(menus[0]))
                {
                    ScriptConst.UIM.Close(view);
                    ScriptConst.UIM.Open(new LevelsPage(), true);
                }
                else if (item.name.Equals(menus[1]))
                {
                    // Flips both the FairyGUI root sound and AudioM.Mute so they stay in step, and
                    // swaps the icon the same way RenderListItem picks it.
                    soundSelected = !soundSelected;
                    GLoader icon = item.GetChild("icon").asLoader;
                    if (soundSelected)
                    {
                        icon.url = "ui://TripleMatchingLegendUI/icon_" + menus[1];
                        GRoot.inst.EnableSound();
                        ScriptConst.AudioM.Mute = false;
                    }
                    else
                    {
                        icon.url = "ui://TripleMatchingLegendUI/icon_" + menus[1] + "0";
                        GRoot.inst.DisableSound();
                        ScriptConst.AudioM.Mute = true;
                    }
                }
                else
                {
                    // The language entry opens LangPage on top without closing the menu, unlike
                    // the level entry.
                    ScriptConst.UIM.Open(new LangPage(), true);
                }
            }
        }

        #endregion

        private void onClickPrivacy()
        {
            ScriptConst.UIM.Open(new PrivacyPage(2), true);
        }

    }
}
