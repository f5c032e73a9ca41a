/*
 * Sets up resource access for the game, picking the asset source by platform, and registers the
 * FairyGUI package before anything is loaded through GameConst.Res. The button click sound is
 * resolved last because it needs the finished ResManager.
 */
using FairyGUI;
using Mirage.Unity.Core;
using Mirage.Unity.Res;
using Mirage.Unity.Res.Source;
using Mirage.Unity.Utils;
using Nuts.ELNEVAN.Game;
using UnityEngine;

namespace ELNEVAN.TripleMatchingLegend {
    public class AssetAction {
        public static void LoadAsset() {
            if (MirageEngine.Platform == Platform.WINDOWS) {
                GameConst.Res = new ResManager(new DevelopAssetSource("Assets/Data/" + GameConst.Ver.Resource, "Assets/Data/common"));
                UIPackage.AddPackage("Assets/Data/" + GameConst.Ver.Resource + "/ui/TripleMatchingLegendUI");
            } else {
                // Passing true also unloads objects loaded from earlier bundles, so bundles from a
                // previous init do not stay loaded next to the new ones.
                AssetBundle.UnloadAllAssetBundles(true);
                // File names are the lowercased version name plus a suffix, so a name of Demo
                // reads demo_ui.res. This one bundle object is both registered with FairyGUI and
                // added to the source below.
                AssetBundle uires = AssetBundle.LoadFromFile(ClientUtils.CientDataPath(GameConst.Ver.Name.ToLower() + "_ui.res"));
                UIPackage.AddPackage(uires);
                AssetBundleSource source = new AssetBundleSource();
                source.AddAssetBundle(GameConst.Ver.Name.ToLower() + "_common_data", AssetBundle.LoadFromFile(ClientUtils.CientDataPath(GameConst.Ver.Name.ToLower() + "_common_data.res")));
                source.AddAssetBundle(GameConst.Ver.Name.ToLower() + "_data", AssetBundle.LoadFromFile(ClientUtils.CientDataPath(GameConst.Ver.Name.ToLower() + "_data.res")));
                source.AddAssetBundle(GameConst.Ver.Name.ToLower() + "_ui", uires);
                GameConst.Res = new ResManager(source);
            }
            UIConfig.buttonSound = new NAudioClip((AudioClip)GameConst.Res.Load("btn_click", typeof(AudioClip)));
        }
    }
}
