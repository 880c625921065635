/*
 * Scores cells for Patrolman units by closeness to the unit's current patrol target, and gives 0
 * for every other AI type; occupied cells get minScore.
 */
using TbsFramework.Cells;
using TbsFramework.Grid;
using TbsFramework.Players;
using TbsFramework.Players.AI.Evaluators;
using TbsFramework.Units;
using UnityEngine;

namespace BattleGame
{
    /// <summary>
    /// 巡逻型单位的AI路径点评分
    /// </summary>
    public class PatrolCellEvaluator : CellEvaluator
    {
        [Tooltip("当网格距离巡逻目标网格距离超过或等于最大距离时返回的基础分数")]
        public float minScore;
        [Tooltip("网格有得分的最大距离（大于等于巡逻目标中的最大间距），超出该距离时，返回最小分数")]
        public float maxDistance = 30;
        [Tooltip("当网格就是巡逻目标网格时返回的基础分数")] 
        public float maxScore = 10;
        
        public override float Evaluate(Cell cellToEvaluate, Unit evaluatingUnit, Player currentPlayer, CellGrid cellGrid)
        {
            // 转换为BattleUnit类型
            var battleUnit = evaluatingUnit as BattleUnit;
            var aiBrain = battleUnit.aiBrain;
            if (aiBrain.aiType == UnitAIType.Patrolman) // 如果battleUnit的AIType是巡逻型
            {
                // 当前的巡逻目标网格
                Cell currentTarget = aiBrain.CurrentPatrolTarget;
                
                if (cellToEvaluate.IsTaken) // 如果该目标网格已被占用，则该网格评分按最小基础分数评估
                {
                    return minScore;
                }
                // 基础分数根据与巡逻目标的距离线性计算得出
                return Mathf.Lerp(maxScore, minScore, Mathf.Min(1, currentTarget.GetDistance(cellToEvaluate) / maxDistance));
            }
            
            // 默认返回值为0
            return 0;
        }
    }
}
