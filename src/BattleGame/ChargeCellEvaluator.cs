/*
 * Gives every cell the same score, computed once per unit from how many of its skills are
 * currently available: the fewer available skills, the higher the score.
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
	/// 充能型单位的AI路径点评分
	/// </summary>
	public class ChargeCellEvaluator : CellEvaluator
	{
		[Tooltip("当可用技能百分比为0时返回的基础分数")]
		public float maxScore = 2;
		[Tooltip("当可用技能百分比为1时返回的基础分数")]
		public float minScore;
		private float score;

		public override void Precalculate(Unit evaluatingUnit, Player currentPlayer, CellGrid cellGrid)
		{
			var battleUnit = evaluatingUnit as BattleUnit;
			var skillCount = battleUnit.skillAbility.Count;
			int availableSkillCnt = 0;
			if(battleUnit.skillAbility.TryGetAvailableSkills(out var availableSkills))
			{
				availableSkillCnt = availableSkills.Count;
			}

			// With 4 skills, 1 available, maxScore 2 and minScore 0, t is 0.25 and the score is
			// 1.5.
			score = Mathf.Lerp(maxScore, minScore, (float)availableSkillCnt / skillCount);
		}
		public override float Evaluate(Cell cellToEvaluate, Unit evaluatingUnit, Player currentPlayer, CellGrid cellGrid)
		{
			// 返回预先计算的分数
			return score;
		}
	}
}
