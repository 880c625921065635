/*
 * Shows one row of the deployment list, or the header row when the unit ID keeps its "-1" default.
 * UpdateInfo stores the ID, the available stack and the click callback, sets the sprite, then
 * rebuilds the texts; the same rebuild runs again on each language change. The button passes the
 * stored ID to the callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using Lean.Localization;
using System;

namespace BattleGame
{
    ///<summary>战斗准备物品条目</summary>
    public class BattlePrepareUnitSetterItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// Default ID that marks the header row, which shows column titles in place of unit data.
        /// </summary>
        private const string TitleUnitID = "-1";
        public Image unitSprite;
        public TextMeshProUGUI unitNameText;
        public TextMeshProUGUI heapText;
        public TextMeshProUGUI costText;
        public Button actionBtn;

        private string unitID;
        /// <summary>
        /// Stack count available, shown against the stack one placement needs.
        /// </summary>
        private int totalHeap;
        private Action<string> onClick;

        /// <summary>开始后更新</summary>
        private void Start()
        {
            actionBtn.onClick.AddListener(() => 
            {
                onClick?.Invoke(unitID);
                // Clears the EventSystem selection after each click.
                EventSystem.current.SetSelectedGameObject(null);
            });
            //多语言更新绑定
            LeanLocalization.OnLocalizationChanged += OnLanguageChange;
        }

        private void OnDestroy()
        {
            LeanLocalization.OnLocalizationChanged -= OnLanguageChange;
        }

        ///<summary>更新展示内容</summary>
        public void UpdateInfo(string unitID = TitleUnitID, int totalHeap = 0, Action<string> onClick = null)
        {
            this.unitID = unitID;
            this.totalHeap = totalHeap;
            this.onClick = onClick;
            unitSprite.sprite = MonoSingleton<GameSpriteDatabase>.Instance.GetUnitWorldSprite(this.unitID);
            // Makes the image fully transparent when no sprite is found.
            unitSprite.color = unitSprite.sprite == null ? new Color(1, 1, 1, 0) : Color.white;
            OnLanguageChange();
        }

        private void OnLanguageChange()
        {
            string unitName = "";
            string heap = "";
            string cost = "";
            // The header row shows localized column titles.
            if (string.Equals(unitID, TitleUnitID))
            {
                unitName = LeanLocalization.GetTranslationText("PrepareUnitTitleName");
                heap = LeanLocalization.GetTranslationText("PrepareUnitTitleHeap");
                cost = LeanLocalization.GetTranslationText("PrepareUnitTitleCost");
            }
            else if (MonoSingleton<BattleUnitManager>.Instance.TryGetUnitPf(unitID, out var unitPf))
            {
                int unitHeap = unitPf.heapCount;
                unitName = BattleUnitManager.GetBattleUnitName(unitID);
                // With totalHeap 2 and heapCount 3 this shows a grey "2/3"; grey means too little
                // stock for one placement, the same test SetUnit applies.
                heap = "<sprite=8>" + GameMain.GetStringWithColor(totalHeap.ToString(), totalHeap >= unitHeap ? Color.white : Color.gray) + "/" + unitHeap.ToString();
                cost = ResourceExt.ToIconText(ResourceType.Money) + unitPf.cost.ToString();
            }
            // An ID with no prefab leaves all three texts empty.
            UpdateInfo(unitName, heap, cost);
        }

        ///<summary>更新展示内容</summary>
        private void UpdateInfo(string unitName, string heap, string cost)
        {
            unitNameText.text = unitName;
            heapText.text = heap;
            costText.text = cost;
        }

        /// <summary>
        /// The pointer handlers have empty bodies.
        /// </summary>
        public void OnPointerExit(PointerEventData eventData)
        {
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
        }
    }
}
