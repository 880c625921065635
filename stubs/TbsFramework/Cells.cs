// Replacement for TbsFramework, written from this project's calls
using System.Collections.Generic;
using TbsFramework.Cells.Highlighters;
using TbsFramework.Grid;
using TbsFramework.Grid.GridStates;
using TbsFramework.Units;
using UnityEngine;

namespace TbsFramework.Cells
{
    // A grid cell: occupancy, marks (each applies its highlighter list) and mouse input routed to the grid's state.
    public abstract class Cell : MonoBehaviour
    {
        public bool IsObstacle;
        public float MovementCost = 1;
        public List<CellHighlighter> UnMarkFn, MarkAsReachableFn, MarkAsPathFn, MarkAsHighlightedFn, MarkAsSkillAreaFn,
            MarkAsSkillActAreaFn;

        internal CellGrid grid;
        List<Unit> currentUnits;

        public bool IsTaken { get; private set; }
        public List<Unit> CurrentUnits => currentUnits ??= new List<Unit>();
        public Unit CurrentUnit => CurrentUnits.Count > 0 ? CurrentUnits[0] : null;
        // One grid step is one world unit on the XY plane; taken from the position so it is valid before InitCell.
        public Vector2 OffsetCoord => Coord(transform.position);
        internal static Vector2 Coord(Vector3 p) => new Vector2((float)System.Math.Floor(p.x + 0.5), (float)System.Math.Floor(p.y + 0.5));
        internal CellGridState InputState => grid == null ? null : grid.CellGridState;

        public void UpdateCellState(bool taken) => IsTaken = taken;
        public abstract int GetDistance(Cell other);
        public abstract List<Cell> GetNeighbours(List<Cell> cells);
        public virtual Vector3 GetCellDimensions() => Vector3.one;

        public virtual void UnMark() => Apply(UnMarkFn);
        public void MarkAsReachable() => Apply(MarkAsReachableFn);
        public void MarkAsPath() => Apply(MarkAsPathFn);
        public void MarkAsHighlighted() => Apply(MarkAsHighlightedFn);
        public void MarkAsSkillArea() => Apply(MarkAsSkillAreaFn);
        public void MarkAsSkillActArea() => Apply(MarkAsSkillActAreaFn);

        void Apply(List<CellHighlighter> highlighters)
        {
            if (highlighters != null) foreach (var h in highlighters) h.Apply(this);
        }

        protected void OnMouseEnter() => InputState?.OnCellSelected(this);
        protected void OnMouseExit() => InputState?.OnCellDeselected(this);

        // Left or right button, in the frame it goes down (handlers poll Input.GetMouseButtonDown).
        protected void OnMouseOver()
        {
            if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1)) InputState?.OnCellClicked(this);
        }
    }

    public class Square : Cell
    {
        public override int GetDistance(Cell other)
        {
            var d = OffsetCoord - other.OffsetCoord;
            return (int)(System.Math.Abs(d.x) + System.Math.Abs(d.y));
        }

        public override List<Cell> GetNeighbours(List<Cell> cells)
        {
            var result = new List<Cell>(4);
            foreach (var c in cells) if (GetDistance(c) == 1) result.Add(c);
            return result;
        }
    }
}

namespace TbsFramework.Cells.Highlighters
{
    public abstract class CellHighlighter : MonoBehaviour
    {
        public abstract void Apply(Cell cell);
    }
}
