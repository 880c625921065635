/*
 * Penalises cells that enemy skills could hit. Precalculate gathers all enemy units, walks every
 * target cell of each enemy's available skills and the act area around each, and lowers a cell's
 * score by 1 for each enemy that can reach it. Evaluate only looks the result up, returning 0 for
 * unlisted cells. Precalculate must run before Evaluate for each evaluating unit, because it
 * rebuilds the table from scratch.
 */
using System.Collections.Generic;
using TbsFramework.Cells;
using TbsFramework.Grid;
using TbsFramework.Players;
using TbsFramework.Players.AI.Evaluators;
using TbsFramework.Units;
using UnityEngine;

namespace BattleGame
{
    /// <summary>
    /// 敌方技能范围内网格
    /// </summary>
    public class DamageCellEvaluator : CellEvaluator
    {
        private List<BattleUnit> enemies;
        /// <summary>
        /// Per-cell penalty, always zero or negative; a cell reachable by three enemies holds -3.
        /// </summary>
        private Dictionary<Cell, float> enemyDamageCellScore;
        /// <summary>
        /// Cells already counted for the enemy being processed, so a cell reached by several skills
        /// or target cells of one enemy is counted only once.
        /// </summary>
        private HashSet<Cell> skillActCells;

        private SkillDatabase skillDatabase;
        
        private void Start()
        {
            enemies = new List<BattleUnit>(4);
            enemyDamageCellScore = new Dictionary<Cell, float>(8);
            skillActCells = new HashSet<Cell>(4);
            skillDatabase = MonoSingleton<SkillDatabase>.Instance;
        }
        
        public override void Precalculate(Unit evaluatingUnit, Player currentPlayer, CellGrid cellGrid)
        {
            BattleUnit enemy;
            enemies.Clear();
            enemyDamageCellScore.Clear();
            cellGrid.ForeachEnemyUnits(currentPlayer, AddEnemyUnit);

            SkillTargetConfig targetConfig;
            Skill skill;
            for (int i = 0, length = enemies.Count; i < length; i++)
            {
                enemy = enemies[i];
                if(enemy.skillAbility.TryGetAvailableSkills(out var availableSkills))
                {
                    for(int j = 0, availableSkillCount = availableSkills.Count;j < availableSkillCount;++j)
                    {
                        skill = availableSkills[j];
                        targetConfig = skill.targetConfig;
                        skillDatabase.ForeachSkillTargetCell(enemy, targetConfig, (c) =>
                        {
                            // The same callback is passed for both cell callbacks of
                            // ForeachSkillActAreaCell, and skillActCells absorbs the repeats.
                            skillDatabase.ForeachSkillActAreaCell(enemy, c, targetConfig, skill.actWorkArea, AddEnemySkillActCell, AddEnemySkillActCell);
                        });
                    }
                    // Cleared per enemy so the next enemy can penalise the same cells again,
                    // letting penalties from different enemies stack.
                    skillActCells.Clear();
                }
            }
        }

        /// <summary>
        /// Evaluates the cell.
        /// </summary>
        /// <returns></returns>
        /// <param name="cellToEvaluate">Cell to evaluate.</param>
        /// <param name="evaluatingUnit">Unit for which evaluation takes place (AI unit).</param>
        /// <param name="currentPlayer">Current player.</param>
        /// <param name="cellGrid">Cell grid.</param>
        public override float Evaluate(Cell cellToEvaluate, Unit evaluatingUnit, Player currentPlayer, CellGrid cellGrid)
        {
            if (enemyDamageCellScore.TryGetValue(cellToEvaluate, out var value))
            {
                return value;
            }
            
            return 0;
        }

        private void AddEnemyUnit(Unit unit)
        {
            enemies.Add(unit as BattleUnit);
        }
        
        private void AddEnemySkillActCell(Cell cell)
        {
            if (skillActCells.Contains(cell))
            {
                return;
            }
            
            if (!enemyDamageCellScore.ContainsKey(cell))
            {
                enemyDamageCellScore[cell] = 0;
            }

            enemyDamageCellScore[cell] -= 1;
            skillActCells.Add(cell);
        }
    }
}
