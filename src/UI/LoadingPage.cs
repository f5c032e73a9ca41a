/*
 * Shows the loading screen by copying three sprites from the loading prefab in Resources into the
 * page's loaders, and drives a progress bar that runs from 0 to 100. SetProValue expects a
 * fraction and works only after OnCreate has set up the bar.
 */
using UnityEngine;
using UnityEngine.UI;
using FairyGUI;

namespace ELNEVAN.TripleMatchingLegend.UI
{
    /// <summary>
    /// 加载页面
    /// </summary>
    public class LoadingPage : IDialog
    {
        private GProgressBar pro;

        public void OnCreate(GComponent root)
        {
            GameObject prefab = (GameObject)Resources.Load("loading", typeof(GameObject));

            // bg
            Image bg = (Image)prefab.GetComponent(typeof(Image));
            root.GetChild("bg").asLoader.texture = new NTexture(bg.sprite);

            Image btm = (Image)prefab.transform.Find("pic2").GetComponent(typeof(Image));
            root.GetChild("bottom").asLoader.texture = new NTexture(btm.sprite);

            Image top = (Image)prefab.transform.Find("pic1").GetComponent(typeof(Image));
            root.GetChild("top").asLoader.texture = new NTexture(top.sprite);

            this.pro = root.GetChild("pro").asProgress;
            this.pro.max = 100;
            this.pro.min = 0;
            this.pro.value = 0;
        }

        public void OnDestroy()
        {
        }

        public void SetProValue(float value)
        {
            // Scales the fraction to the bar's range and animates over 0.2 seconds; for example,
            // 0.45 tweens to 45.
            this.pro.TweenValue(value * 100, 0.2f);
        }
    }
}
