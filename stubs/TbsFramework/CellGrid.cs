// Replacement for TbsFramework, written from this project's calls
using System;
using System.Collections;
using System.Collections.Generic;
using TbsFramework.Cells;
using TbsFramework.Grid.GameResolvers;
using TbsFramework.Grid.GridStates;
using TbsFramework.Players;
using TbsFramework.Units;
using UnityEngine;

namespace TbsFramework.Grid
{
    public class GameEndedArgs : EventArgs
    {
        public readonly GameResult gameResult;
        public GameEndedArgs(GameResult result) { gameResult = result; }
    }

    // The battle: cells are the Cell components under this object, players the Player components under it
    // (ordered by PlayerNumber), units every Unit in the scene when StartGame runs, plus AddUnit later.
    public class CellGrid : MonoBehaviour
    {
        public Transform unitRoot;
        public Func<IEnumerator> beforeEndTurnEvent;
        public Func<Action, Coroutine> battleEventExecute;
        public Action playerUnitActionStateChangedEvent;
        public Dictionary<Cell, Dictionary<Cell, float>> graphEdges;
        public Dictionary<string, int> originalUnitAmount = new Dictionary<string, int>();
        public Dictionary<string, int> currentUnitAmount = new Dictionary<string, int>();

        public event EventHandler TurnEnded;
        public event EventHandler<GameEndedArgs> GameEnded;

        readonly List<Unit> units = new List<Unit>();
        List<Player> players;
        GameEndCondition gameEndCondition;
        CellGridState cellGridState;
        int currentPlayerIndex;
        bool endingTurn;
        public bool EndingTurn => endingTurn;

        public bool CaptureActTiped { get; set; }
        public bool BattleRunning { get; private set; }
        public bool GameFinished { get; private set; }
        public GameResult GameResult { get; private set; }
        public int CurrentTurn { get; private set; }
        public int ActionedPlayerCount { get; private set; }
        public List<Cell> Cells { get; private set; }

        public List<Player> Players
        {
            get
            {
                if (players == null)
                {
                    players = new List<Player>(GetComponentsInChildren<Player>());
                    players.Sort((a, b) => a.PlayerNumber.CompareTo(b.PlayerNumber));
                }
                return players;
            }
        }

        public Player CurrentPlayer => Players[currentPlayerIndex];
        public int CurrentPlayerNumber => CurrentPlayer.PlayerNumber;

        public GameEndCondition GameEndCondition
        {
            get
            {
                if (gameEndCondition == null) gameEndCondition = FindObjectOfType<GameEndCondition>();
                return gameEndCondition;
            }
        }

        // Exit the old state, then enter the new one; assignments nested in OnStateEnter and re-entering the same state work.
        public CellGridState CellGridState
        {
            get => cellGridState;
            set
            {
                var old = cellGridState;
                old?.OnStateExit();
                cellGridState = value;
                value.OnStateEnter();
            }
        }

        public void InitCell()
        {
            players = null;
            Cells = new List<Cell>(GetComponentsInChildren<Cell>());
            graphEdges = BuildGraph(Cells);
            foreach (var c in Cells) c.grid = this;
            foreach (var u in FindObjectsOfType<Unit>())
            {
                if (u.Cell == null) u.Cell = Cells.Find(c => c.OffsetCoord.Equals(Cell.Coord(u.transform.position)));
                if (!u.Cell.CurrentUnits.Contains(u)) u.Cell.CurrentUnits.Add(u);
                u.Cell.UpdateCellState(true);
            }
            foreach (var c in Cells) c.UnMark();
        }

        // Four-neighbour links weighted by the neighbour's MovementCost; obstacles have none.
        internal static Dictionary<Cell, Dictionary<Cell, float>> BuildGraph(List<Cell> cells)
        {
            var graph = new Dictionary<Cell, Dictionary<Cell, float>>();
            foreach (var c in cells)
            {
                if (c.IsObstacle) continue;
                var edges = graph[c] = new Dictionary<Cell, float>();
                foreach (var n in c.GetNeighbours(cells)) if (!n.IsObstacle) edges[n] = n.MovementCost;
            }
            return graph;
        }

        public void StartGame()
        {
            BattleRunning = true;
            CurrentTurn = 1;
            ActionedPlayerCount = 0;
            currentPlayerIndex = 0;
            foreach (var u in FindObjectsOfType<Unit>())
            {
                if (u.removed) continue;
                AddUnit(u);
                AddPlayableUnit(u);
            }
            GameEndCondition.Init(this);
            foreach (var u in GetCurrentPlayerUnits()) u.OnTurnStart();
            PlayCurrent();
        }

        public void AddUnit(Unit unit)
        {
            if (!units.Contains(unit)) units.Add(unit);
        }

        public void AddPlayableUnit(Unit unit)
        {
            originalUnitAmount.TryGetValue(unit.unitID, out var original);
            originalUnitAmount[unit.unitID] = original + 1;
            currentUnitAmount.TryGetValue(unit.unitID, out var current);
            currentUnitAmount[unit.unitID] = current + 1;
        }

        internal void OnUnitDestroyed(Unit unit)
        {
            if (units.Remove(unit) && currentUnitAmount.TryGetValue(unit.unitID, out var n)) currentUnitAmount[unit.unitID] = Math.Max(0, n - 1);
            if (BattleRunning) CheckGameFinished();
        }

        public void EndTurn()
        {
            if (GameFinished || !BattleRunning || endingTurn) return;
            endingTurn = true;
            CellGridState = new CellGridStateBlockInput(this);
            StartCoroutine(EndTurnRoutine());
        }

        IEnumerator EndTurnRoutine()
        {
            if (beforeEndTurnEvent != null)
            {
                yield return StartCoroutine(beforeEndTurnEvent());
                if (!GameFinished) CellGridState = new CellGridStateBlockInput(this);
            }
            foreach (var u in GetCurrentPlayerUnits()) u.OnTurnEnd();
            // A player with no units still gets a turn here; TbsFramework skips such players.
            currentPlayerIndex = (currentPlayerIndex + 1) % Players.Count;
            if (currentPlayerIndex == 0) CurrentTurn++;
            ActionedPlayerCount++;
            endingTurn = false;
            if (CheckGameFinished()) yield break;
            foreach (var u in GetCurrentPlayerUnits()) u.OnTurnStart();
            TurnEnded?.Invoke(this, EventArgs.Empty);
            PlayCurrent();
        }

        void PlayCurrent()
        {
            if (battleEventExecute != null) battleEventExecute(() => CurrentPlayer.Play(this));
            else CurrentPlayer.Play(this);
        }

        // Raises GameEnded once; an AI turn keeps its state (it ignores input already and its actions read it).
        public bool CheckGameFinished()
        {
            if (GameFinished) return true;
            var result = GameEndCondition.CheckCondition(this);
            if (!result.IsFinished) return false;
            GameFinished = true;
            GameResult = result;
            if (!(cellGridState is CellGridStateAITurn)) CellGridState = new CellGridStateBlockInput(this);
            GameEnded?.Invoke(this, new GameEndedArgs(result));
            return true;
        }

        IEnumerable<Unit> LiveUnits(Func<Unit, bool> match)
        {
            foreach (var u in units.ToArray()) if (u != null && match(u)) yield return u;
        }

        public List<Unit> GetCurrentPlayerUnits() => new List<Unit>(LiveUnits(IsCurrentPlayerUnit));
        public List<Unit> GetEnemyUnits(Player player) => new List<Unit>(LiveUnits(u => u.PlayerNumber != player.PlayerNumber));

        public void ForeachPlayerUnit(Player player, Action<Unit> action)
        {
            foreach (var u in LiveUnits(u => u.PlayerNumber == player.PlayerNumber)) action(u);
        }

        public void ForeachEnemyUnits(Player player, Action<Unit> action)
        {
            foreach (var u in LiveUnits(u => u.PlayerNumber != player.PlayerNumber)) action(u);
        }

        public bool IsHostile(Unit a, Unit b) => a.PlayerNumber != b.PlayerNumber;
        public bool IsCurrentPlayerUnit(Unit unit) => unit.PlayerNumber == CurrentPlayerNumber;
    }
}
