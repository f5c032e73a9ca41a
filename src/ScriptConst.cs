/*
 * Holds the process-wide static state that the startup code fills in and the UI and game code
 * read: managers, the user and game entities, the chosen language, the screen height and the
 * parsed config data.
 */
using ELNEVAN.TripleMatchingLegend.Com;
using ELNEVAN.TripleMatchingLegend.UI;
using ELNEVAN.TripleMatchingLegend.Utils;
using Mirage.Data;
using Mirage.Unity.Core;
using Mirage.Unity.Entity;
using Mirage.Unity.I18n;
using Nuts.ELNEVAN.Game;

namespace ELNEVAN.TripleMatchingLegend {

    public class ScriptConst {
        public static I18nManager I18nM = null;
        public static UIManager UIM = null;
        public static GameEntity Game = null;
        public static UserCom User = null;
        public static GameEntity ADEntity;
        public static AudioManager AudioM;

        public static string Lang;
        public static string UserSource;
        public const string UIPackageName = "TripleMatchingLegendUI";

        public static float UIHeight;

        /// <summary>
        /// The ceiling depends on Lang: jp gives 5000, kr gives 50000, and every other code,
        /// including en or an unset null value, gives 50.
        /// </summary>
        public static float MaxMoney {
            get {
                switch (Lang) {
                    case "jp":
                    return 5000;
                    case "kr":
                    return 50000;
                    default:
                    return 50;
                }
            }
        }

        public static int ItemNum = 15;
        public static int TileNum = 1;
        public static int Maxx = 8;
        public static int Maxy = 10;

        public static InitData InitData;
        public static int TotalNum;

    }
}
