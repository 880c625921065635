/*
 * Central audio front end that sends all playback and volume settings through the static
 * SoundManager of the DigitalRuby library. On Awake it maps named clips from two inspector arrays
 * into lookup dictionaries. Background music loops on bgmPlayer and can be pushed onto a stack, so
 * PlayCacheBGM can return to it later. One-shot effects use soundPlayer unless a caller passes
 * another source. Other code reaches it through the MonoSingleton Instance.
 */
using System.Collections.Generic;
using UnityEngine;
using DigitalRuby.SoundManagerNamespace;

namespace BattleGame
{
    public class AudioManager : MonoSingleton<AudioManager>
    {
        public AudioSource bgmPlayer;	// 背景乐播放器
        public AudioSource soundPlayer;	// SE播放器

        [Header("配置组")]
        public AudioData[] bgmData; // 背景乐数据
        public AudioData[] soundData; // CE数据
        Dictionary<string, AudioClip> bgmDataStore;
        Dictionary<string, AudioClip> soundDataStore;

        [Header("特殊音效")]
        public AudioClip dialoguerChangeSound;  // 对话框切换.
        public AudioClip unitMoveSound;         // 单位移动音持续播放.

        /// <summary>
        /// These properties hold no state of their own; they read and write SoundManager's global
        /// settings, so they affect every sound it manages.
        /// </summary>
        public float BGMVolume
        {
            get => SoundManager.MusicVolume;
            set => SoundManager.MusicVolume = value;
        }
        public float SoundVolume
        {
            get => SoundManager.SoundVolume;
            set => SoundManager.SoundVolume = value;
        }
        public bool Mute
        {
            get => SoundManager.Mute;
            set => SoundManager.Mute = value;
        }

        /// <summary>
        /// 重写Awake方法.
        /// </summary>
        public override void Awake()
        {
            // MonoSingleton's own Awake runs before the stores are filled.
            base.Awake();

            // 填充资源库.
            var bgmDataCount = bgmData.Length;
            var soundDataCount = soundData.Length;
            bgmDataStore = new Dictionary<string, AudioClip>(bgmDataCount);
            soundDataStore = new Dictionary<string, AudioClip>(soundDataCount);
            // The music stack is created here, so cached PlayBGM calls and PlayCacheBGM need Awake
            // to have run.
            cacheBGMs = new Stack<AudioClip>(16);

            // 声音填充.
            for (int index = 0; index < bgmDataCount; index++)
            {
                var sourceData = bgmData[index];
                // Uses indexer assignment rather than Add, so a duplicate name keeps the later
                // entry's clip instead of throwing.
                bgmDataStore[sourceData.name] = sourceData.audio;
            }
            for (int index = 0; index < soundDataCount; index++)
            {
                var sourceData = soundData[index];
                soundDataStore[sourceData.name] = sourceData.audio;
            }
        }

        Stack<AudioClip> cacheBGMs;
        /// <summary>
        /// 播放背景乐.
        /// </summary>
        public void PlayBGM(AudioClip bgm, bool cacheCurrentBGM = false)
        {
            // Only a clip that is still playing is saved; a stopped player leaves the stack
            // unchanged.
            if(cacheCurrentBGM && bgmPlayer.isPlaying)
            {
                cacheBGMs.Push(bgmPlayer.clip);
            }
            bgmPlayer.clip = bgm;
            SoundManager.PlayLoopingMusic(bgmPlayer);
        }

        // 播放缓存的背景乐.
        public void PlayCacheBGM()
        {
            if(cacheBGMs.Count > 0)
            {
                // PlayBGM is called without caching here, so returning to a cached track does not
                // push the one that interrupted it. With an empty stack nothing happens.
                PlayBGM(cacheBGMs.Pop());
            }
        }



        /// <summary>
        /// 停止并清空背景乐.
        /// </summary>
        public void StopAndClearCurrentBGM()
        {
            bgmPlayer.Stop();
            // With the player stopped and the clip cleared, a later cached PlayBGM pushes nothing.
            bgmPlayer.clip = null;
        }

        /// <summary>
        /// 播放音效.
        /// </summary>
        public void PlaySound(AudioClip sound, AudioSource soundPlayer = null)
        {
            // The parameter shadows the field of the same name, so this.soundPlayer is the shared
            // fallback used when null is passed.
            SoundManager.PlayOneShotSound(soundPlayer == null ? this.soundPlayer : soundPlayer, sound);
        }

        /// <summary>
        /// 暂停脚本控制的所有循环播放的声音.
        /// </summary>
        public void PauseAllLoopingAudio()
        {
            SoundManager.PauseAll();
        }

        /// <summary>
        /// 重新播放通过脚本控制的所有循环播放的声音.
        /// </summary>
        public void ResumeAllLoopingAudio()
        {
            SoundManager.ResumeAll();
        }

        /// <summary>
        /// 停止脚本控制的所有循环播放的声音.
        /// </summary>
        public void StopAllLoopingAudio()
        {
            SoundManager.StopAll();
        }

        /// <summary>
        /// 播放状态测试器刷新声音.
        /// </summary>
        public void PlayDialoguerChange()
        {
            // A clip left empty in the inspector skips the sound without error.
            if (dialoguerChangeSound == null)
                return;

            PlaySound(dialoguerChangeSound, null);
        }

        /// <summary>
        /// 播放单位移动声音.
        /// </summary>
        public void PlayUnitMove()
        {
            if (unitMoveSound == null)
                return;

            PlaySound(unitMoveSound, null);
        }

        /// <summary>
        /// 通过背景乐名字获取背景乐.
        /// </summary>
        public bool TryGetBGM(string name, out AudioClip bgm)
        {
            return bgmDataStore.TryGetValue(name, out bgm);
        }

        /// <summary>
        /// 通过声音名字获取声音.
        /// </summary>
        public bool TryGetSound(string name, out AudioClip sound)
        {
            return soundDataStore.TryGetValue(name, out sound);
        }

        #region 数据结构.
        // 声音数据.
        [System.Serializable]
        public struct AudioData
        {
            public string name;
            public AudioClip audio;
        }
        #endregion
    }
}
