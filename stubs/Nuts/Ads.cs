// Stand-in for the ad SDK and install attribution components (Nuts.PPA.Com, Nuts.PPA.Com.AppLovin).
using System;
using Mirage.Msg;
using Mirage.Sys;
using Mirage.Unity.Core;
using Mirage.Unity.Entity;

namespace Nuts.PPA.Com
{
    public class AppsFlyerBehaviour
    {
        public static AppsFlyerBehaviour Instance { get; } = new AppsFlyerBehaviour();

        public Action<string> onGetInstallSource;

        // The install source (env TML_INSTALL_SOURCE, default "organic") arrives on a later frame.
        public void Init(string devKey, string appId = null)
        {
            MirageEngine.DelayInvoke(0, () =>
            {
                string source = Environment.GetEnvironmentVariable("TML_INSTALL_SOURCE");
                onGetInstallSource?.Invoke(string.IsNullOrEmpty(source) ? "organic" : source);
            });
        }
    }
}

namespace Nuts.PPA.Com.AppLovin
{
    public class MaxSDKCom : IGameCom
    {
        private string key;
        private string[] units = new string[0];

        public void OnInit(GameEntity entity)
        {
        }

        public void OnDestroy()
        {
        }

        public void Init(string key, params string[] units)
        {
            this.key = key;
            this.units = units;
        }

        public void ShowDebugger()
        {
            Log.Debug($"[ads] sdk key {key}, units {string.Join(", ", units)}");
        }
    }

    // With env TML_ADS=off: LoadFail and PlayFail, then cb(false); else PlayStart, 1 s of play, PlayEnd, cb(true).
    public abstract class ADCom : IGameCom
    {
        private const int NoFillCode = 204;
        private GameEntity entity;

        public bool IsPlaying { get; private set; }

        public void OnInit(GameEntity entity)
        {
            this.entity = entity;
        }

        public void OnDestroy()
        {
            entity = null;
        }

        public void Play(Action<bool> cb)
        {
            string com = GetType().Name;
            if (IsPlaying)
            {
                MirageEngine.DelayInvoke(0, () => cb?.Invoke(false));
                return;
            }
            if ("off".Equals(Environment.GetEnvironmentVariable("TML_ADS"), StringComparison.OrdinalIgnoreCase))
            {
                MirageEngine.DelayInvoke(0, () =>
                {
                    Log.Debug($"[ads] {com} no fill");
                    entity?.SendMsg(new MsgData("LoadFail@" + com).SetData("code", NoFillCode));
                    entity?.SendMsg(new MsgData("PlayFail@" + com).SetData("code", NoFillCode));
                    cb?.Invoke(false);
                });
                return;
            }
            IsPlaying = true;
            Log.Debug($"[ads] {com} plays");
            entity?.SendMsg(new MsgData("PlayStart@" + com).SetData("time", (int)MirageEngine.TotalTime));
            MirageEngine.DelayInvoke(1f, () =>
            {
                IsPlaying = false;
                entity?.SendMsg(new MsgData("PlayEnd@" + com).SetData("time", (int)MirageEngine.TotalTime));
                cb?.Invoke(true);
            });
        }
    }

    public class RewardADCom : ADCom
    {
    }

    public class InterADCom : ADCom
    {
    }
}
