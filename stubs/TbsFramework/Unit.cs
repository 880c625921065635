// Replacement for TbsFramework, written from this project's calls
using System.Collections;
using System.Collections.Generic;
using TbsFramework.Cells;
using TbsFramework.Grid;
using TbsFramework.Grid.GridStates;
using TbsFramework.Units.Highlighters;
using TbsFramework.Units.UnitStates;
using UnityEngine;

namespace TbsFramework.Units
{
    public class Unit : MonoBehaviour
    {
        /// <summary>
        /// Speed is fixed here, whereas TbsFramework's Unit reads it from a configurable
        /// MovementAnimationSpeed field.
        /// </summary>
        const float WalkSpeed = 5f; // world units per second

        public string unitID = "";
        public int PlayerNumber;
        public int HitPoints;
        public float MovementPoints;
        public int ActionPoints;
        public int physicAttack, magicAttack, physicDefence, magicDefence;
        public bool capture, auxiliary, belongHumanPlayerData;
        public bool WillBeAITarget = true;
        public bool acted, currentTurnIsMove;
        public List<UnitHighlighter> UnMarkFn, MarkAsFriendlyFn, MarkAsFinishedFn, MarkAsSelectedFn;

        internal bool removed;

        public bool recoveryOnBattleEnd { get; set; }
        public Cell Cell { get; set; }
        public int TotalHitPoints { get; private set; }
        public float TotalMovementPoints { get; private set; }
        public int TotalActionPoints { get; private set; }
        public bool IsMoving { get; private set; }
        public bool CurrentTurnActioned => ActionPoints <= 0;
        public virtual bool IsHumanPlayerUnit => PlayerNumber == 0;
        public virtual bool IsDead => HitPoints <= 0 || removed;

        // Not called by the framework: the project calls it once, from its own Awake.
        public virtual void Initialize()
        {
            TotalHitPoints = HitPoints;
            TotalMovementPoints = MovementPoints;
            TotalActionPoints = ActionPoints;
        }

        public virtual void OnTurnStart()
        {
            currentTurnIsMove = false;
            MovementPoints = TotalMovementPoints;
            ActionPoints = TotalActionPoints;
            MarkAsFriendly();
        }

        public virtual void OnTurnEnd() => SetState(new UnitStateNormal(this));

        // Frees the cell at once (a new unit may be put there straight away), leaves the grid, destroys the object.
        public virtual void OnDestroyed(Unit aggressor, int damage)
        {
            var grid = Cell.grid;
            Cell.CurrentUnits.Remove(this);
            Cell.UpdateCellState(Cell.CurrentUnits.Count > 0);
            removed = true;
            Destroy(gameObject);
            if (grid != null) grid.OnUnitDestroyed(this);
        }

        public void SetState(UnitState state) => state.Apply();
        public void MarkAsFriendly() => SetState(new UnitStateMarkedAsFriendly(this));
        public void MarkAsFinished() => SetState(new UnitStateMarkedAsFinished(this));

        public virtual void OnUnitSelected() => SetState(new UnitStateMarkedAsSelected(this));
        public virtual void OnUnitDeselected() => MarkAsFriendly();

        // The framework's UnitSelected/UnitDeselected events, which nothing here subscribes to.
        protected void InvokeUnitSelected() { }
        protected void InvokeUnitDeselected() { }

        // Hovering or clicking a unit acts on the grid through its cell.
        CellGridState InputState => Cell == null ? null : Cell.InputState;
        protected virtual void OnMouseEnter() => InputState?.OnCellSelected(Cell);
        protected virtual void OnMouseExit() => InputState?.OnCellDeselected(Cell);

        protected void OnMouseOver()
        {
            if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1)) InputState?.OnUnitClicked(this);
        }

        public bool IsCellMovableTo(Cell cell) => !cell.IsTaken && !cell.IsObstacle;

        protected virtual Dictionary<Cell, Dictionary<Cell, float>> GetGraphEdges(List<Cell> cells) => CellGrid.BuildGraph(cells);

        // Dijkstra from the unit's cell over cells that are free at the time of the query; no MovementPoints limit.
        Dictionary<Cell, Cell> Search(List<Cell> cells, out Dictionary<Cell, float> cost)
        {
            var edges = GetGraphEdges(cells);
            var previous = new Dictionary<Cell, Cell>();
            cost = new Dictionary<Cell, float> { [Cell] = 0 };
            var queue = new PriorityQueue<Cell, float>();
            queue.Enqueue(Cell, 0);
            while (queue.TryDequeue(out var c, out var d))
            {
                if (d > cost[c] || !edges.TryGetValue(c, out var next)) continue;
                foreach (var e in next)
                {
                    var nd = d + e.Value;
                    if (!IsCellMovableTo(e.Key) || cost.TryGetValue(e.Key, out var old) && old <= nd) continue;
                    cost[e.Key] = nd;
                    previous[e.Key] = c;
                    queue.Enqueue(e.Key, nd);
                }
            }
            return previous;
        }

        // Destination first, start cell excluded; empty when there is no path.
        public List<Cell> FindPath(List<Cell> cells, Cell destination)
        {
            var previous = Search(cells, out _);
            var path = new List<Cell>();
            if (!previous.ContainsKey(destination)) return path;
            for (var c = destination; c != Cell; c = previous[c]) path.Add(c);
            return path;
        }

        public HashSet<Cell> GetAvailableDestinations(List<Cell> cells)
        {
            Search(cells, out var cost);
            var result = new HashSet<Cell>();
            foreach (var e in cost) if (e.Key != Cell && e.Value <= MovementPoints) result.Add(e.Key);
            return result;
        }

        // Charges the path's cost and moves the occupancy at once; the transform then walks the path over frames.
        public virtual void Move(Cell destinationCell, List<Cell> path)
        {
            float pathCost = 0;
            foreach (var c in path) pathCost += c.MovementCost;
            if (pathCost > MovementPoints) return;
            MovementPoints -= pathCost;
            currentTurnIsMove = true;
            Cell.CurrentUnits.Remove(this);
            Cell.UpdateCellState(Cell.CurrentUnits.Count > 0);
            Cell = destinationCell;
            destinationCell.CurrentUnits.Add(this);
            destinationCell.UpdateCellState(true);
            IsMoving = true;
            StartCoroutine(Walk(new List<Cell>(path)));
        }

        IEnumerator Walk(List<Cell> path)
        {
            for (int i = path.Count - 1; i >= 0; i--)
            {
                var target = path[i].transform.position;
                while (transform.position != target)
                {
                    transform.position = Vector3.Lerp(transform.position, target, WalkSpeed * Time.deltaTime / Vector3.Distance(transform.position, target));
                    yield return null;
                }
            }
            IsMoving = false;
            OnMoveFinished();
        }

        protected virtual void OnMoveFinished() { }
    }
}

namespace TbsFramework.Units.Highlighters
{
    public abstract class UnitHighlighter : MonoBehaviour
    {
        public abstract void Apply(Unit unit, Unit otherUnit);
    }
}

namespace TbsFramework.Units.UnitStates
{
    // A visual state: applies the unit's highlighter list for it.
    public abstract class UnitState
    {
        readonly Unit unit;
        readonly List<UnitHighlighter> highlighters;

        protected UnitState(Unit unit, List<UnitHighlighter> highlighters)
        {
            this.unit = unit;
            this.highlighters = highlighters;
        }

        internal void Apply()
        {
            if (highlighters != null) foreach (var h in highlighters) h.Apply(unit, null);
        }
    }

    public class UnitStateNormal : UnitState { public UnitStateNormal(Unit unit) : base(unit, unit.UnMarkFn) { } }
    public class UnitStateMarkedAsFriendly : UnitState { public UnitStateMarkedAsFriendly(Unit unit) : base(unit, unit.MarkAsFriendlyFn) { } }
    public class UnitStateMarkedAsFinished : UnitState { public UnitStateMarkedAsFinished(Unit unit) : base(unit, unit.MarkAsFinishedFn) { } }
    public class UnitStateMarkedAsSelected : UnitState { public UnitStateMarkedAsSelected(Unit unit) : base(unit, unit.MarkAsSelectedFn) { } }
}
