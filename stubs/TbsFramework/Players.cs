// Replacement for TbsFramework, written from this project's calls
using System.Collections;
using System.Collections.Generic;
using TbsFramework.Cells;
using TbsFramework.Grid;
using TbsFramework.Units;
using UnityEngine;

namespace TbsFramework.Players
{
    public abstract class Player : MonoBehaviour
    {
        public int PlayerNumber;
        public abstract void Play(CellGrid cellGrid);
    }

    public abstract class AIPlayer : Player
    {
        public bool DebugMode;
    }
}

namespace TbsFramework.Players.AI
{
    // Units in the given order, skipping any that die while the AI turn runs; can be enumerated again.
    public class UnitSelection : MonoBehaviour
    {
        public IEnumerable<Unit> SelectNext(List<Unit> units, CellGrid cellGrid)
        {
            foreach (var u in units.ToArray()) if (u != null && !u.IsDead) yield return u;
        }
    }
}

namespace TbsFramework.Players.AI.Actions
{
    public abstract class AIAction : MonoBehaviour
    {
        public Evaluators.CellEvaluator[] cellEvaluators;

        public abstract float MaxScore { get; }
        public abstract bool ShouldExecute(Player player, Unit unit, CellGrid cellGrid);
        public abstract void Precalculate(Player player, Unit unit, CellGrid cellGrid);
        public abstract IEnumerator Execute(Player player, Unit unit, CellGrid cellGrid);
        public abstract void CleanUp(Player player, Unit unit, CellGrid cellGrid);
        public abstract void ShowDebugInfo(Player player, Unit unit, CellGrid cellGrid);
    }
}

namespace TbsFramework.Players.AI.Evaluators
{
    public abstract class CellEvaluator : MonoBehaviour
    {
        public float Weight = 1;

        public virtual void Precalculate(Unit evaluatingUnit, Player currentPlayer, CellGrid cellGrid) { }
        public abstract float Evaluate(Cell cellToEvaluate, Unit evaluatingUnit, Player currentPlayer, CellGrid cellGrid);
    }
}

