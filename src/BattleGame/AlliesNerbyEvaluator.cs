using TbsFramework.Cells;
using TbsFramework.Grid;
using TbsFramework.Players;
using TbsFramework.Players.AI.Evaluators;
using TbsFramework.Units;
using UnityEngine;

namespace BattleGame
{
    /// <summary>
    /// 己方英雄附近网格
    /// </summary>
    public class AlliesNerbyEvaluator : CellEvaluator
    {
        private AreaConfig AlliesArea;

        private void Start()
        {
            // Neighbourhood of the evaluated cell given by AreaConfig(1).
            AlliesArea = new AreaConfig(1);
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
            // Counts non-hostile units in the area, excluding the evaluating unit itself. For
            // example, two allies nearby give 2.
            float score = 0;

            GameMain.Instance.ForeachRangeCell(cellToEvaluate, AlliesArea, null, (c) =>
            {
                Unit unit = c.CurrentUnit;

                if (unit != null && !cellGrid.IsHostile(evaluatingUnit, unit) && unit != evaluatingUnit)
                {
                    ++score;
                }
            });

            return score;
        }
    }
}
