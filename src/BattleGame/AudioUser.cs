/*
 * Plays its inspector-set clip through AudioManager, either once at Awake or each time the object
 * is enabled, depending on playOnEnable. Disabling a BGM user stops all looping audio that
 * SoundManager controls, not just this clip.
 */
using UnityEngine;

namespace BattleGame
{
    public class AudioUser : MonoBehaviour
    {
        // 播放的音效类型.
        [System.Serializable]
        public enum AudioType
        {
            BGM, Sound
        }

        // 声音类型.
        public AudioType type;

        // 声源.
        public AudioSource audioPlayer;

        // 音源.
        public AudioClip audioClip;

        // 播放声音的条件.
        public bool playOnEnable;

        void Awake()
        {
            if (playOnEnable == false)
                PlayAudio();
        }

        void OnEnable()
        {
            if(playOnEnable == true)
                PlayAudio();
        }

        void OnDisable()
        {
            StopAudio();
        }

        /// <summary>
        /// 强行开始播放.
        /// </summary>
        public void ForcePlayAudio()
        {
            // Acts only when playOnEnable is false, the same case Awake covers, so it replays an
            // Awake-time sound on demand.
            if (playOnEnable == false)
                PlayAudio();
        }

        // 播放声音.
        void PlayAudio()
        {
            switch (type)
            {
                case AudioType.BGM:
                    AudioManager.Instance.PlayBGM(audioClip);
                    break;
                case AudioType.Sound:
                    AudioManager.Instance.PlaySound(audioClip, audioPlayer);
                    break;
            }
        }

        // 停止播放.
        void StopAudio()
        {
            switch (type)
            {
                case AudioType.BGM:
                    // Sound users have no case here, so their one-shot effects run to the end.
                    AudioManager.Instance.StopAllLoopingAudio();
                    break;
            }
        }
    }
}
