/*
 * Shows one save-slot entry. Init stores the slot index and the panel's click callback. UpdateInfo
 * fills the preview, the mission name and the save time from PlayerDatabase's cached saves and
 * from MissionDatabase. It runs on Init, on every language change, and through the panel after
 * each save to this slot.
 */
using Lean.Localization;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BattleGame
{
    public class PlayerDataSoltItem : MonoBehaviour
    {
        #region 引用组件

        public Image mainMissonPreviewImage;
        public TextMeshProUGUI mainMissionNameText;
        public TextMeshProUGUI dataSaveTimeAndModeText;
        public Button actionBtn;

        #endregion

        /// <summary>
        /// 该槽位的序号
        /// </summary>
        private int index;

        private Action<int> clickEvent;

        private void Start()
        {
            // The button reports this slot's own index. The null-conditional skips the call if
            // Init has not set a callback yet.
            this.actionBtn.onClick.AddListener(() => this.clickEvent?.Invoke(this.index));
            LeanLocalization.OnLocalizationChanged += this.UpdateInfo;
        }

        private void OnDestroy()
        {
            LeanLocalization.OnLocalizationChanged -= this.UpdateInfo;
        }

        public void Init(int index, Action<int> clickEvent)
        {
            this.index = index;
            this.clickEvent = clickEvent;
            this.UpdateInfo();
        }

        public void UpdateInfo()
        {
            // These defaults describe an empty slot: no sprite, the localized "EmptyText", and no
            // time.
            Sprite previewSprite = null;
            string missionName = LeanLocalization.GetTranslationText("EmptyText");
            string timeAndMode = "";

            if (MonoSingleton<PlayerDatabase>.Instance.TryGetMainMissionIDAndSaveTimeByIndex(this.index, out var missionId, out var saveTime))
            {
                previewSprite = MonoSingleton<MissionDatabase>.Instance.GetMissionPreview(missionId, mainMission: true);//这个存档的任务封面
                missionName = MissionDatabase.GetMissionName(missionId, mainMission: true);//这个存档的任务名
                // Appends "-" so the line reads as the save time, then "-", then the auto or
                // manual label.
                timeAndMode = $"{saveTime}-";//这个存档的存档类型和时间
            }

            // Alpha 0 when there is no sprite, so an empty Image is not drawn as a plain block.
            this.mainMissonPreviewImage.color = new Color(1, 1, 1, previewSprite == null ? 0 : 1);
            this.mainMissonPreviewImage.sprite = previewSprite;

            this.mainMissionNameText.text = missionName;
            // Index 0 is labelled as the auto save and every other index as a manual save.
            this.dataSaveTimeAndModeText.text = timeAndMode + LeanLocalization.GetTranslationText(this.index == 0 ? "AutoSaveText" : "ManualSaveText");
        }
    }
}
