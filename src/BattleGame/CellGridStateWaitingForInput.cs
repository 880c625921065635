/*
 * Grid state for the active player's turn that passes hover and unit clicks on to the base state
 * and the battle UI, ignoring pointer events over UI. Entering the state marks units with no
 * action points as finished; leaving it clears the battle UI's command target.
 */
using TbsFramework.Cells;
using TbsFramework.Grid;
using TbsFramework.Grid.GridStates;
using TbsFramework.Units;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BattleGame
{
    /// <summary>
    /// 自定义CellGrid游戏状态
    /// </summary>
    public class CellGridStateWaitingForInput : CellGridState
    {
        Cell currentSelected;

        public CellGridStateWaitingForInput(CellGrid cellGrid) : base(cellGrid) { }

        public override void OnCellSelected(Cell cell)
        {
            if (EventSystem.current.IsPointerOverGameObject()) return;
            base.OnCellSelected(cell);
            currentSelected = cell;
        }



        public override void OnCellDeselected(Cell cell)
        {
            // Only the cell remembered from OnCellSelected is deselected, so a hover blocked by UI
            // never gets a matching deselect.
            if (cell == currentSelected) {
                base.OnCellDeselected(cell);
                currentSelected = null;
            }
        }

        public override void OnUnitClicked(Unit unit)
        {
            // Clicks on a unit with no action points, on another player's unit, or through the UI
            // are ignored; otherwise the unit becomes the command target.
            if (unit.ActionPoints <= 0f) return;

            if (_cellGrid.IsCurrentPlayerUnit(unit) && !EventSystem.current.IsPointerOverGameObject())
            {
                MonoSingleton<UIMain>.Instance.BattleUIInst.SetCommandTarget(unit as BattleUnit);
            }
        }

        public override void OnStateEnter()
        {
            base.OnStateEnter();

            var units = _cellGrid.GetCurrentPlayerUnits();
            for (int i = 0, unitCount = units.Count; i < unitCount; i++)
            {
                if (units[i].ActionPoints <= 0f)
                {
                    // Greys out units that cannot act this turn as soon as the turn begins.
                    units[i].MarkAsFinished();
                }
            }
        }

        public override void OnStateExit()
        {
            base.OnStateExit();

            MonoSingleton<UIMain>.Instance.BattleUIInst.ClearCommandTarget();
        }
    }
}
