/*
 * Grid state for the deployment phase before battle. A left click on a cell that BattlePrepare
 * gives a deployment type for selects and highlights it and passes it with its type to the prepare
 * UI; a left click anywhere else clears the UI target. While a cell is selected, hover select and
 * deselect are ignored so its highlight stays. A right click on a deployment cell removes its unit
 * and hides the unit detail panel.
 */
using TbsFramework.Cells;
using TbsFramework.Grid;
using TbsFramework.Grid.GridStates;
using TbsFramework.Units;
using UnityEngine.EventSystems;
using UnityEngine;

namespace BattleGame
{
    /// <summary>
    /// 自定义CellGrid游戏状态
    /// </summary>
    public class CellGridStateOnBattlePrepare : CellGridState
    {
        private BattlePrepare battlePrepare;
        private BattlePrepareUI battlePrepareUI;
        private BattleCell selectedCell;

        public CellGridStateOnBattlePrepare(CellGrid cellGrid) : base(cellGrid)
        {
            battlePrepare = MonoSingleton<GameMain>.Instance.BattlePrepare;
            // Both singletons and the battle UI must exist when this state is built.
            battlePrepareUI = MonoSingleton<UIMain>.Instance.BattleUIInst.prepareUI;
        }

        public override void OnCellSelected(Cell cell)
        {
            if (selectedCell != null) return;

            base.OnCellSelected(cell);
        }

        public override void OnCellDeselected(Cell cell)
        {
            if (selectedCell != null) return;

            base.OnCellDeselected(cell);

            // After the base deselect, BattlePrepare restores the cell's deployment look.
            battlePrepare.RecoveryCellState(cell as BattleCell);
        }

        public override void OnCellClicked(Cell cell)
        {
            // Clicks that land on UI elements are ignored.
            if (EventSystem.current.IsPointerOverGameObject()) return;

            if (Input.GetMouseButtonDown(0) || Input.GetMouseButton(0))
            {
                // The old selection is cleared first, so hover handling resumes when the click
                // misses a deployment cell.
                ClearSelected();
                
                if (cell is BattleCell battleCell && battlePrepare.TryGetCellType(battleCell, out var cellType))
                {
                    selectedCell = battleCell;
                    selectedCell.MarkAsHighlighted();
                    battlePrepareUI.SetTargetCell(selectedCell, cellType);

                    return;
                }

                battlePrepareUI.SetTargetCell(null, BattleUnitType.Solider);
            }
            else if ((Input.GetMouseButtonDown(1) || Input.GetMouseButton(1)) && cell is BattleCell battleCell && battlePrepare.TryGetCellType(battleCell, out _))
            {
                // Right button empties a deployment cell only, as the left button picks only those.
                battlePrepareUI.RemoveCellUnit(cell);

                MonoSingleton<UIMain>.Instance.UnitDetailPanelInst?.HideUnitDetail();
            }
        }

        public override void OnStateEnter()
        {
        }

        public void ClearSelected()
        {
            selectedCell = null;
        }
    }
}
