/*
 * Scores a candidate cast cell by the size of the selected skill's act area around it, plus a
 * random bonus for each hostile AI target inside. It reads SelectedSkill, so the caller must
 * select the skill first.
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
    /// 技能影响范围内网格
    /// </summary>
    public class SkillActCellEvaluator : CellEvaluator
    {
        public float enemyExtraScore;
        [Range(0, 1)]
        public float enemyExtraScoreChange;
        
        private SkillDatabase skillDatabase;
        /// <summary>
        /// Holds the cells already counted during the current Evaluate call.
        /// </summary>
        private HashSet<Cell> tempCellStore;

        private void Start()
        {
            skillDatabase = MonoSingleton<SkillDatabase>.Instance;
            tempCellStore = new HashSet<Cell>(4);
        }
        
        public override float Evaluate(Cell cellToEvaluate, Unit evaluatingUnit, Player currentPlayer, CellGrid cellGrid)
        {
            var battleUnit = evaluatingUnit as BattleUnit;
            var selectedSkill = battleUnit.skillAbility.SelectedSkill;
            float score = 0;
            System.Action<Cell> cellAction = (c) =>
            {
                // 同一网格只计算一次
                if (!tempCellStore.Contains(c))
                {
                    score++;
                    // Example: a five-cell area holding one enemy, with enemyExtraScore 3, scores
                    // 5, or 8 when the roll falls below enemyExtraScoreChange; repeated calls on
                    // the same cell can differ.
                    if (c.CurrentUnit != null && c.CurrentUnit.WillBeAITarget &&
                        cellGrid.IsHostile(c.CurrentUnit, evaluatingUnit))
                    {
                        // 如果当前cell上有敌方目标，则按概率提升分数
                        if (Random.value < enemyExtraScoreChange)
                        {
                            score += enemyExtraScore;
                        }
                    }
                    tempCellStore.Add(c);
                }
            };
            // 技能的施法目标网格即为cellToEvaluate，遍历该网格周边的技能作用范围
            skillDatabase.ForeachSkillActAreaCell(battleUnit, cellToEvaluate, selectedSkill.targetConfig, selectedSkill.actWorkArea, cellAction, cellAction);
            // Emptied so the next call starts with no cells counted. cellAction is passed for both
            // callbacks above and relies on this set to count each cell once.
            tempCellStore.Clear();
            return score;
        }
    }
}
