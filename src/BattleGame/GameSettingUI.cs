/*
 * Drives the settings panel. On Start it fills the resolution and language lists and initializes
 * every setting row from PlayerPrefs with a handler that applies the value and writes it back to
 * PlayerPrefs, then hides the panel. Handlers act on the screen, quality level, audio, FPS display
 * or localization. SetState slides the panel in or out with a DOTween move, activating the object
 * before showing it and deactivating it once the hide tween completes. The resolution dropdown
 * lists filtered screen modes in reverse, and OnResolutionChange maps a dropdown index back into
 * resolutionData by counting from its end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BattleGame
{
    public class GameSettingUI : MonoSingleton<GameSettingUI>
    {
        public TextMeshProUGUI titleText;

        public Button closeBtn;


        [Header("Anim")]
        public RectTransform settingOptionPanel;

        public float panelShowX = 150;


        [Header("Elements")]
        public GameSettingSliderItem musicSlider;

        public GameSettingSliderItem soundSlider;

        public GameSettingToggleItem muteToggle;

        public GameSettingDropdownItem resolutionDropdown;

        public GameSettingToggleItem fullScreenToggle;

        public GameSettingDropdownItem qualityDropdown;

        public GameSettingToggleItem showFPSToggle;

        public GameSettingDropdownItem languageDropdown;


        private List<TMP_Dropdown.OptionData> resolutionOptions;

        /// <summary>
        /// Screen modes left after filtering, in their Screen.resolutions order; resolutionOptions
        /// holds the same entries in reverse.
        /// </summary>
        private List<Resolution> resolutionData;

        private List<TMP_Dropdown.OptionData> languageOptions;

        /// <summary>
        /// Language names parallel to languageOptions, so a dropdown index selects the name passed
        /// to SetCurrentLanguageAll.
        /// </summary>
        private List<string> languageData;

        private bool panelShowing = false;

        private Tween panelAnim;

        private void Start()
        {
            LeanLocalization.OnLocalizationChanged += OnLanguageChange;

            OnLanguageChange();

            closeBtn.onClick.AddListener(() =>
            {
                if (panelShowing)
                {
                    SetState(false);
                }
            });

            // Both caches must be filled before the dropdown Init calls below, which take these
            // option lists.
            CacheResolutions();
            CacheLanguages();

            musicSlider.Init("Music", OnMusicSliderChange, PlayerPrefs.GetFloat("Music", 1f));
            soundSlider.Init("Sound", OnSoundSliderChange, PlayerPrefs.GetFloat("Sound", 1f));
            muteToggle.Init("Mute", OnMuteToggleChange, PlayerPrefs.GetInt("Mute", 0) == 1);

            // Init runs OnResolutionChange at once, and that handler reads
            // fullScreenToggle.toggle.isOn before fullScreenToggle.Init below sets the toggle.
            resolutionDropdown.Init("Resolution", resolutionOptions, OnResolutionChange, true, PlayerPrefs.GetInt("Resolution", 0));
            fullScreenToggle.Init("FullScreen", OnFullScreenToggleChange, PlayerPrefs.GetInt("FullScreen", 1) == 1);

            // Quality options are keys such as Quality_0, translated because realOptions is false;
            // resolution texts are passed with true and shown unchanged.
            qualityDropdown.Init("Quality", GetQualityOptions(), OnQualityChange, false, PlayerPrefs.GetInt("Quality", GameConst.DefaultQualityLevel));
            showFPSToggle.Init("ShowFPS", OnShowFPSToggleChange, PlayerPrefs.GetInt("ShowFPS", 0) == 1);

            // The method group resolves to the OnLanguageChange(int) overload because Init takes
            // an Action<int>; the parameterless overload only updates the title.
            languageDropdown.Init("Language", languageOptions, OnLanguageChange, false, PlayerPrefs.GetInt("Language", 0));

            // A 0.01 second hide tween puts the panel off screen and deactivates the object almost
            // at once.
            SetState(false, 0.01f);
        }

        public override void OnDestroy()
        {
            LeanLocalization.OnLocalizationChanged -= OnLanguageChange;
            base.OnDestroy();
        }

        private void OnLanguageChange()
        {
            if (titleText != null)
            {
                titleText.text = LeanLocalization.GetTranslationText("Setting").ToUpper();
            }
        }

        public void SetState(bool show, float animDuration = 0.15f)
        {
            panelShowing = show;
            if (show)
            {
                gameObject.SetActive(show);
            }

            // Killing the running tween stops an earlier show or hide from moving the panel or
            // running its deactivate callback afterwards.
            if (panelAnim != null)
            {
                panelAnim.Kill();
            }
            // The hidden x is half the UI width plus half the panel width: with a UI width of 1920
            // and a panel 600 wide, the target is 960 + 300 = 1260.
            panelAnim = settingOptionPanel.DOLocalMoveX(show ? panelShowX : (MonoSingleton<UIMain>.Instance.UIWidth * 0.5f + settingOptionPanel.sizeDelta.x * 0.5f), animDuration);
            if (!show)
            {
                panelAnim.onComplete += () => gameObject.SetActive(show);
            }
        }

        #region 音乐，声音
        private void OnMusicSliderChange(float value)
        {
            MonoSingleton<AudioManager>.Instance.BGMVolume = value;
            PlayerPrefs.SetFloat("Music", value);
        }

        private void OnSoundSliderChange(float value)
        {
            MonoSingleton<AudioManager>.Instance.SoundVolume = value;
            PlayerPrefs.SetFloat("Sound", value);
        }

        private void OnMuteToggleChange(bool isOn)
        {
            MonoSingleton<AudioManager>.Instance.Mute = isOn;
            PlayerPrefs.SetInt("Mute", isOn ? 1 : 0);
        }

        #endregion


        #region 分辨率

        #region 缓存分辨率
        private void CacheResolutions()
        {
            if (resolutionOptions == null)
            {
                resolutionOptions = new List<TMP_Dropdown.OptionData>(8);
            }
            else
            {
                resolutionOptions.Clear();
            }

            HashSet<Vector2> existResolutions = new HashSet<Vector2>();

            // Kept modes must have an aspect ratio between 16:10 (1.6) and 16:9 (about 1.78), so
            // 1280 x 1024 (1.25) is dropped.
            float minAspect = 16f / 10;
            float maxAspect = 16f / 9;

            resolutionData = Screen.resolutions.ToList();
            // Walking backwards lets RemoveAt run without skipping items and adds options from the
            // last mode to the first. Where a width and height repeat, for example at several
            // refresh rates, only the one nearest the end is kept.
            for (int i = resolutionData.Count - 1; i >= 0; i--)
            {
                Resolution re = resolutionData[i];
                Vector2 reV2 = new Vector2(re.width, re.height);
                float aspect = (float)re.width / re.height;

                // && binds tighter than ||, so a mode counts as too small only when its width is
                // under 800 and its height is also under 600.
                if (re.width < 800 && re.height < 600 || aspect < minAspect || aspect > maxAspect || existResolutions.Contains(reV2))
                {
                    resolutionData.RemoveAt(i);
                }
                else
                {
                    resolutionOptions.Add(new TMP_Dropdown.OptionData($"{re.width} x {re.height}"));
                    existResolutions.Add(reV2);
                }
            }
        }
        #endregion


        #region 改变分辨率
        private void OnResolutionChange(int value)
        {
            // With three kept modes, dropdown index 0 is the option added from the last mode, so
            // it reads resolutionData[3 - 1 - 0], which is resolutionData[2].
            Resolution re = resolutionData[resolutionData.Count - 1 - value];
            Screen.SetResolution(re.width, re.height, fullScreenToggle.toggle.isOn);
            MonoSingleton<GameMain>.Instance.AfterResolutionChange(new Vector2(re.width, re.height));
            PlayerPrefs.SetInt("Resolution", value);
        }
        #endregion

        #region 全屏
        private void OnFullScreenToggleChange(bool isOn)
        {
            Screen.fullScreen = isOn;
            PlayerPrefs.SetInt("FullScreen", isOn ? 1 : 0);

        }

        #endregion
        #endregion


        #region 质量设定
        private List<TMP_Dropdown.OptionData> GetQualityOptions()
        {
            List<TMP_Dropdown.OptionData> result = new List<TMP_Dropdown.OptionData>(GameConst.QualityLevelCount);
            for (int i = 0; i < GameConst.QualityLevelCount; i++)
            {
                result.Add(new TMP_Dropdown.OptionData("Quality_" + i));
            }
            return result;
        }

        private void OnQualityChange(int value)
        {
            QualitySettings.SetQualityLevel(value);
            PlayerPrefs.SetInt("Quality", value);
        }

        private void OnShowFPSToggleChange(bool isOn)
        {
            MonoSingleton<UIMain>.Instance.gameFPS.gameObject.SetActive(isOn);
            PlayerPrefs.SetInt("ShowFPS", isOn ? 1 : 0);
        }
        #endregion


        #region 语言
        private void CacheLanguages()
        {
            if (languageOptions == null)
            {
                languageOptions = new List<TMP_Dropdown.OptionData>(8);
            }
            else
            {
                languageOptions.Clear();
            }

            if (languageData == null)
            {
                languageData = new List<string>(8);
            }
            else
            {
                languageData.Clear();
            }

            // Entries follow the order of CurrentLanguages.Keys, and the saved Language index
            // refers to that order.
            foreach (string key in LeanLocalization.CurrentLanguages.Keys)
            {
                languageOptions.Add(new TMP_Dropdown.OptionData(key));
                languageData.Add(key);
            }
        }

        private void OnLanguageChange(int value)
        {
            LeanLocalization.SetCurrentLanguageAll(languageData[value]);
            PlayerPrefs.SetInt("Language", value);
        }
        #endregion
    }
}
