// Stand-in for DigitalRuby SoundManager, which no registry serves: keeps volumes and mute and drives AudioSources (no sound device).
using System.Collections.Generic;
using UnityEngine;

namespace DigitalRuby.SoundManagerNamespace
{
    public static class SoundManager
    {
        static float musicVolume = 1;
        static bool mute;
        static readonly List<AudioSource> music = new List<AudioSource>();

        // The one-shot sounds played, with their volume, for the host to print; the host empties it.
        public static readonly List<(AudioClip clip, float volume)> Played = new List<(AudioClip, float)>();

        static SoundManager() => EngineLoop.OnReset += () => { musicVolume = SoundVolume = 1; mute = false; music.Clear(); Played.Clear(); };

        public static float MusicVolume { get => musicVolume; set { musicVolume = value; Apply(); } }
        public static float SoundVolume { get; set; } = 1;
        public static bool Mute { get => mute; set { mute = value; Apply(); } }

        public static void PlayLoopingMusic(AudioSource source)
        {
            music.RemoveAll(s => s == null || s == source);
            foreach (var s in music) s.Stop();
            music.Clear();
            music.Add(source);
            Apply();
            source.Play();
        }

        public static void PlayOneShotSound(AudioSource source, AudioClip clip) => Played.Add((clip, mute ? 0 : SoundVolume));

        public static void PauseAll() { foreach (var s in Live()) s.Pause(); }
        public static void ResumeAll() { foreach (var s in Live()) s.UnPause(); }
        public static void StopAll() { foreach (var s in Live()) s.Stop(); music.Clear(); }

        static List<AudioSource> Live() { music.RemoveAll(s => s == null); return music; }
        static void Apply() { foreach (var s in Live()) s.volume = mute ? 0 : musicVolume; }
    }
}
