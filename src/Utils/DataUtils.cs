/*
 * Reads static game data through GameConst.Res: the cfg CSV into an InitData, the level count from
 * a zipped JSON, and one level layout per id into a TCMapData. Each call reloads and parses its
 * source, and all of them need LoadAsset to have run.
 */
using Mirage.Data;
using Nuts.ELNEVAN.Game;
using SimpleJSON;
using System.Collections;

namespace ELNEVAN.TripleMatchingLegend.Utils {
    class DataUtils {

        public static InitData InitData() {
            string data = GameConst.Res.LoadText("cfg");
            // Data rows start at index 3. The nine settings are read by position from column 1 of
            // nine consecutive rows, so the row order in cfg must match the field order here; for
            // example, row StartLine+5 feeds DefaultGold. A non-numeric cell makes int.Parse
            // throw.
            CSVData csv = new CSVData(data, -1, -1) { StartLine = 3 };
            csv.ParseColumnName(2); //第3行为列名
            InitData init = new InitData() {
                EnergyLimit = int.Parse(csv.Data[csv.StartLine][1]),
                AdvertiseEnergyLimit = int.Parse(csv.Data[csv.StartLine + 1][1]),
                AdvertiseEnergyAdd = int.Parse(csv.Data[csv.StartLine + 2][1]),
                EnergyRecoverySpeed = int.Parse(csv.Data[csv.StartLine + 3][1]),
                EnergyExpend = int.Parse(csv.Data[csv.StartLine + 4][1]),
                DefaultGold = int.Parse(csv.Data[csv.StartLine + 5][1]),
                goldReward = int.Parse(csv.Data[csv.StartLine + 6][1]),
                UndoOperation = int.Parse(csv.Data[csv.StartLine + 7][1]),
                UndoOperationGold = int.Parse(csv.Data[csv.StartLine + 8][1]),
            };
            return init;
        }

        public static int ReadNumDataJson() {
            JSONNode mData = JSON.Parse(GameConst.Res.LoadZipText("level_datas","init_data.json"));
            return mData["num"].AsInt;
        }

        public static TCMapData ReadMapDataJson(int id) {
            // Each level is a separate zip entry named by id, so id 3 reads levels_3.json.
            JSONNode jsonData = JSON.Parse(GameConst.Res.LoadZipText("level_datas","levels_"+id+".json"));
            TCMapData mapData = new TCMapData();
            JSONArray MapData = jsonData["tileconnect"].AsArray;
            mapData.TripleMatchingLegend = new ArrayList();
            // Each tileconnect entry becomes one TCItem whose tier is its array position, so the
            // first layer is tier 0. Its x_y_activate flags are copied in order, and food_name
            // gets an array of the same length.
            for (int i = 0; i < MapData.Count; i++) {
                TCItem triple_matching_legend = new TCItem();
                triple_matching_legend.tier = i;
                JSONNode triple_matching_legend_xy = MapData[i]["x_y_activate"];
                triple_matching_legend.x_y_activate = new bool[triple_matching_legend_xy.Count];
                triple_matching_legend.food_name = new string[triple_matching_legend_xy.Count];
                for (int j = 0; j < triple_matching_legend_xy.Count; j++) {
                    triple_matching_legend.x_y_activate[j] = triple_matching_legend_xy[j].AsBool;
                }
                mapData.TripleMatchingLegend.Add(triple_matching_legend);
            }
            return mapData;
        }
    }
}
