/*
 * Runs the pre-battle deployment panel: it tracks remaining money and per-unit stock, lists the
 * units that fit a selected cell, and places or refunds units while adjusting both budgets. Init
 * must run before any other public call, because it creates the dictionaries and row list the
 * other methods use; with showAllUnits set, Start calls Init from the player database and keeps
 * the rows in step with its change event. Selecting a cell filters UnitConfigs by unit type into
 * suitableConfigs, resizes the pooled rows to match and refills them. Clicking a row calls
 * SetUnit, which spends money and stock, while RemoveCellUnit gives them back.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Lean.Localization;
using TbsFramework.Cells;
using TbsFramework.Units;
using DG.Tweening;
using Lean.Pool;
using System.Collections;
using System.Collections.Generic;

namespace BattleGame
{
    ///<summary>战斗准备UI</summary>
    public class BattlePrepareUI : MonoBehaviour
    {
        #region property
        /// <summary>
        /// Remaining money; totalMoney keeps the starting amount, so the amount spent is their
        /// difference.
        /// </summary>
        public int Money { get; private set; }
        /// <summary>
        /// Unit ID mapped to the stack count still available for placement.
        /// </summary>
        public Dictionary<string, int> UnitConfigs { get; private set; }
        #endregion

        [Tooltip("是否需要显示所有单位，城镇面板处需要设为true")]
        public bool showAllUnits;
        public TextMeshProUGUI panelTitleText;
        [Header("Money UI")]
        public TextMeshProUGUI totalMoneyText;
        public TextMeshProUGUI usedMoneyText;
        [Header("Unit")]
        public BattlePrepareUnitSetterItem titleItem;
        public BattlePrepareUnitSetterItem itemPf;
        public GridLayoutGroup itemRoot;
        public RectTransform itemPanelRect;
        /// <summary>
        /// Vertical grid spacing runs from itemStartSpaceY to itemEndSpaceY when a cell is
        /// selected; itemAnimDuration times the panel slide, and a quarter of it times the spacing.
        /// </summary>
        public float itemStartSpaceY;
        public float itemEndSpaceY;
        public float itemAnimDuration;
        private int totalMoney;
        private BattlePrepare battlePrepare;
        private Cell targetCell;
        /// <summary>
        /// Subset of UnitConfigs shown as rows, with counts copied at filtering time; its
        /// enumeration order is the row order.
        /// </summary>
        private Dictionary<string, int> suitableConfigs;
        private List<BattlePrepareUnitSetterItem> unitItems;
        private string currentSelectedUnitID;
        private float itemPanelHalfWidth;
        /// <summary>
        /// Starts true in Init so that the first SetItemPanelState(false) passes the equality guard
        /// and slides the panel out.
        /// </summary>
        private bool itemPanelShowing;
        private Tween panelMoveAnim;

        /// <summary>开始后更新</summary>
        private void Start()
        {
            //先激活组件，初始化比较方便
            titleItem.UpdateInfo();
            //多语言更新绑定
            LeanLocalization.OnLocalizationChanged += OnLanguageChange;
            //init at last
            if (showAllUnits)
            {
                Init(MonoSingleton<PlayerDatabase>.Instance.GetResourceValue(ResourceType.Money), 
                    MonoSingleton<PlayerDatabase>.Instance.UnitResourceInfo);//singleton of instance may be inited in wrong order
                // Fills the rows once before subscribing, so the list is complete without waiting
                // for a change event.
                OnPlayerUnitResourceChanged();
                MonoSingleton<PlayerDatabase>.Instance.onUnitResourceChanged += OnPlayerUnitResourceChanged;
            }
        }

        private void OnDestroy()
        {
            LeanLocalization.OnLocalizationChanged -= OnLanguageChange;
            if (showAllUnits)
            {
                // Unsubscribes only in the mode that subscribed in Start.
                MonoSingleton<PlayerDatabase>.Instance.onUnitResourceChanged -= OnPlayerUnitResourceChanged;
            }
            // Stops a running spacing animation.
            StopAllCoroutines();
        }

        private void OnLanguageChange()
        {
            panelTitleText.text = LeanLocalization.GetTranslationText("PrepareUnitPanelTitle");
            UpdateMoneyText();
        }

        ///<summary>更新文本内容</summary>
        private void UpdateMoneyText()
        {
            // With Money 120 this reads as the localized money label, the sprite tag and "：120".
            totalMoneyText.text = LeanLocalization.GetTranslationText("Money") + "<sprite=3>：" + Money.ToString();
            // With totalMoney 200 and Money 120 this shows "-80".
            usedMoneyText.text = "-" + (totalMoney - Money);
        }

        private void OnPlayerUnitResourceChanged()
        {
            // In showAllUnits mode the rows mirror every database entry, with no filtering by unit
            // type.
            suitableConfigs = MonoSingleton<PlayerDatabase>.Instance.UnitResourceInfo;
            EnsureUnitItemCount();
            UpdateUnitItems();
        }

        ///<summary>初始化</summary>
        public void Init(int money, Dictionary<string, int> unitConfigs)
        {
            totalMoney = money;
            Money = money;
            itemPanelHalfWidth = itemPanelRect.sizeDelta.x * 0.5f;
            UnitConfigs = unitConfigs;

            //仍需减去己方部署好的单位
            Unit[] units = FindObjectsOfType<Unit>();
            // Subtracts stacks the human player has already deployed: stock 10 and heapCount 4
            // leave 6, and the result is clamped at 0. Deployed IDs missing from the configs get
            // an entry of 0, so a later refund in RemoveCellUnit has a key to add to. Money is not
            // reduced here.
            for (int i = 0, length = units.Length; i < length; i++)
            {
                BattleUnit battleUnit = units[i] as BattleUnit;
                if (battleUnit.belongHumanPlayerData)
                {
                    if (UnitConfigs.ContainsKey(battleUnit.unitID))
                    {
                        int remain = UnitConfigs[battleUnit.unitID] - battleUnit.heapCount;
                        UnitConfigs[battleUnit.unitID] = Mathf.Max(0, remain);
                    }
                    else
                    {
                        UnitConfigs[battleUnit.unitID] = 0;
                    }
                }
            }
            OnLanguageChange();

            battlePrepare = MonoSingleton<GameMain>.Instance.BattlePrepare;
            // Created here, which is why SetTargetCell, SetUnit and RemoveCellUnit need Init to
            // run first.
            suitableConfigs = new Dictionary<string, int>();
            unitItems = new List<BattlePrepareUnitSetterItem>();
            itemPanelShowing = true;
            SetItemPanelState(false);
        }

        ///<summary>设置目标格子</summary>
        public void SetTargetCell(Cell target, BattleUnitType unitType)
        {
            // Restores the previously highlighted cell before switching; a null target only hides
            // the panel.
            if (targetCell != null)
            {
                battlePrepare.RecoveryCellState(targetCell as BattleCell);
            }
            targetCell = target;
            if(targetCell != null)
            {
                targetCell.MarkAsHighlighted();
                // Slides the panel in and restarts the spacing animation, then filters the
                // configs, matches the row count and refills the rows.
                SetItemPanelState(true);
                PlayItemAnim();
                CacheSuitableConfigs(unitType);
                EnsureUnitItemCount();
                UpdateUnitItems();
            }
            else
            {
                SetItemPanelState(false);
            }
        }

        private void CacheSuitableConfigs(BattleUnitType unitType)
        {
            suitableConfigs.Clear();
            foreach (var keyValue in UnitConfigs)
            {
                // Keeps only IDs whose prefab exists and matches the cell's unit type; auxiliary
                // units are kept only when the battle allows them.
                if (MonoSingleton<BattleUnitManager>.Instance.TryGetUnitPf(keyValue.Key, out var unitPf) &&
                    MonoSingleton<BattleUnitManager>.Instance.IsUnitType(unitPf, unitType))
                {
                    if (battlePrepare.useAuxiliary || !unitPf.auxiliary)
                    {
                        suitableConfigs[keyValue.Key] = keyValue.Value;
                    }
                }
            }
        }

        private void EnsureUnitItemCount()
        {
            int currentCount = unitItems.Count;
            int targetCount = suitableConfigs.Count;
            // Only one loop runs. With 5 rows and 3 configs, indices 4 and 3 go back to the pool;
            // with 2 rows and 3 configs, one row is spawned.
            for (int i = currentCount - 1; i >= targetCount; i--)
            {
                LeanPool.Despawn(unitItems[i]);
                unitItems.RemoveAt(i);
            }
            for (int i = currentCount; i < targetCount; i++)
            {
                unitItems.Add(LeanPool.Spawn(itemPf, itemRoot.transform));
            }
        }

        private void UpdateUnitItems()
        {
            int index = 0;
            // Needs unitItems.Count to equal suitableConfigs.Count, which EnsureUnitItemCount
            // sets; SetUnit becomes each row's click callback.
            foreach (var keyValue in suitableConfigs)
            {
                unitItems[index].UpdateInfo(keyValue.Key, keyValue.Value, SetUnit);
                ++index;
            }
        }

        ///<summary>当单位条目被点击时，放置单位</summary>
        private void SetUnit(string unitID)
        {
            // Unit details show even when no cell is selected.
            MonoSingleton<UIMain>.Instance.UnitDetailPanelInst.ShowUnitDetail(unitID);
            if (targetCell == null)
            {
                return;
            }
            currentSelectedUnitID = unitID;
            // Placement needs money for the cost and stock for one prefab stack. With Money 100,
            // cost 30, stock 5 and heapCount 3 it succeeds, leaving 70 and 2; a second click then
            // fails the stock check.
            if (MonoSingleton<BattleUnitManager>.Instance.TryGetUnitPf(currentSelectedUnitID, out var unitPf) && 
                Money >= unitPf.cost && 
                UnitConfigs[currentSelectedUnitID] >= unitPf.heapCount)
            {
                //仅满足资源要求的单位能点击放置，金钱减少，资源减少
                RemoveCellUnit(targetCell);
                // Any previous occupant was refunded just above; the new unit goes to the human
                // player with the prefab's stack size, and the same stack and cost are deducted.
                MonoSingleton<BattleUnitManager>.Instance.CreateUnit(unitPf, targetCell, GameConst.HumanPlayerNumber, unitPf.heapCount);
                UnitConfigs[currentSelectedUnitID] -= unitPf.heapCount;
                Money -= unitPf.cost;
                UpdateMoneyText();
                SetItemPanelState(false);
            }
        }

        ///<summary>移除单元格内的单位</summary>
        public void RemoveCellUnit(Cell target)
        {
            // Only BattleUnit occupants are refunded, returning their cost and stack size.
            if (target.CurrentUnit is BattleUnit unit)
            {
                string unitID = unit.unitID;
                Money += unit.cost;
                UnitConfigs[unitID] += unit.heapCount;
                // suitableConfigs holds copied counts, so an open panel needs its own increment
                // and a refresh to show the returned stock.
                if (itemPanelShowing && suitableConfigs.ContainsKey(unitID))
                {
                    suitableConfigs[unitID] += unit.heapCount;
                    UpdateUnitItems();
                }
                MonoSingleton<BattleUnitManager>.Instance.RemoveUnit(target);
                UpdateMoneyText();
            }
        }

        ///<summary>设置物品面板状态</summary>
        public void SetItemPanelState(bool active)
        {
            // The panel never moves in showAllUnits mode, and a request for the current state does
            // nothing.
            if (active == itemPanelShowing || showAllUnits)
            {
                return;
            }
            currentSelectedUnitID = null;
            itemPanelShowing = active;
            if (panelMoveAnim != null)
            {
                // Kills a tween still running, so a quick toggle starts from the current position.
                panelMoveAnim.Kill();
            }
            // For a UI 1920 wide and a panel 400 wide, the target is 760 when shown and 1160 when
            // hidden.
            float targetX = MonoSingleton<UIMain>.Instance.UIWidth * 0.5f + itemPanelHalfWidth * (itemPanelShowing ? -1 : 1);
            panelMoveAnim = itemPanelRect.DOLocalMoveX(targetX, itemAnimDuration).SetEase(Ease.InOutBack);
        }

        ///<summary>播放物品动画</summary>
        private void PlayItemAnim()
        {
            // Stopping by name first means a restart replaces any run in progress.
            StopCoroutine("ItemMoveIE");
            StartCoroutine("ItemMoveIE");
        }

        ///<summary>物品移动协程 缓动 = Ease.Linear</summary>
        private IEnumerator ItemMoveIE()
        {
            float distance = itemEndSpaceY - itemStartSpaceY;
            // Covers the distance in a quarter of itemAnimDuration: start 0, end 20 and duration
            // 0.8 give 100 per second, about 0.2 seconds.
            float speed = distance / (itemAnimDuration * 0.25f);
            // The speed already carries the sign of the distance; equal spacings end after one frame.
            float sign = System.Math.Sign(distance);
            itemRoot.spacing = Vector2.up * itemStartSpaceY;
            do
            {
                itemRoot.spacing += Vector2.up * Time.deltaTime * speed;
                yield return null;
            }
            while (sign != 0 && System.Math.Sign(itemEndSpaceY - itemRoot.spacing.y) == sign);
            // Snaps to the exact end, since the last frame step usually overshoots it.
            itemRoot.spacing = Vector2.up * itemEndSpaceY;
        }
    }
}
