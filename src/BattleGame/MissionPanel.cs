/*
 * Base mission panel: it shows a title, details and reward text, and its start button calls
 * whichever onMissionStart the owner assigned. The button label follows language changes from
 * Start until the object is destroyed, and subclasses extend that refresh through the virtual
 * hooks.
 */
using System;
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BattleGame
{
    public class MissionPanel : MonoBehaviour
    {
        public TextMeshProUGUI panelTitleText;
        public TextMeshProUGUI missionTitleText;
        public TextMeshProUGUI missionDetailText;
        public TextMeshProUGUI missionRewardText;
        public TextMeshProUGUI startMissionBtnText;

        public RectTransform missionDetailRect;
        public Scrollbar missionDetailScrollbar;
        public Button startMissionBtn;

        internal Action onMissionStart;

        protected virtual void Start()
        {
            startMissionBtn.onClick.AddListener(() =>
            {
                onMissionStart?.Invoke();
            });

            LeanLocalization.OnLocalizationChanged += OnLanguageChanged;
            // Runs once straight away, because the event only fires on later language changes.
            OnLanguageChanged();
        }

        protected virtual void OnDestroy()
        {
            LeanLocalization.OnLocalizationChanged -= OnLanguageChanged;
        }

        protected virtual void OnLanguageChanged()
        {
            startMissionBtnText.text = LeanLocalization.GetTranslationText("StartMission");
        }

        public void UpdatePanelTitle(string panelTitle)
        {
            panelTitleText.text = panelTitle;
        }

        /// <summary>
        /// Turns each literal backslash-n pair in the texts into a CRLF line break. The layout is
        /// then rebuilt at once so the scrollbar value of 1 is set against the new text size.
        /// </summary>
        public void UpdateMissionInfo(string missionTitle, string missionDetail, string missionReward)
        {
            missionTitleText.text = missionTitle.Replace("\\n", "\r\n");
            missionDetailText.text = missionDetail.Replace("\\n", "\r\n");
            missionRewardText.text = missionReward.Replace("\\n", "\r\n");
            LayoutRebuilder.ForceRebuildLayoutImmediate(missionDetailRect);
            missionDetailScrollbar.value = 1f;
        }
    }
}
