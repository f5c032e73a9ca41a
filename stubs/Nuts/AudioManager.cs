// Stand-in for the game library's audio player and scene behaviour (Nuts.ELNEVAN.Game.AudioManager, GameScene).
using System.Collections.Generic;
using Mirage.Sys;
using UnityEngine;

namespace Nuts.ELNEVAN.Game
{
    public class GameScene : MonoBehaviour
    {
    }

    // Clips come from GameConst.Res; two AudioSources on the listener object play them.
    public class AudioManager
    {
        private readonly AudioSource music;
        private readonly AudioSource sound;
        private readonly Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();
        private bool mute;

        public AudioManager(GameObject listenerGo)
        {
            music = listenerGo.AddComponent<AudioSource>();
            music.loop = true;
            sound = listenerGo.AddComponent<AudioSource>();
        }

        public bool Mute
        {
            get => mute;
            set
            {
                mute = value;
                music.mute = value;
                sound.mute = value;
            }
        }

        public void PlayMusic(string name, float volume)
        {
            music.Stop();
            music.clip = Clip(name);
            music.volume = volume;
            music.Play();
        }

        public void PlaySound(string name)
        {
            sound.PlayOneShot(Clip(name));
        }

        private AudioClip Clip(string name)
        {
            if (!clips.TryGetValue(name, out AudioClip clip))
            {
                clip = GameConst.Res?.Load(name, typeof(AudioClip)) as AudioClip;
                if (clip == null)
                {
                    Log.Error("Cannot find audio: " + name);
                    return null;
                }
                clips[name] = clip;
            }
            return clip;
        }
    }
}
