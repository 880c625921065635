using System;
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BattleGame
{
    /// <summary>
    /// Unit tile of the castle and the training camp: portrait, name and owned count. A click opens
    /// the unit detail panel in buy mode, and buying recruits one unit for its recruit cost.
    /// </summary>
    public class UnitUIItem : MonoBehaviour
    {
        public string unitID;
        public Image unitSprite;
        public TextMeshProUGUI unitNameText;
        public TextMeshProUGUI unitCountText;
        public Button actionBtn;

        /// <summary>
        /// 点击单位打开详情面板时
        /// </summary>
        internal Action onUnitClick;

        /// <summary>
        /// 该单位打开的详情面板关闭时
        /// </summary>
        internal Action onDetailPanelHide;

        void Start()
        {
            unitSprite.sprite = MonoSingleton<GameSpriteDatabase>.Instance.GetUnitPortrait(unitID);
            // Fully transparent when there is no portrait, so no white box shows.
            unitSprite.color = unitSprite.sprite == null ? new Color(1, 1, 1, 0) : Color.white;

            actionBtn.onClick.AddListener(() =>
            {
                onUnitClick?.Invoke();
                MonoSingleton<UIMain>.Instance.UnitDetailPanelInst.ShowUnitDetail(unitID, RecruitUnit, () => onDetailPanelHide?.Invoke());
            });

            OnLanguageChanged();
            OnUnitResourceChanged();
            LeanLocalization.OnLocalizationChanged += OnLanguageChanged;
            MonoSingleton<PlayerDatabase>.Instance.onUnitResourceChanged += OnUnitResourceChanged;
        }

        void OnDestroy()
        {
            LeanLocalization.OnLocalizationChanged -= OnLanguageChanged;
            MonoSingleton<PlayerDatabase>.Instance.onUnitResourceChanged -= OnUnitResourceChanged;
        }

        void OnLanguageChanged()
        {
            unitNameText.text = BattleUnitManager.GetBattleUnitName(unitID);
        }

        void OnUnitResourceChanged()
        {
            unitCountText.text = GameConst.BattleUnitHeapSign + MonoSingleton<PlayerDatabase>.Instance.GetUnitCount(unitID).ToString();
        }

        /// <summary>
        /// The detail panel passes null when it shows no unit. The buy button is off while the
        /// resources are short, so the cost is not checked again here.
        /// </summary>
        void RecruitUnit(string unitId)
        {
            if (unitId == null)
            {
                return;
            }
            MonoSingleton<PlayerDatabase>.Instance.AddUnitCount(unitId, 1);
            if (MonoSingleton<BattleUnitManager>.Instance.TryGetUnitRecruitCost(unitId, out ResourceInfo[] cost))
            {
                MonoSingleton<PlayerDatabase>.Instance.ReduceResource(cost);
            }
        }
    }
}
