/*
 * Picks where an AI unit moves by summing weighted evaluator scores over its current cell and
 * every reachable destination. ShouldExecute does all the work: it resets the cached score and
 * cell, lets each evaluator precalculate, scores each candidate and keeps the strictly highest.
 * Execute then moves to that cached cell, so it relies on ShouldExecute having just run for the
 * same unit. With the AI player's debug mode on, a per-cell score breakdown is collected for
 * ShowDebugInfo to hand to the AI turn state, and CleanUp empties it.
 */
using System.Collections;
using System.Collections.Generic;
using TbsFramework.Cells;
using TbsFramework.Grid;
using TbsFramework.Grid.GridStates;
using TbsFramework.Players;
using TbsFramework.Players.AI.Actions;
using TbsFramework.Players.AI.Evaluators;
using TbsFramework.Units;
using UnityEngine;

namespace BattleGame
{
    // 移动AI动作：用评估器给单位当前格和可达格打分，移动到得分最高的格子
    public class MoveAIAction : AIAction
    {
        /// <summary>
        /// Per-cell text of each evaluator's weight, base score and weighted score, filled only in
        /// debug mode.
        /// </summary>
        private Dictionary<Cell, string> cellMetadata;
        private float maxScore;
        private Cell bestCell;
        private MoveAbility moveAbility;

        // Best weighted total over the unit's own cell and its destinations, set in ShouldExecute.
        public override float MaxScore => maxScore;

        private void Start()
        {
            cellMetadata = new Dictionary<Cell, string>();
        }

        public override bool ShouldExecute(Player player, Unit unit, CellGrid cellGrid)
        {
            var battleUnit = unit as BattleUnit;
            // Starting at float.MinValue lets the first scored cell, the unit's own, become the
            // best whatever its total.
            maxScore = float.MinValue;
            bestCell = null;
            moveAbility = battleUnit.moveAbility;

            // Without a move ability, or with one that cannot act now, the action is skipped and
            // bestCell stays null.
            if (moveAbility == null || !moveAbility.CanPerform(cellGrid))
            {
                return false;
            }

            // A patrolman standing on its patrol point takes the next one.
            if (battleUnit.aiBrain.aiType == UnitAIType.Patrolman && unit.Cell == battleUnit.aiBrain.CurrentPatrolTarget)
            {
                battleUnit.aiBrain.SetRandomNextPatrolCell();
            }

            var ai = player as AIPlayer;
            bool debugMode = ai != null && ai.DebugMode;
            int evaluatorCount = cellEvaluators.Length;

            for (int i = 0; i < evaluatorCount; i++)
            {
                cellEvaluators[i].Precalculate(unit, player, cellGrid);
            }

            // The own cell is scored first, so a destination must beat staying put, not just tie it.
            var cells = new List<Cell> { unit.Cell };
            cells.AddRange(unit.GetAvailableDestinations(cellGrid.Cells));

            foreach (var cell in cells)
            {
                // For example, two evaluators with weights 2 and 0.5 that score a cell 1 and 4
                // give it 2*1 + 0.5*4 = 4.
                float totalScore = 0;
                if (debugMode)
                {
                    // Reset here so this pass appends its breakdown lines to an empty string
                    // rather than to an earlier pass's text.
                    cellMetadata[cell] = "";
                }

                for (int j = 0; j < evaluatorCount; j++)
                {
                    CellEvaluator evaluator = cellEvaluators[j];
                    float baseScore = evaluator.Evaluate(cell, unit, player, cellGrid);
                    float weightedScore = baseScore * evaluator.Weight;
                    totalScore += weightedScore;

                    if (debugMode)
                    {
                        cellMetadata[cell] += string.Format("{0:+0.00;-0.00} * {1:+0.00;-0.00} = {2:+0.00;-0.00} : {3}\n", evaluator.Weight, baseScore, weightedScore, evaluator.GetType().ToString());
                    }
                }

                // Strictly greater, so among equal totals the earliest cell in the list keeps the
                // place.
                if (totalScore > maxScore)
                {
                    maxScore = totalScore;
                    bestCell = cell;
                }
            }

            // Staying on the own cell is no move; the other actions compete without this one.
            return bestCell != unit.Cell;
        }

        // Left empty because all scoring happens in ShouldExecute.
        public override void Precalculate(Player player, Unit unit, CellGrid cellGrid)
        {

        }

        public override IEnumerator Execute(Player player, Unit unit, CellGrid cellGrid)
        {
            // Uses the cell and ability cached by ShouldExecute for the same unit.
            moveAbility.Destination = bestCell;
            yield return moveAbility.AIExecute(cellGrid);
        }

        public override void ShowDebugInfo(Player player, Unit unit, CellGrid cellGrid)
        {
            var cellDebugInfo = new Dictionary<Cell, DebugInfo>();

            foreach (var metadata in cellMetadata)
            {
                // Each breakdown is shown on its cell in white.
                cellDebugInfo[metadata.Key] = new DebugInfo(metadata.Value, Color.white);
            }

            (cellGrid.CellGridState as CellGridStateAITurn).CellDebugInfo = cellDebugInfo;
        }

        public override void CleanUp(Player player, Unit unit, CellGrid cellGrid)
        {
            // Emptied after each unit, so a later breakdown does not carry cells that were scored
            // for an earlier unit.
            cellMetadata.Clear();
            (cellGrid.CellGridState as CellGridStateAITurn).CellDebugInfo = null;
        }
    }
}
