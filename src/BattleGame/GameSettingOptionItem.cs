/*
 * Binds setting rows to game settings: a base component shows a localized title and re-reads it on
 * LeanLocalization's OnLocalizationChanged, and three subclasses tie a dropdown, slider or toggle
 * to a caller's callback. Each Init stores the title key, refreshes the text, swaps the control's
 * runtime listeners for one that forwards to the callback, sets the starting value and then calls
 * the callback once with it. The caller therefore applies the starting value through the same path
 * as later user changes.
 */
using System;
using System.Collections.Generic;
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BattleGame
{
    public abstract class GameSettingOptionItem : MonoBehaviour
    {
        public TextMeshProUGUI titleText;

        internal string titleKey;
        protected virtual void Awake()
        {
            LeanLocalization.OnLocalizationChanged += OnLanguageChange;
        }
        protected virtual void OnDestroy()
        {
            // Unsubscribing here matches the subscription in Awake, so a destroyed row is not
            // called when the language changes.
            LeanLocalization.OnLocalizationChanged -= OnLanguageChange;
        }

        public virtual void OnLanguageChange()
        {
            titleText.text = LeanLocalization.GetTranslationText(titleKey);
        }
    }



    public class GameSettingDropdownItem : GameSettingOptionItem
    {
        public TMP_Dropdown dropdown;

        /// <summary>
        /// When false, each original option text is a localization key and the shown list is
        /// rebuilt in the current language. When true, the texts are shown exactly as given.
        /// </summary>
        private bool realOptions;
        private List<TMP_Dropdown.OptionData> originalData;

        public override void OnLanguageChange()
        {
            base.OnLanguageChange();
            UpdateDropdownOptions();
        }

        public void Init(string titleKey, List<TMP_Dropdown.OptionData> options, Action<int> onValueChanged, bool realOptions = true, int defaultValue = 0)
        {
            this.titleKey = titleKey;
            this.originalData = options;
            this.realOptions = realOptions;

            // Clearing first means a second Init leaves one forwarding listener instead of
            // stacking a new one on top of the old.
            dropdown.onValueChanged.RemoveAllListeners();
            dropdown.onValueChanged.AddListener(v => onValueChanged?.Invoke(v));

            OnLanguageChange();

            dropdown.SetValueWithoutNotify(defaultValue);
            // The value is set without notifying and the callback is invoked once here, whether
            // or not the value changed.
            onValueChanged?.Invoke(defaultValue);
        }

        private void UpdateDropdownOptions()
        {
            if (!realOptions)
            {
                int count = originalData.Count;
                List<TMP_Dropdown.OptionData> newOptions = new List<TMP_Dropdown.OptionData>(count);
                for (int i = 0; i < count; i++)
                {
                    newOptions.Add(new TMP_Dropdown.OptionData(LeanLocalization.GetTranslationText(originalData[i].text)));
                }
                // A fresh list is built on each language change, so originalData keeps the keys
                // for the next translation.
                dropdown.options = newOptions;
            }
            else
            {
                dropdown.options = originalData;
            }
        }
    }

    public class GameSettingSliderItem : GameSettingOptionItem
    {
        public Slider slider;

        public void Init(string titleKey, Action<float> onValueChanged, float defaultValue = 1f)
        {
            this.titleKey = titleKey;
            OnLanguageChange();

            // The value is assigned while listeners from any earlier Init are still attached; the
            // new callback is added afterwards and gets defaultValue only through the direct call
            // below.
            slider.value = defaultValue;
            slider.onValueChanged.RemoveAllListeners();
            slider.onValueChanged.AddListener(v => onValueChanged?.Invoke(v));
            onValueChanged?.Invoke(defaultValue);
        }
    }

    public class GameSettingToggleItem : GameSettingOptionItem
    {
        public Toggle toggle;

        public void Init(string titleKey, Action<bool> onValueChanged, bool defaultValue = true)
        {
            this.titleKey = titleKey;
            OnLanguageChange();

            toggle.isOn = defaultValue;
            toggle.onValueChanged.RemoveAllListeners();
            toggle.onValueChanged.AddListener(v => onValueChanged?.Invoke(v));
            onValueChanged?.Invoke(defaultValue);
        }
    }
}
