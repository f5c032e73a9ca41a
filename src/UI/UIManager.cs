/*
 * Owns the single root component that hosts every page and dialog, and tracks which ones are open.
 * Open builds a view from the UI package by the object's type name, gives it a unique numbered
 * key, calls the dialog's OnCreate and stacks it above the rest, hiding the ones below. The close
 * methods destroy a dialog and show again the newest one left. MainPage is kept apart at the
 * bottom of the root and only CloseAll tears it down.
 */
using FairyGUI;
using Mirage.Sys;
using Mirage.Unity.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace ELNEVAN.TripleMatchingLegend.UI
{
    public class UIManager
    {
        /// <summary>
        /// Static counter shared by all managers; each Open takes the next value, so keys like
        /// 'WinPage.7' never repeat.
        /// </summary>
        private static int IDIndex = 1;

        private readonly GComponent root;
        /// <summary>
        /// Shared backdrop that Open shows when needbg is set; it is hidden once no tracked dialog
        /// remains.
        /// </summary>
        private readonly GImage bg;

        private DialogInfo mainInfo;
        /// <summary>
        /// table maps view keys to dialogs for lookup; stack keeps the same dialogs in opening
        /// order so the newest can be shown again.
        /// </summary>
        private readonly Hashtable table = new Hashtable();
        private readonly ArrayList stack = new ArrayList();

        public UIManager()
        {
            this.root = UIPackage.CreateObject(ScriptConst.UIPackageName, "RootPage").asCom;
            this.root.SetSize(GRoot.inst.width, ScriptConst.UIHeight);
            this.root.fairyBatching = true;
            GRoot.inst.AddChild(this.root);
            this.bg = this.root.GetChild("bg").asImage;
            this.bg.visible = false;
        }
        public GComponent CreateObject(string name)
        {
            return UIPackage.CreateObject(ScriptConst.UIPackageName, name).asCom;
        }

        public GObject AddObject(string name, Vector2 pos)
        {
            GObject com = UIPackage.CreateObject(ScriptConst.UIPackageName, name);
            com.SetPivot(0.5f, 0.5f, true);
            com.SetXY(pos.x, pos.y);
            this.root.AddChild(com);
            return com;
        }

        public void Open(object obj, bool needbg = true)
        {
            this.bg.visible = needbg;
            // Runs before the new view is added, so only the new dialog is visible; the main page
            // is not in table and stays shown.
            this.hideAll();
            string name = obj.GetType().Name;
            // The counter advances even when obj turns out not to be an IDialog.
            string key = name + "." + IDIndex++;
            if (obj is IDialog)
            {
                GComponent viewCom = UIPackage.CreateObject(ScriptConst.UIPackageName, name).asCom;
                viewCom.name = key;
                viewCom.SetSize(GRoot.inst.width, ScriptConst.UIHeight);
                IDialog dialog = (IDialog)obj;
                // OnCreate runs before the view joins the root or the table.
                dialog.OnCreate(viewCom);

                DialogInfo info = new DialogInfo()
                {
                    Dialog = dialog,
                    ViewCom = viewCom
                };

                if (name.Equals("MainPage"))
                {
                    this.mainInfo = info;
                    // Index 0 puts the main page under every dialog; it is not tracked in table or
                    // stack.
                    this.root.AddChildAt(viewCom, 0);
                }
                else
                {
                    this.root.AddChild(viewCom);
                    this.table.Add(key, info);
                    this.stack.Add(info);
                    if (!name.Equals("LoadingPage"))
                    {
                        ScriptConst.AudioM.PlaySound("open_page");
                    }
                }
            }
            else
            {
                Log.Error("object is not IDialog! object: " + obj);
            }
        }

        public void Close(GComponent view)
        {
            // view.name is the key set in Open, so this works with the view a dialog received in
            // OnCreate.
            close(view.name);
        }

        public void Close(Type type)
        {
            var list = new ArrayList(table.Keys); //list中的每一項為Dic資料表中的每一個key
            ArrayList regList = new ArrayList();
            for (int i = 0; i < list.Count; i++)
            {
                string key = (string)list[i];
                if (key.Contains(type.Name))
                {
                    regList.Add(key);
                }
            }

            // Keys sort by their number, so the last one is the newest.
            regList.Sort(Comparer<object>.Create((a, b) => int.Parse(((string)a).Split('.')[1]).CompareTo(int.Parse(((string)b).Split('.')[1]))));

            // Example: with 'WinPage.4' and 'WinPage.12' open, sorting by the numeric suffix puts
            // 12 last, so the newer one closes; a plain string sort would pick 4.
            close((string)regList[regList.Count - 1]);
        }

        private void close(string name)
        {
            DialogInfo info = (DialogInfo)table[name];
            if (info != null)
            {
                info.Dialog.OnDestroy();
                info.ViewCom.Dispose();
                table.Remove(name);
                stack.Remove(info);
            }
            else
            {
                Log.Error("【Close Dialog】Can't find DialogInfo! dialogID: " + name);
            }

            if (table.Count <= 0)
            {
                this.bg.visible = false;
            }

            // The newest remaining dialog is shown again, undoing the hideAll done when the closed
            // one opened.
            if (stack.Count > 0)
            {
                DialogInfo top_info = (DialogInfo)stack[stack.Count - 1];
                if (top_info != null && top_info.ViewCom != null)
                {
                    top_info.ViewCom.visible = true;
                }
            }
        }

        private void hideAll()
        {
            ArrayList list = new ArrayList(table.Keys);
            for (int i = 0; i < list.Count; i++)
            {
                string key = (string)list[i];
                DialogInfo info = (DialogInfo)table[key];
                if (info != null)
                {
                    info.ViewCom.visible = false;
                }
            }
        }

        public void CloseAll()
        {
            // Expects a MainPage to have been opened; it is destroyed first, then every tracked
            // dialog, then the root.
            this.mainInfo.Dialog.OnDestroy();
            this.mainInfo.ViewCom.Dispose();
            ArrayList list = new ArrayList(table.Keys);
            for (int i = 0; i < list.Count; i++)
            {
                DialogInfo info = (DialogInfo)table[list[i]];
                if (info != null)
                {
                    info.Dialog.OnDestroy();
                    info.ViewCom.Dispose();
                }
            }

            this.table.Clear();
            this.stack.Clear();
            this.root.Dispose();
        }
    }

    public class DialogInfo
    {
        public IDialog Dialog;
        public GComponent ViewCom;
    }
}
