/*
 * Decides whether a unit with a charge ability should charge this turn, and how strongly.
 * ShouldExecute scores only the unit's current cell: it runs Precalculate and Evaluate on each
 * configured cell evaluator and sums the weighted results into totalScore, which MaxScore then
 * reports. It declines when the unit has no charge ability or its tp already equals TotalTP.
 * Execute hands the work to the charge ability, while ShowDebugInfo and CleanUp publish and then
 * drop the per-cell text collected in AI debug mode.
 */
using System.Collections;
using UnityEngine;
using TbsFramework.Cells;
using TbsFramework.Grid;
using TbsFramework.Grid.GridStates;
using TbsFramework.Players;
using TbsFramework.Players.AI.Actions;
using TbsFramework.Players.AI.Evaluators;
using TbsFramework.Units;
using System.Collections.Generic;

namespace BattleGame
{
    /// <summary>
    /// 充能AI动作，给AI中的一种动作命名
    /// </summary>
    public class ChargeAIAction : AIAction
    {
        private Dictionary<Cell, string> cellMetadata;
        private float totalScore;
        private ChargeAbility chargeAbility; // 随着AI脚本的执行，可以挂载在AI角色上的充能能力

        public override float MaxScore => totalScore; // 一个最大的AI充能分数

        private void Start() {
            cellMetadata = new Dictionary<Cell, string>(1);
        }
        
        /// <summary>
        /// Check if unit is able to perform this AI action.
        /// </summary>
        /// <param name="player"> Player </param>
        /// <param name="unit"> Battle unit </param>
        /// <param name="cellGrid"> CellGrid </param>
        /// <returns></returns>
        public override bool ShouldExecute(Player player, Unit unit, CellGrid cellGrid)
        {
            BattleUnit battleUnit = unit as BattleUnit; // 将Unit类型转换为BattleUnit类型
            totalScore = 0;
            
            chargeAbility = battleUnit.chargeAbility; // AI进行运算前，将AI能力赋值为battleUnit的充能能力
            
            // 是充能单位 且 tp<最大tp  有充能能力
            if (chargeAbility == null || battleUnit.tp == battleUnit.TotalTP)
            {
                return false;
            }

            Cell currentUnitCell = unit.Cell;
            CellEvaluator cellEvaluator;
            float evaluateResult, weight, weightedScore;
            
            bool enableMetaData = player is AIPlayer ai && ai.DebugMode; // 当不是AIPlayer为false时，返回false

            if (enableMetaData)
            {
                // The entry is reset so the appends below start from an empty string each time the
                // action is scored.
                cellMetadata[currentUnitCell] = "";
            }

            for (int i = 0, length = cellEvaluators.Length; i < length; i++)
            {
                cellEvaluator = cellEvaluators[i];
                // Evaluators are precalculated here rather than in this action's empty
                // Precalculate, because ShouldExecute already needs their scores.
                cellEvaluator.Precalculate(unit, player, cellGrid); // 提前计算
                evaluateResult = cellEvaluator.Evaluate(currentUnitCell, unit, player, cellGrid); // 计算基础AI得分
                weight = cellEvaluator.Weight;
                weightedScore = evaluateResult * weight;
                totalScore += weightedScore;

                if (enableMetaData)
                {
                    // Each line shows the signed weight, raw result and product, followed by the
                    // evaluator type. For example, weight 1.5 and result -2 give "+1.50 * -2.00 =
                    // -3.00".
                    cellMetadata[currentUnitCell] += string.Format("{0:+0.00;-0.00} * {1:+0.00;-0.00} = {2:+0.00;-0.00} : {3}\n", weight, evaluateResult, weightedScore, cellEvaluator.GetType().ToString()); // 每个评估器运算之后记录调试信息
                }
            }

            return true;
        }

        public override void Precalculate(Player player, Unit unit, CellGrid cellGrid)
        {
            
        }

        /// <summary>
        /// Charge AI use the charge ability.
        /// </summary>
        /// <param name="player">Player.</param>
        /// <param name="unit">Battle unit</param>
        /// <param name="cellGrid">Cell grid</param>
        /// <returns></returns>
        public override IEnumerator Execute(Player player, Unit unit, CellGrid cellGrid)
        {
            // Uses the chargeAbility captured by the most recent ShouldExecute call.
            yield return chargeAbility.AIExecute(cellGrid);
        }

        public override void ShowDebugInfo(Player player, Unit unit, CellGrid cellGrid)
        {
            Dictionary<Cell, DebugInfo> cellDebugInfo = new Dictionary<Cell, DebugInfo>(1);
            
            foreach (var metadata in cellMetadata)
            {
                cellDebugInfo[metadata.Key] = new DebugInfo(metadata.Value, Color.blue);
            }

            (cellGrid.CellGridState as CellGridStateAITurn).CellDebugInfo = cellDebugInfo;
        }

        public override void CleanUp(Player player, Unit unit, CellGrid cellGrid)
        {
            // Clears both the collected text and the grid state's debug display so the next unit
            // starts empty. The cast expects the grid to be in its AI-turn state.
            cellMetadata.Clear();
            (cellGrid.CellGridState as CellGridStateAITurn).CellDebugInfo = null;
        }
    }
}
