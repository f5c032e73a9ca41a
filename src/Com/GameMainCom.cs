/*
 * Drives the level flow and holds shared layout data for the board. OnInit attaches
 * GameListenerCom to the game entity and starts at the level saved in user data. ResetLevel,
 * OpenNextLevel and SetLevel all rebuild a level through SetLevel. SetLevel tears down the
 * previous level entity, charges energy, builds a fresh LevelCom and raises the saved highest
 * level. The component also keeps item positions by key, the base spot of the selection bar and a
 * pool of movable item buttons.
 */
using Mirage.Msg;
using Mirage.Unity.Entity;

using System.Collections;
using ELNEVAN.TripleMatchingLegend.Config;
using FairyGUI;
using UnityEngine;

namespace ELNEVAN.TripleMatchingLegend.Com
{
    class GameMainCom : IGameCom
    {
        private GameEntity entity;
        public LevelCom levelCom;

        public int currentLevel = 1; // 当前关卡
        private Hashtable position_hash = new Hashtable();
        private Hashtable sele_position_hash = new Hashtable();

        private Vector2 seleItemPosition;
        private ArrayList moveItemList = new ArrayList();
        private float skewingx = 118;

        public void OnDestroy()
        {
        }

        public void OnInit(GameEntity entity)
        {
            this.entity = entity;
            this.entity.GetOrNewCom(typeof(GameListenerCom));

            currentLevel = ScriptConst.User.UserData.Level;

            SetLevel(ScriptConst.User.UserData.Level);
        }

        public void ResetLevel()
        {
            SetLevel(currentLevel);
        }

        public void OpenNextLevel()
        {
            currentLevel++;
            SetLevel(currentLevel);
        }

        public void SetLevel(int id)
        {
            CloseLevel();
            // Energy is charged on every call, so a restart costs the same as a new level.
            ScriptConst.User.ChangeEnergy(-ScriptConst.InitData.EnergyExpend);
            // Each level gets its own new entity, separate from this.entity; CloseLevel destroys
            // it on the next switch.
            GameEntity entity = new GameEntity();
            levelCom = (LevelCom)entity.NewCom(typeof(LevelCom));
            currentLevel = id;
            levelCom.Init(currentLevel);

            //记录最高关卡记录
            SetHighestLevel();

            // Both messages go out on the game entity after the level is built, so listeners see
            // the new level number.
            this.entity.SendMsg(new MsgData(MsgConfig.MSG_OnLevelStart).SetData("level", currentLevel));

            this.entity.SendMsg(new MsgData(MsgConfig.MSG_OnGuideExecute));
        }

        private void SetHighestLevel()
        {
            // Only raises the saved level; replaying an older level leaves it unchanged.
            if (ScriptConst.User.UserData.Level < currentLevel)
            {
                ScriptConst.User.ChangeLevel(currentLevel);
            }
        }

        private void CloseLevel()
        {
            if (levelCom != null && levelCom.Entity != null)
            {
                levelCom.Entity.Destroy();
            }
        }

        public void AddItemPosition(string tier_index, Vector2 vector2)
        {
            // The first position stored for a key wins and later ones are ignored; GetItemPosition
            // returns Vector2.zero for unknown keys.
            if (!position_hash.ContainsKey(tier_index))
            {
                position_hash.Add(tier_index, vector2);
            }
        }
        public Vector2 GetItemPosition(string tier_index)
        {
            if (position_hash.ContainsKey(tier_index))
            {
                return (Vector2)position_hash[tier_index];
            }
            else
            {
                return Vector2.zero;
            }
        }

        public GameEntity Entity => this.entity;

        public void SetSeleItemPosition(Vector2 vector2)
        {
            seleItemPosition = vector2;
        }
        public Vector2 GetSeleItemPosition(int index)
        {
            // Slots are spaced 118 units apart on x: index 3 gives the base plus (354, 0).
            return seleItemPosition + new Vector2(skewingx * index, 0);
        }

        public void SetMoveItemList(ArrayList moveItemList)
        {
            this.moveItemList = moveItemList;
            // Sorting order follows list order, so later buttons draw over earlier ones.
            for (int i=0;i< moveItemList.Count;i++)
            {
                ((GButton)moveItemList[i]).sortingOrder = i;
            }
        }

        public GButton GetMoveItem()
        {
            // Hidden buttons count as free; the first one found is reset to full scale and handed
            // out, or null is returned when all are visible.
            for (int i = 0; i < moveItemList.Count; i++)
            {
                GButton gButton = (GButton)moveItemList[i];
                if (!gButton.visible)
                {
                    gButton.scale = Vector2.one;
                    return gButton;
                }
            }

            return null;
        }
    }
}
