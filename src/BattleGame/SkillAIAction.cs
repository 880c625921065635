/*
 * Chooses which available skill a unit casts and on which target cell. ShouldExecute precalculates
 * the cell evaluators once, then selects each available skill on the skill ability and scores
 * every target cell of that skill with the weighted evaluator sum; selecting first lets evaluators
 * that read SelectedSkill see the current skill. Each skill-and-cell pair is filed in scoreInfos
 * under its exact total, while maxScore tracks the best. Execute picks at random among the pairs
 * tied at maxScore and casts it, and in AI debug mode the candidate cells are marked, described in
 * red, then unmarked and cleared by CleanUp.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TbsFramework.Cells;
using TbsFramework.Grid;
using TbsFramework.Grid.GridStates;
using TbsFramework.Players;
using TbsFramework.Players.AI.Actions;
using TbsFramework.Units;
using UnityEngine;

namespace BattleGame
{
    /// <summary>
    /// 技能AI动作
    /// </summary>
    public class SkillAIAction : AIAction
    {
        /// <summary>
        /// Filled by TryGetAvailableSkills in ShouldExecute.
        /// </summary>
        private List<Skill> availableSkills;
        // 存储AI动作中选择出来的技能发动cell，每一种cell的分数
        private Dictionary<float, List<SkillActInfo>> scoreInfos;
        private Dictionary<Cell, string> cellMetadata;
        private float maxScore;
        private SkillDatabase skillDatabase;
        private SkillAbility skillAbility;
        
        public override float MaxScore => maxScore;

        private void Start() {
            scoreInfos = new Dictionary<float, List<SkillActInfo>>();
            cellMetadata = new Dictionary<Cell, string>(1);
            skillDatabase = MonoSingleton<SkillDatabase>.Instance;
        }

        /// <summary>
        /// Check if unit is able to perform this AI action.
        /// </summary>
        /// <param name="player">Player</param>
        /// <param name="unit">Battle unit</param>
        /// <param name="cellGrid">Cell grid</param>
        /// <returns></returns>
        public override bool ShouldExecute(Player player, Unit unit, CellGrid cellGrid)
        {
            bool shouldExecute = false;
            var battleUnit = unit as BattleUnit;
            // Starts below any possible total so the first scored cell becomes the maximum. If
            // nothing is scored, MaxScore stays at float.MinValue.
            maxScore = float.MinValue;
            skillAbility = battleUnit.skillAbility;

            // Patrolman units never cast through this action, and nothing is scored unless
            // HasEnemyNear finds a hostile AI target.
            if (skillAbility == null || battleUnit.aiBrain.aiType == UnitAIType.Patrolman || !HasEnemyNear(cellGrid, unit))
            {
                return shouldExecute;
            }

            if (skillAbility.TryGetAvailableSkills(out availableSkills))
            {
                int evaluatorCount = cellEvaluators.Length;
                var ai = player as AIPlayer;
                    bool debugMode = ai != null && ai.DebugMode;

                for (int i = 0; i < evaluatorCount; i++)
                {
                    cellEvaluators[i].Precalculate(unit, player, cellGrid);
                }

                for (int i = 0, length = availableSkills.Count; i < length; i++)
                {
                    Skill availableSkill = availableSkills[i];
                    // Must come before scoring, because evaluators such as SkillActCellEvaluator
                    // read the selected skill; this way each target cell is scored for the skill
                    // being considered.
                    skillAbility.SetSelectedSkill(availableSkill);

                    skillDatabase.ForeachSkillTargetCell(unit, availableSkill.targetConfig, (targetCell) =>
                    {
                        float totalScore = 0;

                        // Only the first visit creates the entry, so later skills that target the
                        // same cell append to the same text.
                        if (debugMode && !cellMetadata.ContainsKey(targetCell))
                        {
                            cellMetadata[targetCell] = "";
                        }

                        for (int j = 0; j < evaluatorCount; j++)
                        {
                            var evaluator = cellEvaluators[j];
                            var baseScore = evaluator.Evaluate(targetCell, unit, player, cellGrid);
                            var evaluatorWeight = evaluator.Weight;
                            var weightedScore = baseScore * evaluatorWeight;

                            totalScore += weightedScore;

                            if (debugMode)
                            {
                                cellMetadata[targetCell] += string.Format("{0:+0.00;-0.00} * {1:+0.00;-0.00} = {2:+0.00;-0.00} : {3}\n", evaluatorWeight, baseScore, weightedScore, evaluator.GetType().ToString());
                            }
                        }

                        if (debugMode)
                        {
                            cellMetadata[targetCell] += $"{SkillDatabase.GetSkillName(availableSkill.id)} 总得分: {totalScore:0.00}\n";
                        }

                        // Any scored target cell makes the action eligible, whatever its score.
                        shouldExecute = true;
                        if (totalScore > maxScore)
                        {
                            maxScore = totalScore;
                        }

                        if (!scoreInfos.ContainsKey(totalScore))
                        {
                            scoreInfos[totalScore] = new List<SkillActInfo>();
                        }

                        scoreInfos[totalScore].Add(new SkillActInfo()
                        {
                            skill = availableSkill,
                            actCell = targetCell
                        });
                    });
                }
            }
            
            return shouldExecute;
        }

        public override void Precalculate(Player player, Unit unit, CellGrid cellGrid)
        {
            var ai = player as AIPlayer;
            if (ai != null && ai.DebugMode)
            {
                // In debug mode, the candidate cells collected by ShouldExecute are marked as
                // skill area for display.
                ForeachSkillTargetCell((c) => { c.MarkAsSkillArea(); });
            }
        }

        /// <summary>
        /// Skill AI use the skill.
        /// </summary>
        /// <param name="player">Player.</param>
        /// <param name="unit">Battle unit</param>
        /// <param name="cellGrid">Cell grid</param>
        /// <returns></returns>
        public override IEnumerator Execute(Player player, Unit unit, CellGrid cellGrid)
        {
            // Requires an earlier ShouldExecute call that returned true, so that a list exists
            // under maxScore. Random.Range with int bounds excludes the upper bound, which gives a
            // valid index.
            var bestScoreInfos = scoreInfos[maxScore];
            var targetScoreInfo = bestScoreInfos[UnityEngine.Random.Range(0, bestScoreInfos.Count)];
            // The skill and its center come from the chosen pair, because the skill left selected
            // at the end of scoring may differ.
            skillAbility.SetSelectedSkill(targetScoreInfo.skill);
            skillAbility.SetSkillCenter(targetScoreInfo.actCell);
            yield return skillAbility.AIExecute(cellGrid);
        }
        
        public override void ShowDebugInfo(Player player, Unit unit, CellGrid cellGrid)
        {
            var cellDebugInfo = new Dictionary<Cell, DebugInfo>();
            
            foreach (var metadata in cellMetadata)
            {
                cellDebugInfo[metadata.Key] = new DebugInfo(metadata.Value, Color.red);
            }

            (cellGrid.CellGridState as CellGridStateAITurn).CellDebugInfo = cellDebugInfo;
        }

        public override void CleanUp(Player player, Unit unit, CellGrid cellGrid)
        {
            var ai = player as AIPlayer;
            if (ai != null && ai.DebugMode)
            {
                ForeachSkillTargetCell((c) => { c.UnMark(); });
            }
            
            // Unmarking must come before this clear, because ForeachSkillTargetCell walks
            // scoreInfos to find the cells to unmark.
            scoreInfos.Clear();
            cellMetadata.Clear();
            (cellGrid.CellGridState as CellGridStateAITurn).CellDebugInfo = null;
        }

        private bool HasEnemyNear(CellGrid cellGrid, Unit unit)
        {
            bool hasEnemy = false;
            // Scans the area built from AreaConfig(10) around the unit's cell. The scan does not
            // stop early after a hit.
            var searchArea = new AreaConfig(10);
            GameMain.Instance.ForeachRangeCell(unit.Cell, searchArea, null, (c) =>
            {
                if (c.CurrentUnit != null && c.CurrentUnit.WillBeAITarget &&
                    cellGrid.IsHostile(unit, c.CurrentUnit))
                {
                    hasEnemy = true;
                }
            });
            return hasEnemy;
        }

        private void ForeachSkillTargetCell(Action<Cell> onForeach)
        {
            if (onForeach == null)
            {
                return;
            }
            foreach (var list in scoreInfos.Values)
            {
                for (int i = 0, length = list.Count; i < length; i++)
                {
                    // A cell targeted by several skills is visited once per pair.
                    onForeach(list[i].actCell);
                }
            }
        }

        /// <summary>
        /// Pairs a skill with the cell it would be cast on; equality and hashing use both fields.
        /// </summary>
        private struct SkillActInfo : IEquatable<SkillActInfo>
        {
            public Skill skill;
            public Cell actCell;

            public override bool Equals(object obj)
            {
                SkillActInfo info;
                if (obj is SkillActInfo)
                {
                    info = (SkillActInfo)obj;
                }
                else
                {
                    return false;
                }

                return Equals(info);
            }

            public bool Equals(SkillActInfo other)
            {
                return skill.Equals(other.skill) && actCell.Equals(other.actCell);
            }

            public override int GetHashCode()
            {
                return HashCode.Combine(skill, actCell);
            }
        }
    }

}
