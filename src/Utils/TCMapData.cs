/*
 * Plain holders for parsed level and config data. TCMapData keeps one TCItem per tile layer in an
 * ArrayList, and InitData carries the numbers read from the cfg sheet.
 */
using System.Collections;

namespace ELNEVAN.TripleMatchingLegend.Utils {

    public class TCMapData {

        public ArrayList TripleMatchingLegend;

        public TCItem GetItem(int index) {
            // Returns null when no list was set, when the index is at or past the end, or when the
            // stored entry is not a TCItem.
            if(TripleMatchingLegend != null && index < TripleMatchingLegend.Count) {
                return TripleMatchingLegend[index] as TCItem;
            }
            return null;
        }

    }
    public class TCItem {
        public int tier;
        /// <summary>
        /// Filled in order from the level file's x_y_activate array; food_name is created with the
        /// same length.
        /// </summary>
        public bool[] x_y_activate;
        public string[] food_name;
    }
    public class InitData {
        public int EnergyLimit;                     //体力值上限
        public int AdvertiseEnergyLimit;            //使用看广告获取行动力次数
        public int AdvertiseEnergyAdd;              //看一次广告增加行动力
        public int EnergyRecoverySpeed;             //行动力恢复速度     
        public int EnergyExpend;                    //开始一次游戏消耗点数
        public int DefaultGold;                     //游戏起始金币
        public int goldReward;                      //开始一个游戏获得金币数
        public int UndoOperation;                  //看广告获得道具次数
        public int UndoOperationGold;              //金币兑换一个道具需要的金币
    }
}
