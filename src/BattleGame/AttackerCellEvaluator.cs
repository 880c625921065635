/*
 * Scores cells for units whose AI type is Attacker by path distance to the nearest eligible enemy.
 * Precalculate gates the whole evaluator: it measures from the unit's own cell and sets scoreRatio
 * to 1 only when that distance lies between maxScoreDistance and maxFollowDistance. Otherwise
 * every Evaluate call returns 0. When the gate is open, Evaluate interpolates from minScore at
 * maxFollowDistance up to maxScore at maxScoreDistance.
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
	public class AttackerCellEvaluator : CellEvaluator
	{
		[Tooltip("攻击型单位最大分数范围。当单位周围有小于等于该值的敌方单位时，其余网格的评分都返回0")]
		public int maxScoreDistance;
		[Tooltip("攻击型单位到最佳距离时返回的最大网格评分")]
		public float maxScore;
		[Tooltip("攻击型单位在刚好追敌距离时返回的网格评分")]
		public float minScore;
		[Tooltip("攻击型单位最大追敌距离，当该范围内无敌方单位时，其余网格的评分都返回0")]
		public int maxFollowDistance;
		
		private List<Unit> enemies;
		private float scoreRatio;
		
		public override void Precalculate(Unit evaluatingUnit, Player currentPlayer, CellGrid cellGrid)
		{
			var battleUnit = evaluatingUnit as BattleUnit;
			scoreRatio = 0;
			
			if (battleUnit.aiBrain.aiType != UnitAIType.Attacker)
            {
	            return;
            }
			
			enemies = cellGrid.GetEnemyUnits(currentPlayer);
			if (enemies.Count > 0)
			{
				// The unit's own cell is flipped for the measurement and restored right after,
				// because GetNearestEnemyDistance returns maxFollowDistance for any taken cell.
				evaluatingUnit.Cell.UpdateCellState(false);
				var distance = GetNearestEnemyDistance(cellGrid, evaluatingUnit.Cell);
				evaluatingUnit.Cell.UpdateCellState(true);
				
				if (distance >= maxScoreDistance && distance <= maxFollowDistance)
				{
					scoreRatio = 1;
				}
			}
			
		}

		public override float Evaluate(Cell cellToEvaluate, Unit evaluatingUnit, Player currentPlayer, CellGrid cellGrid)
		{
			if (scoreRatio == 0)
			{
				return 0;
			}
			float distance = GetNearestEnemyDistance(cellGrid, cellToEvaluate);
			// Mathf.Lerp clamps t to 0..1. With maxScoreDistance 2, maxFollowDistance 6 and
			// distance 4, t is 0.5 and the score is midway. If no enemy is reachable the distance
			// is float.MaxValue, so t clamps to 0 and the result is minScore.
			return scoreRatio * Mathf.Lerp(minScore, maxScore, (1 - (distance - maxScoreDistance) / (maxFollowDistance - maxScoreDistance)));
		}

		private float GetNearestEnemyDistance(CellGrid cellGrid, Cell target)
		{
			if (target.IsTaken)
			{
				return maxFollowDistance;
			}
			
			float min = float.MaxValue;
			float pathDistance;
			Unit enemy;
			for(int i = 0, length = enemies.Count;i < length;++i)
			{
				enemy = enemies[i];
				if (EnemyIsAvailable(enemy, target))
				{
					// Distance is the path length, in cells, from the enemy to the target; an enemy
					// with no path (an empty one) does not count.
					pathDistance = enemy.FindPath(cellGrid.Cells, target).Count;
					if (pathDistance > 0 && pathDistance < min)
					{
						min = pathDistance;
					}
				}
			}

			return min;
		}

		private bool EnemyIsAvailable(Unit enemy, Cell targetCell)
		{
			return enemy.WillBeAITarget && enemy.Cell.GetDistance(targetCell) < maxFollowDistance;
		}
	}
}
