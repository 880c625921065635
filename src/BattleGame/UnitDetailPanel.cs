/*
 * Shows a sliding detail panel for one battle unit: portrait, stat texts, skill and passive icons,
 * state effects and an optional buy section. ShowUnitDetail sets the portrait, stores the unit and
 * starts a mask fill tween. Stats, icons, costs and the owned count are filled in only when that
 * tween completes, and then the mask tweens back to full. Localization changes and PlayerDatabase
 * resource events re-render text and costs while a live unit is shown. HideUnitDetail clears the
 * unit, runs the caller's onHide callback and slides the parts off screen, using positions
 * computed from UIMain's UI size.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using Lean.Localization;
using Lean.Pool;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BattleGame
{
    public class UnitDetailPanel : MonoBehaviour
    {
        [Header("Unit detail panel")]
        public Image unitSprite;
        public RectTransform unitSpriteRectTrans;
        public RectTransform unitInfoPanelRectTrans;
        public Image unitInfoMask;
        public TextMeshProUGUI unitNameText;
        public TextMeshProUGUI unitSkillTitleText;
        public TextMeshProUGUI unitHPAndTPText;
        public TextMeshProUGUI unitPhysicAttackText;
        public TextMeshProUGUI unitMagicAttackText;
        public TextMeshProUGUI unitPhysicDefenceText;
        public TextMeshProUGUI unitMagicDefenceText;
        public TextMeshProUGUI unitMoveAndHeapAndCostText;
        public float detailPanelAnimDuration;
        public Button closeBtn;

        [Header("购买信息")]
        public GameObject buyPanel;
        public ResourceInfoUIItem[] costItems;
        public Button buyBtn;
        public TextMeshProUGUI unitCountText;

        [Header("面板展示和收缩控制")]
        public Button scaleInBtn;
        public Button scaleOutBtn;

        [Header("Detail panel skill")]
        public Transform skillItemRoot;
        public SkillUIItem skillItemPf;

        [Header("State effect")]
        public Transform stateEffectItemRoot;
        public StateEffectUIItem stateEffectUIItemPf;

        /// <summary>
        /// Target local Y of the info panel when shown. It is -UIHalfHeight when fully shown, and
        /// lower when the scale-out button collapses the panel.
        /// </summary>
        private float unitDetailPanelShowY;
        /// <summary>
        /// Null while hidden. The Escape handling and TargetIsNull both depend on this.
        /// </summary>
        private BattleUnit detailTargetUnit;
        private Tween unitSpriteAnim;
        private Tween unitInfoAnim;
        private Tween unitInfoMaskFadeInAnim;
        private Tween unitInfoMaskFadeOutAnim;
        public float unitInfoMaskFadeInDuration = 0.15f;
        public float unitInfoMaskFadeOutDuration = 0.25f;
        private StringBuilder infoSB;
        private List<SkillUIItem> skillItemInsts;
        /// <summary>
        /// Scratch map that GetAllStateEffectLife fills on each refresh. It is cleared afterwards,
        /// so it holds nothing between refreshes.
        /// </summary>
        private Dictionary<int, int> stateEffectLife;
        private List<StateEffectUIItem> stateEffectUIItemInsts;
        /// <summary>
        /// Set on each ShowUnitDetail call. When it is null, the buy panel is hidden and both
        /// resource handlers return early.
        /// </summary>
        private Action<string> buyBtnEvent;
        private Action onHide;

        public BattleUnit CurrentUnit => detailTargetUnit;

        /// <summary>
        /// True when nothing is shown or the shown unit is dead. Every refresh method skips in both
        /// cases.
        /// </summary>
        public bool TargetIsNull => detailTargetUnit == null || detailTargetUnit.IsDead;

        private float UIHalfWidth => MonoSingleton<UIMain>.Instance.UIWidth * 0.5f;

        private float UIHalfHeight => MonoSingleton<UIMain>.Instance.UIHeight * 0.5f;

        private void Start()
        {
            infoSB = new StringBuilder();
            skillItemInsts = new List<SkillUIItem>(4);
            stateEffectLife = new Dictionary<int, int>(4);
            stateEffectUIItemInsts = new List<StateEffectUIItem>(4);
            unitDetailPanelShowY = -UIHalfHeight;
            // Starts the panel off screen. onHide is still null here, so no callback runs.
            HideUnitDetail();
            LeanLocalization.OnLocalizationChanged += UpdateText;
            closeBtn.onClick.AddListener(HideUnitDetail);
            buyBtn.onClick.AddListener(delegate
            {
                // Passes the shown unit's id, or null when no unit is shown.
                buyBtnEvent?.Invoke(detailTargetUnit?.unitID);
            });
            scaleInBtn.onClick.AddListener(delegate
            {
                unitDetailPanelShowY = -UIHalfHeight;
                StartUnitDetailAnim();
                scaleInBtn.gameObject.SetActive(false);
                scaleOutBtn.gameObject.SetActive(true);
            });
            scaleOutBtn.onClick.AddListener(delegate
            {
                // Collapsed position: the panel drops by its own height minus 20, so a 20-unit
                // strip stays visible. For example, half height 540 and panel height 300 give -540
                // - 300 + 20 = -820.
                unitDetailPanelShowY = -UIHalfHeight - unitInfoPanelRectTrans.sizeDelta.y + 20;
                StartUnitDetailAnim();
                scaleInBtn.gameObject.SetActive(true);
                scaleOutBtn.gameObject.SetActive(false);
            });
            // Both subscriptions are removed in OnDestroy.
            MonoSingleton<PlayerDatabase>.Instance.onResourceChanged += OnPlayerResourceChanged;
            MonoSingleton<PlayerDatabase>.Instance.onUnitResourceChanged += OnPlayerUnitChanged;
        }

        private void OnDestroy()
        {
            LeanLocalization.OnLocalizationChanged -= UpdateText;
            MonoSingleton<PlayerDatabase>.Instance.onResourceChanged -= OnPlayerResourceChanged;
            MonoSingleton<PlayerDatabase>.Instance.onUnitResourceChanged -= OnPlayerUnitChanged;
        }

        private void Update()
        {
            // Acts only while a unit is shown, so pressing Escape on an already hidden panel does
            // not run onHide again.
            if (Input.GetKeyDown(KeyCode.Escape) && detailTargetUnit != null)
            {
                HideUnitDetail();
            }
        }

        private void OnPlayerResourceChanged()
        {
            if (TargetIsNull || buyBtnEvent == null)
            {
                return;
            }

            int index = 0;
            bool canBuy = true;

            // Each recruit cost entry fills the cost slot at the same index, tinted red when the
            // player lacks it. Any shortfall leaves canBuy false. The number of cost entries must
            // not exceed costItems.Length. If no cost is found, the button stays enabled.
            if (MonoSingleton<BattleUnitManager>.Instance.TryGetUnitRecruitCost(detailTargetUnit.unitID, out var cost))
            {
                int costCount = cost.Length;

                for (int i = 0; i < costCount; i++)
                {
                    ResourceInfo resourceInfo = cost[i];
                    bool enough = MonoSingleton<PlayerDatabase>.Instance.ResourceEnough(resourceInfo);
                    costItems[i].UpdateInfo(resourceInfo.type, resourceInfo.count, enough ? Color.white : Color.red);
                    canBuy &= enough;
                }

                index += costCount;
            }

            // Clears the slots after the used ones. For example, 2 costs and 4 slots clear slots 2
            // and 3.
            for (int i = index, count = costItems.Length; i < count; i++)
            {
                costItems[i].Clear();
            }

            buyBtn.interactable = canBuy;
        }

        private void OnPlayerUnitChanged()
        {
            if (TargetIsNull || buyBtnEvent == null)
            {
                return;
            }

            unitCountText.text = $"<sprite=8>{MonoSingleton<PlayerDatabase>.Instance.GetUnitCount(detailTargetUnit.unitID).ToString()}";
        }

        /// <summary>
        /// Re-renders on turn end so HP, TP and state effect lives match the new turn.
        /// </summary>
        public void OnBattleTurnEnd(object sender, EventArgs e)
        {
            UpdateCurrentUnitDetail();
        }

        public void ShowUnitDetail(string unitID, Action<string> buyEvent = null, Action onHide = null)
        {
            // If no prefab matches the id, nothing changes and the callbacks are not stored.
            if (MonoSingleton<BattleUnitManager>.Instance.TryGetUnitPf(unitID, out var unitPfInst))
            {
                ShowUnitDetail(unitPfInst, buyEvent, onHide);
            }
        }

        public void ShowUnitDetail(BattleUnit unit, Action<string> buyEvent = null, Action onHide = null)
        {
            unitSprite.sprite = MonoSingleton<GameSpriteDatabase>.Instance.GetUnitPortrait(unit.unitID);
            bool hasSprite = unitSprite.sprite != null;
            unitSprite.SetNativeSize();
            // Alpha 0 hides the image when no portrait was found.
            unitSprite.color = new Color(1f, 1, 1f, hasSprite ? 1 : 0);
            // Stops earlier mask tweens, so a previous fade-in cannot complete and render over the
            // new unit.
            KillUnitInfoMaskAnim();
            UpdateUnitInfo(unit);
            KillUnitDetailAnim();
            StartUnitDetailAnim();
            // Stored after the tween starts. The completion handler reads them later, when the
            // tween finishes.
            buyBtnEvent = buyEvent;
            this.onHide = onHide;
        }

        public void UpdateCurrentUnitDetail()
        {
            if (TargetIsNull)
            {
                return;
            }

            UpdateText();
            //技能和被动设定
            int[] states = detailTargetUnit.passiveStateIDs;
            // Passive states fill the first icon slots, then skill ids follow. For example, 1
            // passive and 3 skills give item 0 the passive and items 1 to 3 skill ids 0 to 2.
            int stateCount = states == null ? 0 : states.Length;
            int[] ids = detailTargetUnit.skillAbility.skillIDs;
            int idCount = ids.Length;
            int targetItemCount = stateCount + idCount;
            int currentItemCount = skillItemInsts.Count;

            // Spawns only the missing items. The next loop despawns extras from the end, so the
            // remaining indexes stay valid.
            for (int i = currentItemCount; i < targetItemCount; i++)
            {
                skillItemInsts.Add(LeanPool.Spawn(skillItemPf, skillItemRoot));
            }

            for (int i = currentItemCount - 1; i >= targetItemCount; i--)
            {
                LeanPool.Despawn(skillItemInsts[i], 0);
                skillItemInsts.RemoveAt(i);
            }

            for (int i = 0; i < stateCount; i++)
            {
                skillItemInsts[i].UpdateIcon(false, states[i]);
            }

            for (int i = stateCount; i < targetItemCount; i++)
            {
                skillItemInsts[i].UpdateIcon(true, ids[i - stateCount]);
            }

            //状态效果设定
            detailTargetUnit.GetAllStateEffectLife(stateEffectLife);
            // The item count follows the dictionary entry count, and items are filled in the
            // dictionary's enumeration order.
            int currentLifeCount = stateEffectLife.Count;
            int currentSECount = stateEffectUIItemInsts.Count;
            int index = 0;
            for (int i = currentSECount; i < currentLifeCount; i++)
            {
                stateEffectUIItemInsts.Add(LeanPool.Spawn(stateEffectUIItemPf, stateEffectItemRoot));
            }

            for (int i = currentSECount - 1; i >= currentLifeCount; i--)
            {
                LeanPool.Despawn(stateEffectUIItemInsts[i], 0);
                stateEffectUIItemInsts.RemoveAt(i);
            }

            foreach (KeyValuePair<int, int> sePair in stateEffectLife)
            {
                stateEffectUIItemInsts[index].UpdateInfo(sePair.Key, sePair.Value);
                index++;
            }

            // Emptied so the next refresh starts from an empty map.
            stateEffectLife.Clear();
        }

        public void HideUnitDetail()
        {
            // Cleared before onHide runs, so the callback sees CurrentUnit as null.
            detailTargetUnit = null;
            onHide?.Invoke();
            KillUnitDetailAnim();
            StartUnitDetailAnim(false);
        }

        private void KillUnitInfoMaskAnim()
        {
            if (unitInfoMaskFadeInAnim != null)
            {
                unitInfoMaskFadeInAnim.Kill();
            }

            if (unitInfoMaskFadeOutAnim != null)
            {
                unitInfoMaskFadeOutAnim.Kill();
            }
        }

        private void UpdateUnitInfo(BattleUnit unit)
        {
            detailTargetUnit = unit;
            //从半透明灰色遮罩到变清晰
            unitInfoMaskFadeInAnim = unitInfoMask.DOFillAmount(0, unitInfoMaskFadeInDuration);
            // Content refresh waits until the fill reaches 0. OnUnitInfoMaskFadeInComplete then
            // fills the panel and tweens the mask back to 1.
            unitInfoMaskFadeInAnim.onComplete = OnUnitInfoMaskFadeInComplete;
        }

        private void OnUnitInfoMaskFadeInComplete()
        {
            UpdateCurrentUnitDetail();
            // The buy panel is shown only when a buy callback was passed.
            buyPanel.SetActive(buyBtnEvent != null);
            // Fills the cost slots and owned count at once, instead of waiting for the next
            // resource event.
            OnPlayerResourceChanged();
            OnPlayerUnitChanged();
            unitInfoMaskFadeOutAnim = unitInfoMask.DOFillAmount(1, unitInfoMaskFadeOutDuration);
        }

        private void UpdateText()
        {
            if (TargetIsNull)
            {
                return;
            }

            // infoSB is cleared after each text, so blocks do not run together. The maximum HP
            // falls back to current HP when TotalHitPoints is 0, so 30 HP shows 30/30.
            unitNameText.text = BattleUnitManager.GetBattleUnitName(detailTargetUnit.unitID);
            unitSkillTitleText.text = $"{LeanLocalization.GetTranslationText("Skill")}：";
            //HP和TP
            infoSB.Append(LeanLocalization.GetTranslationText("HP"))
                  .Append("：")
                  .Append(detailTargetUnit.HitPoints)
                  .Append("/")
                  .Append(detailTargetUnit.TotalHitPoints == 0 ? detailTargetUnit.HitPoints : detailTargetUnit.TotalHitPoints);
            infoSB.Append("\r\n");
            // TP shows "0" unless a cell manager exists and a battle is running. Maximum TP falls
            // back to current TP when TotalTP is 0.
            infoSB.Append(LeanLocalization.GetTranslationText("TP"))
                  .Append("：")
                  .Append(MonoSingleton<GameMain>.Instance.BattleCellManager != null && MonoSingleton<GameMain>.Instance.BattleCellManager.BattleRunning ? (object)detailTargetUnit.tp : "0")
                  .Append("/")
                  .Append(detailTargetUnit.TotalTP == 0 ? detailTargetUnit.tp : detailTargetUnit.TotalTP);
            unitHPAndTPText.text = infoSB.ToString();
            infoSB.Clear();
            //物理攻击
            infoSB.Append(LeanLocalization.GetTranslationText("PhysicAttack"))
                  .Append("：")
                  .Append(detailTargetUnit.physicAttack);
            unitPhysicAttackText.text = infoSB.ToString();
            infoSB.Clear();
            //魔法攻击
            infoSB.Append(LeanLocalization.GetTranslationText("MagicAttack"))
                  .Append("：")
                  .Append(detailTargetUnit.magicAttack);
            unitMagicAttackText.text = infoSB.ToString();
            infoSB.Clear();
            //物理防御
            infoSB.Append(LeanLocalization.GetTranslationText("PhysicDefence"))
                  .Append("：")
                  .Append(detailTargetUnit.physicDefence)
                  .Append("%");
            // Defence values are shown as percentages.
            unitPhysicDefenceText.text = infoSB.ToString();
            infoSB.Clear();
            //魔法防御
            infoSB.Append(LeanLocalization.GetTranslationText("MagicDefence"))
                  .Append("：")
                  .Append(detailTargetUnit.magicDefence)
                  .Append("%");
            unitMagicDefenceText.text = infoSB.ToString();
            infoSB.Clear();
            //移动力和称号和费用
            infoSB.Append(LeanLocalization.GetTranslationText("MovePoint"))
                  .Append("：")
                  .Append(detailTargetUnit.MovementPoints)
                  .Append("/")
                  .Append(Mathf.Max(detailTargetUnit.MovementPoints, detailTargetUnit.TotalMovementPoints));
            // The maximum shown is the larger of current and total movement, so 5 current with 4
            // total reads 5/5.
            infoSB.Append("\r\n");
            infoSB.Append(LeanLocalization.GetTranslationText("Heap"))
                  .Append("：")
                  .Append("<sprite=8>")
                  .Append(detailTargetUnit.HeapStr);
            infoSB.Append("\r\n");
            infoSB.Append(LeanLocalization.GetTranslationText("Money"))
                  .Append("：")
                  .Append(detailTargetUnit.cost)
                  .Append("<sprite=3>");
            unitMoveAndHeapAndCostText.text = infoSB.ToString();
            infoSB.Clear();
        }

        private void KillUnitDetailAnim()
        {
            if (unitSpriteAnim != null)
            {
                unitSpriteAnim.Kill();
            }

            if (unitInfoAnim != null)
            {
                unitInfoAnim.Kill();
            }
        }

        /// <summary>
        /// The sprite slides horizontally: shown x = half sprite width - half UI width, and hidden
        /// x is one full sprite width further left. For example, UI width 1920 and sprite width 400
        /// give -760 shown and -1160 hidden. The info panel moves to unitDetailPanelShowY, or 500
        /// below the bottom edge, and the sprite tween uses half the duration.
        /// </summary>
        private void StartUnitDetailAnim(bool show = true)
        {
            float spriteShowHalfW = unitSpriteRectTrans.sizeDelta.x * 0.5f;
            float spriteShowPosX = spriteShowHalfW - UIHalfWidth;
            float spriteHidePosX = -spriteShowHalfW - UIHalfWidth;
            float infoHidePosY = -(UIHalfHeight + 500);
            unitSpriteAnim = unitSpriteRectTrans.DOLocalMoveX(show ? spriteShowPosX : spriteHidePosX, detailPanelAnimDuration * 0.5f);
            unitInfoAnim = unitInfoPanelRectTrans.DOLocalMoveY(show ? unitDetailPanelShowY : infoHidePosY, detailPanelAnimDuration);
        }
    }
}
