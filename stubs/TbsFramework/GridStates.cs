// Replacement for TbsFramework, written from this project's calls
using System.Collections.Generic;
using TbsFramework.Cells;
using TbsFramework.Players;
using TbsFramework.Units;
using TbsFramework.Units.Abilities;
using UnityEngine;

namespace TbsFramework.Grid.GridStates
{
    public abstract class CellGridState
    {
        protected CellGrid _cellGrid;

        protected CellGridState(CellGrid cellGrid) { _cellGrid = cellGrid; }

        public virtual void OnCellSelected(Cell cell) => cell.MarkAsHighlighted();
        public virtual void OnCellDeselected(Cell cell) => cell.UnMark();
        public virtual void OnCellClicked(Cell cell) { }
        // A unit stands over its cell: by default a click on it is a click on the cell.
        public virtual void OnUnitClicked(Unit unit) => OnCellClicked(unit.Cell);

        public virtual void OnStateEnter()
        {
            foreach (var c in _cellGrid.Cells) c.UnMark();
        }

        public virtual void OnStateExit() { }
    }

    // Ignores all input and keeps the marks as they are.
    public class CellGridStateBlockInput : CellGridState
    {
        public CellGridStateBlockInput(CellGrid cellGrid) : base(cellGrid) { }

        public override void OnCellSelected(Cell cell) { }
        public override void OnCellDeselected(Cell cell) { }
        public override void OnUnitClicked(Unit unit) { }
        public override void OnStateEnter() { }
    }

    public class CellGridStateAITurn : CellGridStateBlockInput
    {
        public CellGridStateAITurn(CellGrid cellGrid, Player player) : base(cellGrid) { }

        public Dictionary<Cell, DebugInfo> CellDebugInfo { get; set; }
    }

    public class DebugInfo
    {
        /// <summary>
        /// The metadata and color are dropped here, unlike TbsFramework, which keeps them for its
        /// AI debug display.
        /// </summary>
        public DebugInfo(string metadata, Color color) { }
    }

    public class CellGridStateAbilitySelected : CellGridState
    {
        readonly Unit _unit;
        readonly Ability _ability;

        public CellGridStateAbilitySelected(CellGrid cellGrid, Unit unit, Ability ability) : base(cellGrid)
        {
            _unit = unit;
            _ability = ability;
        }

        public override void OnStateEnter()
        {
            _unit.OnUnitSelected();
            _ability.OnAbilitySelected(_cellGrid);
            // The ability may already have moved the grid on (an automatic skill runs at once).
            if (_cellGrid.CellGridState == this) _ability.Display(_cellGrid);
        }

        public override void OnStateExit()
        {
            if (_unit != null) _unit.OnUnitDeselected();
            _ability.OnAbilityDeselected(_cellGrid);
            _ability.CleanUp(_cellGrid);
        }

        public override void OnCellSelected(Cell cell)
        {
            base.OnCellSelected(cell);
            _ability.OnCellSelected(cell, _cellGrid);
        }

        public override void OnCellDeselected(Cell cell)
        {
            base.OnCellDeselected(cell);
            _ability.OnCellDeselected(cell, _cellGrid);
        }

        public override void OnCellClicked(Cell cell) => _ability.OnCellClicked(cell, _cellGrid);
        public override void OnUnitClicked(Unit unit) => _ability.OnUnitClicked(unit, _cellGrid);
    }
}
