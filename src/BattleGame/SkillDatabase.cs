/*
 * Turns configured skill and state-effect arrays into id lookups at Start, and runs a skill as a
 * coroutine. UseSkill first picks one or more skill centers, gathers the cells in each center's
 * area and along extra directions, and precomputes per-unit results. Next, units set to
 * pre-hit-back react, the user animates and pays TP, and for each center up to workCount passes
 * play VFX that apply damage, leach, state effects and summons. A finishing animation and ordinary
 * hit-backs follow each center. The Foreach helpers enumerate candidate cells for targeting, and
 * the static helpers read localized names and descriptions.
 */
using DG.Tweening;
using Lean.Localization;
using Lean.Pool;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TbsFramework.Cells;
using TbsFramework.Grid;
using TbsFramework.Units;
using UnityEngine;

namespace BattleGame
{
	public class SkillDatabase : MonoSingleton<SkillDatabase>
	{
		public static int SkillCount = 28;

		[Header("Setting")]
		public int battleCommandID = -99;
		public int moveSkillID = -2;
		public int chargeSkillID = -1;

		[Header("装填技能ID")]
		public int specialChargeSkillID;
		[Header("技能配置。此处不需要配置“移动”和“蓄力”。修改技能数量时需要同时修改脚本中的静态变量，以提供给编辑器使用")]
		public Skill[] skills;
		[Header("突击被动攻击架枪状态单位时，架枪单位使用的先制反击技能")]
		public Skill preHitBackSkillWhileAttackAfterMove;

		[Header("StateEffect")]
		public StateEffect[] stateEffects;
		[Header("预制体")]
		public StateEffectWorldUIItem effectWorldUIItemPf;

		private const string FallBackText = "未设置";

		/// <summary>
		/// Filled only in Start, so every GetSkillByID, GetSkillTPCost or GetStateEffectByID call
		/// made before Start has run finds these null.
		/// </summary>
		private Dictionary<int, Skill> skillStore;
		private Dictionary<int, StateEffect> stateEffectStore;

		private static StringBuilder tmpSB = new StringBuilder();

        private void Start()
		{
			int skillAmount = skills.Length;
			int stateEffectAmount = stateEffects.Length;

			skillStore = new Dictionary<int, Skill>(skillAmount);
			stateEffectStore = new Dictionary<int, StateEffect>(stateEffectAmount);

			for (int i = 0; i < skillAmount; i++)
			{
				Skill skill = skills[i];
				// Indexer assignment means a duplicated id keeps the later array entry instead of
				// throwing as Dictionary.Add would.
				skillStore[skill.id] = skill;
			}

			for (int i = 0; i < stateEffectAmount; i++)
			{
				StateEffect se = stateEffects[i];
				stateEffectStore[se.id] = se;
			}
		}

		public Skill GetSkillByID(int skillID)
		{
			// An unknown id returns default(Skill), not an error, and UseSkill receives that value
			// unchanged through the id overload.
			if (skillStore.TryGetValue(skillID, out Skill skill))
			{
				return skill;
			}
			return default;
		}

		public int GetSkillTPCost(int skillID)
		{
			// Uses GetSkillByID, so it shares its unknown-id behaviour.
			return GetSkillByID(skillID).tpCost;
		}

		public StateEffect GetStateEffectByID(int seID)
		{
			if (stateEffectStore.TryGetValue(seID, out StateEffect se))
			{
				return se;
			}
			return default;
		}

		public StateEffectWorldUIItem GetStateEffectWorldUIItemInst()
		{
			// Instances come from the Lean pool, so whoever receives one is expected to give it
			// back through the pool rather than destroy it.
			return LeanPool.Spawn(effectWorldUIItemPf);
		}
		public IEnumerator UseSkill(BattleUnit user, Cell selectedCell, int skillID, bool costTP = true, bool useSpecialHitBackSkill = false)
		{
			// Resolves the id and defers to the Skill overload, nesting its coroutine so callers
			// wait for the whole skill.
			Skill skill = GetSkillByID(skillID);
			yield return UseSkill(user, selectedCell, skill, costTP, useSpecialHitBackSkill);

		}

		/// <summary>
		/// 技能系统入口
		/// </summary>
		public IEnumerator UseSkill(BattleUnit user, Cell selectedCell, Skill targetSkill, bool costTP = true, bool useSpecialHitBackSkill = false)
		{
			// Shared accumulator passed by ref to each leach application inside the VFX callbacks;
			// its running value persists across all work passes and centers.
			SkillActResult temp;
			Vector3 userPos = user.transform.position;

			SkillTargetConfig targetConfig = targetSkill.targetConfig;
			SkillUserAnimConfig userAnimConfig = targetSkill.userAnimConfig;

			int targetCount = targetConfig.targetCount;
			int workOnTargetCount = targetConfig.workCount;

			// One slot per work pass, filled inside the VFX callback and yielded only after
			// CreateSkillVFX finishes, so leach and summon effects play after the main effect.
			IEnumerator[] leachVfxIEs = new IEnumerator[workOnTargetCount];
			IEnumerator[] summonIEs = new IEnumerator[workOnTargetCount];

			Dictionary<int, List<Cell>> skillActCellStore = new Dictionary<int, List<Cell>>(4);
			Dictionary<int, List<Cell>> skillActExtraCellStore = new Dictionary<int, List<Cell>>(4);

			// One entry per center actually found; centers that fail are skipped before both this
			// list and skillCenters grow, so index i in the apply loop pairs a result set with its
			// center.
			List<Dictionary<BattleUnit, SkillActResult[]>> unitSkillActResultStore = new List<Dictionary<BattleUnit, SkillActResult[]>>(4);

			//计算技能中心点和作用范围
			List<Cell> skillCenters = new List<Cell>(4);
			// Both lists are collected across all centers with duplicate checks, so a unit hit by
			// several centers reacts once.
			List<BattleUnit> preHitBackers = new List<BattleUnit>(4);
			List<BattleUnit> hitBackers = new List<BattleUnit>(4);
			temp = default;

			// In automatic modes each iteration draws a random center independently, so the same
			// cell can be chosen more than once.
			for (int i = 0; i < targetCount; i++)
			{
				if (!TryCalcSkillCenter(user, selectedCell, targetConfig, out Cell skillCenter))
				{
					continue;
				}

				// Copied so the area lambdas capture this iteration's index.
				int targetIndex = i;

				Dictionary<BattleUnit, SkillActResult[]> passResultStore = new Dictionary<BattleUnit, SkillActResult[]>(4);

				skillCenters.Add(skillCenter);

				if (!skillActCellStore.ContainsKey(targetIndex))
				{
					skillActCellStore[targetIndex] = new List<Cell>(4);
				}

				if (!skillActExtraCellStore.ContainsKey(targetIndex))
				{
					skillActExtraCellStore[targetIndex] = new List<Cell>(4);
				}

				//计算作用范围
				ForeachSkillActAreaCell(user, skillCenter, targetConfig, targetSkill.actWorkArea, c =>
				{
					skillActCellStore[targetIndex].Add(c);
					if (c.CurrentUnit != null && c.CurrentUnit is BattleUnit unit)
					{
						if (unit.WillPreHitBack && !preHitBackers.Contains(unit))
						{
							preHitBackers.Add(unit);
						}
						if (unit.WillHitBack && !hitBackers.Contains(unit))
						{
							hitBackers.Add(unit);
						}
					}
				}, c =>
				{
					// Cells already in the main list for this center are skipped, so a unit is
					// never counted in both main and extra sets for one center.
					if (!skillActCellStore.ContainsKey(targetIndex) || !skillActCellStore[targetIndex].Contains(c))
					{
						skillActExtraCellStore[targetIndex].Add(c);
						if (c.CurrentUnit != null && c.CurrentUnit is BattleUnit unit)
						{
							if (unit.WillPreHitBack && !preHitBackers.Contains(unit))
							{
								preHitBackers.Add(unit);
							}
							if (unit.WillHitBack && !hitBackers.Contains(unit))
							{
								hitBackers.Add(unit);
							}
						}
					}
				});

				//计算作用结果
				CalcCellSkillResults(user, targetSkill.mainTargetActs, skillActCellStore[targetIndex], passResultStore);
				// Extra results go into the same per-unit dictionary; because of the exclusion
				// above, each unit ends up with either the main or the extra act set.
				CalcCellSkillResults(user, targetSkill.extraTargetActs, skillActExtraCellStore[targetIndex], passResultStore);
				unitSkillActResultStore.Add(passResultStore);
			}

			//先制反击
			yield return HitBackerStartHitBack(user, preHitBackers, true, useSpecialHitBackSkill);

			//检查角色死亡状态
			if (user != null && !user.IsDead)
			{
				//技能施放者动画
				float t = PlaySkillUserAnim(user, userPos, selectedCell.transform.position, userAnimConfig, false);
				yield return new WaitForSeconds(t);
				// TP is deducted only once the user has survived pre-hit-back and finished the use
				// animation.
				user.OnSkillUse(costTP ? targetSkill.tpCost : 0);
				for (int i = 0, skillTargetCount = unitSkillActResultStore.Count; i < skillTargetCount; i++)
				{
					if (user == null || user.IsDead)
					{
						break;
					}
					Dictionary<BattleUnit, SkillActResult[]> skillActResultStore = unitSkillActResultStore[i];
					Cell skillCenter = skillCenters[i];
					Vector3 skillCenterPos = skillCenter.transform.position;

					//技能效果生成
					for (int j = 0; j < workOnTargetCount; j++)
					{
						int ieIndex = j;
						// An empty result set counts as all dead, so a center with no units plays
						// no VFX; otherwise passes stop as soon as every target is null or dead.
						bool allTargetDead = true;
						foreach (BattleUnit unit in skillActResultStore.Keys)
						{
							if (unit != null && !unit.IsDead)
							{
								allTargetDead = false;
								break;
							}
						}
						if (allTargetDead)
						{
							break;
						}

						//技能效果
						yield return GameMain.Instance.CreateSkillVFX(targetSkill.vfxConfigs, userPos, skillCenterPos, () =>
						{
							//作用
							int totalDeadUnits = ApplySkillAct(user, skillActResultStore, ref preHitBackers, out SkillActResult damageResult);

							//计算偷取值
							CalcLeachResult(damageResult, targetSkill.leachActs, out SkillActResult[] leachResults);

							//偷取效果
							leachVfxIEs[ieIndex] = GameMain.Instance.CreateSkillVFX(targetSkill.leachVfxConfigs, userPos, skillCenterPos, () =>
							{
								//作用偷取值
								user.ApplySkillActResult(user, ref temp, leachResults);
							});

							//应用状态
							ApplySkillStateEffects(user, skillActResultStore.Keys, targetSkill.stateEffectConfigs);

							//召唤
							if (totalDeadUnits > 0 && targetConfig.IsMixSelectMode)
							{
								// Only mix-mode skills summon, and only after a pass kills at
								// least one unit; the kill count becomes the summon's base value.
								summonIEs[ieIndex] = targetSkill.summonAfterKillConfig.Summon(selectedCell, skillCenterPos, totalDeadUnits, user.PlayerNumber);
							}
						});

						// Null when the callback never ran; the leach effect is awaited before any
						// summon from the same pass.
						if (leachVfxIEs[ieIndex] != null)
						{
							yield return leachVfxIEs[ieIndex];
						}
						if (summonIEs[ieIndex] != null)
						{
							yield return summonIEs[ieIndex];
						}
					}

					//检查角色死亡状态
					if (user != null && !user.IsDead)
					{
						//等待技能结束动画
						yield return new WaitForSeconds(PlaySkillUserAnim(user, userPos, Vector3.zero, userAnimConfig, true));
						// Only hit-backers that are keys of this center's result set respond, each
						// after the finishing animation.
						yield return HitBackerStartHitBack(user, hitBackers.FindAll(skillActResultStore.ContainsKey), false, useSpecialHitBackSkill);
					}
				}
			}
		}

		/// <summary>
		/// Starts a DOTween on the unit without waiting and returns its duration plus 0.1 s, which
		/// the caller yields; for example a 0.5 s use time gives a 0.6 s wait, and a null unit
		/// gives 0.1 s.
		/// </summary>
		private float PlaySkillUserAnim(BattleUnit unit, Vector3 userOriginalPos, Vector3 targetPos, SkillUserAnimConfig animConfig, bool finishSkill)
		{
			float defaultAnimTime = 0f;
			SkillUserAnimMode mode = animConfig.mode;
			float skillAnimExtra = animConfig.skillAnimExtra;
			if (unit != null)
			{
				defaultAnimTime = finishSkill ? animConfig.skillFinishAnimTime : animConfig.skillUseAnimTime;
				switch (mode)
				{
					case SkillUserAnimMode.None:
						break;
					case SkillUserAnimMode.ScaleOut:
						// Scales to skillAnimExtra when the skill starts and back to 1 when it
						// finishes.
						unit.transform.DOScale(Vector3.one * (finishSkill ? 1.0f : skillAnimExtra), defaultAnimTime);
						break;
					case SkillUserAnimMode.MoveToTarget:
						if (!finishSkill)
						{
							// Stops skillAnimExtra short of the target along the user-to-target
							// line: user at (0,0,0), target at (3,0,0) and extra 1 end at (2,0,0).
							// On finish the target position is ignored and the unit returns to its
							// original spot.
							Vector3 normV = (targetPos - userOriginalPos).normalized;
							unit.transform.DOMove(targetPos - normV * skillAnimExtra, defaultAnimTime, false);
						}
						else
						{
							unit.transform.DOMove(userOriginalPos, defaultAnimTime, false);
						}
						break;
					case SkillUserAnimMode.HitTarget:
						if (!finishSkill)
						{
							Vector3 normV = (targetPos - userOriginalPos).normalized;
							// Same end point as MoveToTarget, but with an InOutBack ease that
							// overshoots.
							unit.transform.DOMove(targetPos - normV * skillAnimExtra, defaultAnimTime, false).SetEase(Ease.InOutBack);
						}
						else
						{
							unit.transform.DOMove(userOriginalPos, defaultAnimTime, false);
						}
						break;
					default:
						break;
				}
			}

			return defaultAnimTime + 0.1f;
		}

		/// <summary>
		/// 计算单个位置所有格子上的技能结果并统计到单位上
		/// </summary>
		private void CalcCellSkillResults(BattleUnit user, SkillAct[] skillActs, List<Cell> skillActCells, Dictionary<BattleUnit, SkillActResult[]> resultStore)
		{
			// Each unit on a listed cell gets one result per act, in act order; a unit already in
			// resultStore is overwritten.
			int actCount = skillActs.Length;
			int cellCount = skillActCells.Count;
			for (int i = 0; i < cellCount; i++)
			{
				// Only a cell whose current unit is a BattleUnit gets results.
				if (skillActCells[i].CurrentUnit is BattleUnit unit)
				{
					SkillActResult[] skillActResults = new SkillActResult[actCount];
					for (int j = 0; j < actCount; j++)
					{
						skillActResults[j] = new SkillActResult(user, unit, skillActs[j]);
					}
					resultStore[unit] = skillActResults;
				}
			}
		}

		/// <summary>
		/// damageResult is threaded by ref through every unit's application, so it ends as the
		/// combined result for the pass; the return value sums the deaths each unit reports.
		/// </summary>
		private int ApplySkillAct(BattleUnit user, Dictionary<BattleUnit, SkillActResult[]> unitSkillActStore, ref List<BattleUnit> hitBackUnitStore, out SkillActResult damageResult)
		{
			int totalDeadUnits = 0;
			damageResult = default;

			//作用技能
			foreach (var kvp in unitSkillActStore)
			{
				BattleUnit unit = kvp.Key;
				// Skips units destroyed since the results were precomputed.
				if (unit == null) continue;
				totalDeadUnits += unit.ApplySkillActResult(user, ref damageResult, kvp.Value);
				//累计受击者
				if (unit.WillHitBack && !hitBackUnitStore.Contains(unit))
				{
					hitBackUnitStore.Add(unit);
				}
			}
			return totalDeadUnits;
		}
		private void ApplySkillStateEffects(BattleUnit user, ICollection<BattleUnit> targets, SkillStateEffectConfig[] skillStateEffectConfigs)
		{
			foreach (BattleUnit target in targets)
			{
				// Checked at application time, so units killed earlier in this same pass get no
				// states.
				if (target == null || target.IsDead) continue;

				//应用状态
				for (int i = 0, skillStateEffectCount = skillStateEffectConfigs.Length; i < skillStateEffectCount; i++)
				{
					var seApplyConfig = skillStateEffectConfigs[i];
					// Stays 0 unless needSubtract is set and the stat is one of the two defences.
					float statValue = 0f;
					if (seApplyConfig.needSubtract)
					{
						switch (seApplyConfig.subtractStat)
						{
							case Stat.PhysicDefence:
								statValue = target.physicDefence / 100f;
								break;
							case Stat.MagicDefence:
								statValue = target.magicDefence / 100f;
								break;
							default:
								break;
						}
					}

					//几率判定
					float rate = seApplyConfig.applyChange - statValue;
					// Random.value includes 0 and 1, so a rate of 1 or more always applies and a
					// negative rate never does.
					if (UnityEngine.Random.value <= rate)
					{
						target.ApplyStateEffect(user, seApplyConfig.stateID, seApplyConfig.stateLife);
					}
				}
			}
		}

		/// <summary>
		/// Always outputs exactly two results, HP first and TP second; when total damage is not
		/// positive both stay as their empty starting values.
		/// </summary>
		private void CalcLeachResult(SkillActResult damageResult, SkillLeachAct[] leachActs, out SkillActResult[] results)
		{
			//HP, TP
			SkillActResult hpActResult = new SkillActResult(false, Stat.HP);
			SkillActResult tpActResult = new SkillActResult(false, Stat.TP);
			if (damageResult.Total > 0)
			{
				for (int i = 0, length = leachActs.Length; i < length; i++)
				{
					SkillLeachAct leachAct = leachActs[i];
					SkillActResult leachResult = new SkillActResult(damageResult, leachAct);
					switch (leachAct.targetStat)
					{
						// Leach acts aimed at attack stats are accepted but contribute nothing.
						case Stat.PhysicAttack:
						case Stat.MagicAttack:
							break;
						case Stat.HP:
							hpActResult.TryAppend(leachResult);
							break;
						case Stat.TP:
							tpActResult.TryAppend(leachResult);
							break;
						default:
							break;
					}
				}
			}
			results = new[] { hpActResult, tpActResult };
		}

		/// <summary>
		/// 反击响应
		/// </summary>
		private IEnumerator HitBackerStartHitBack(BattleUnit target, List<BattleUnit> hitBackers, bool preHitBack, bool useSpecialHitBackSkill)
		{
			// The count is read once at the start; each hit-back is awaited in turn so they play
			// one after another.
			for (int i = 0, hitBackUnitCount = hitBackers.Count; i < hitBackUnitCount; i++)
			{
				//本次攻击者死亡，不进行后续反击
				if (target == null || target.IsDead)
				{
					break;
				}
				BattleUnit hitBackUnit = hitBackers[i];
				if (hitBackUnit != null && !hitBackUnit.IsDead)
				{
					yield return hitBackUnit.HitBack(target, useSpecialHitBackSkill, preHitBack);
				}
			}
		}

		/// <summary>
		/// 获取技能影响范围中的所有格子
		/// </summary>
		public void ForeachSkillRangeCells(Cell userCell, SkillTargetConfig targetConfig, Action<Cell> onForeach)
		{
			// A circle of targetRange around the user's cell with no filter, so obstacles and
			// occupied cells are included.
			AreaConfig rangeConfig = new AreaConfig
			{
				type = AreaType.Circle,
				actRange = targetConfig.targetRange,
			};

			//获取单元格
			GameMain.Instance.ForeachRangeCell(userCell, rangeConfig, null, onForeach);
		}

		private bool TryCalcSkillCenter(BattleUnit user, Cell selectedCell, SkillTargetConfig targetConfig, out Cell skillCenter)
		{
			var mode = targetConfig.selectTargetMode;
			List<Cell> cellInSkillRange = new List<Cell>(4);
			skillCenter = null;
			// Automatic and mix modes pick a uniformly random suitable cell around the user's cell
			// and ignore selectedCell for the center; manual mode uses selectedCell as is.
			if (mode == SkillTargetSelectMode.Automatic || targetConfig.IsMixSelectMode)
			{
				ForeachSkillTargetCell(user, targetConfig, c => cellInSkillRange.Add(c));
				int targetCount = cellInSkillRange.Count;
				if (targetCount > 0)
				{
					skillCenter = cellInSkillRange[UnityEngine.Random.Range(0, targetCount)];
				}
			}
			else
			{
				skillCenter = selectedCell;
			}

			// False when an automatic search found no suitable cell, which makes UseSkill skip
			// that target.
			return skillCenter != null;
		}

		public bool IsCellSuitForSkill(Unit user, Cell cell, SkillTargetType targetType)
		{
			bool suit = false;
			Unit targetUnit = cell.CurrentUnit;

			//判断单位类型
			if (targetUnit != null && !targetUnit.IsDead && targetUnit.WillBeAITarget)
			{
				bool isHostile = GameMain.Instance.BattleCellManager.IsHostile(user, targetUnit);
				// The else-if chain means Unit overrides EnemyUnit and FriendlyUnit, and EnemyUnit
				// wins over FriendlyUnit when both are set.
				if (targetType.HasFlag(SkillTargetType.Unit))
				{
					suit = true;
				}
				else if (targetType.HasFlag(SkillTargetType.EnemyUnit))
				{
					suit |= isHostile;
				}
				else if (targetType.HasFlag(SkillTargetType.FriendlyUnit))
				{
					suit |= !isHostile;
				}
			}

			//判断障碍物
			if (targetType.HasFlag(SkillTargetType.EmptyCell))
			{
				suit |= !cell.IsTaken;
			}
			if (targetType.HasFlag(SkillTargetType.All))
			{
				suit |= !cell.IsObstacle;
			}

			return suit;
		}

		public void ForeachSkillTargetCell(Unit user, SkillTargetConfig targetConfig, Action<Cell> onForeach)
		{
			ForeachSkillTargetCell(user, user.Cell, targetConfig, onForeach);
		}
		/// <summary>
		/// A null callback makes this a no-op.
		/// </summary>
		public void ForeachSkillTargetCell(Unit user, Cell skillUserCell, SkillTargetConfig targetConfig, Action<Cell> onForeach)
		{
			if (onForeach == null)
			{
				return;
			}

			SkillTargetType type = targetConfig.selectTargetType;
			bool isMixType = targetConfig.IsMixSelectMode;

			//获取技能参数
			AreaConfig rangeConfig = new AreaConfig
			{
				type = AreaType.Circle,
				actRange = targetConfig.targetRange,
			};

			// In mix mode candidates are judged by the act type instead of the select type.
			if (isMixType)
			{
				type = targetConfig.actTargetType;
			}

			// The filter returns true for cells to skip, hence the negation.
			GameMain.Instance.ForeachRangeCell(skillUserCell, rangeConfig, c => !IsCellSuitForSkill(user, c, type), onForeach);
		}

		public void ForeachSkillActAreaCell(BattleUnit user, Cell skillCenter, SkillTargetConfig targetConfig, AreaConfig skillActRange, Action<Cell> onFreachMainCell, Action<Cell> onForeachExtraDirCell)
		{
			if (onFreachMainCell == null && onForeachExtraDirCell == null)
			{
				return;
			}

			Vector3 skillCenterPos = skillCenter.transform.position;
			SkillTargetType type = targetConfig.actTargetType;
			bool skipSelf = targetConfig.excludeSelf;

			//作用技能
			GameMain.Instance.ForeachRangeCell(skillCenter, skillActRange, c => !IsCellSuitForSkill(user, c, type) || (skipSelf && c == user.Cell), onFreachMainCell);

			//作用额外方向技能
			ForeachSkillExtraCell(user.Cell, skillCenterPos, targetConfig.specialTargetDirs, null, onForeachExtraDirCell);
		}

		public void ForeachSkillExtraCell(Cell unitCell, Vector3 cellPos, Direction[] extraDirs, Func<Cell, bool> cellFilter, Action<Cell> onForeach)
		{
			if (onForeach == null)
			{
				return;
			}

			Vector3 unitPos = unitCell.transform.position;
			// Converting to Vector2 drops z, so only the x-y offset from user to center decides
			// direction matches.
			Vector2 targetRelativeDirV = cellPos - unitPos;

			//作用额外方向技能
			for (int i = 0, length = extraDirs.Length; i < length; i++)
			{
				if (DirectionExt.IsSameDirection(extraDirs[i], targetRelativeDirV))
				{
					Vector2Int targetDirV = DirectionExt.ToVector(extraDirs[i]);
					// Casts from the user's position along the matching direction for exactly the
					// user-to-center distance, collecting the cells in between while excluding the
					// user's own cell.
					ForeachDirectionCell(unitPos, new Vector3(targetDirV.x, targetDirV.y, 0f), Vector3.Distance(unitPos, cellPos),
						c => unitCell == c || (cellFilter != null && cellFilter(c)), onForeach);
				}
			}
		}

		private void ForeachDirectionCell(Vector3 center, Vector3 direction, float distance, Func<Cell, bool> cellFilter, Action<Cell> onForeach)
		{
			if (onForeach == null)
			{
				return;
			}

			//方向检测
			RaycastHit[] results = Physics.RaycastAll(center, direction, distance);
			for (int i = 0, resultCount = results.Length; i < resultCount; i++)
			{
				// Only colliders carrying a Cell component count, and obstacle cells are skipped.
				if (results[i].collider.TryGetComponent(out Cell cell) && !cell.IsObstacle)
				{
					if (cellFilter == null || !cellFilter(cell))
					{
						onForeach(cell);
					}
				}
			}
		}

		public static string GetSkillName(int skillID)
		{
			// Looks up the key "SkillName_" followed by the id and returns the fallback text when
			// the key is missing.
			return LeanLocalization.GetTranslationText("SkillName_" + skillID.ToString(), FallBackText, true);
		}

		public static string GetSkillDescription(int skillID)
		{
			// Turns literal backslash-n sequences in the translation into real CRLF line breaks.
			return LeanLocalization.GetTranslationText("SkillDescription_" + skillID.ToString(), FallBackText, true).Replace(@"\n", "\r\n");
		}

		public static string GetStateEffectName(int stateID)
		{
			return LeanLocalization.GetTranslationText("StateName_" + stateID.ToString(), FallBackText, true);
		}

		public static string GetStateEffectDescription(int stateID)
		{
			return LeanLocalization.GetTranslationText("StateDescription_" + stateID.ToString(), FallBackText, true);
		}
	}

	[Serializable]
	public struct SkillStatMod
	{
		[Tooltip("技能中的Set、ClampMin、ClampMax均无效")]
		public Operator statOp;
		[Tooltip("恢复填负值")]
		public float value;
		[Tooltip("计算基础对象")]
		public Subject baseSubject;
		[Tooltip("计算基础属性，仅能基于 物理 和 魔法")]
		public Stat baseSubjectStat;
		[Tooltip("作用目标对象")]
		public Subject targetSubject;
		[Tooltip("作用目标属性，仅能作用于 HP 和 TP")]
		public Stat targetSubjectStat;

		public override string ToString()
		{
			return $"基于 {baseSubject} 的 {baseSubjectStat} 属性, 计算方式 {statOp}, 值 {value}, 作用 {targetSubject} 的 {targetSubjectStat} 属性";
		}
	}

	[Serializable]
	public struct SkillSummonConfig
	{
		[Tooltip("召唤单位")]
		public BattleUnit target;
		[Tooltip("召唤数量")]
		public int amount;
		[Tooltip("召唤特效，为空则直接召唤")]
		public SkillVFXConfig[] vfxConfigs;

		/// <summary>
		/// The number of units summoned is baseValue times amount, so 2 kills with amount 3 request
		/// 6. They are spawned at targetCell from inside the VFX callback, after the effect travels
		/// from startPos.
		/// </summary>
		public IEnumerator Summon(Cell targetCell, Vector3 startPos, int baseValue, int playerID)
		{
			BattleUnit summonUnit = target;
			Vector3 endPos = targetCell.transform.position;
			int summonCount = baseValue * amount;
			BattleUnitManager unitManager = BattleUnitManager.Instance;

			yield return GameMain.Instance.CreateSkillVFX(vfxConfigs, startPos, endPos, () => unitManager.SummonUnit(summonUnit, targetCell, playerID, summonCount));
		}
	}

	[Serializable]
	public struct SkillTargetConfig
	{
		[Tooltip("目标范围，单位：格")]
		public Vector2Int targetRange;
		[Tooltip("当目标相对施放者方向和特殊方向相同时，处于施放者和目标中的其他单位也会被设定为技能目标")]
		public Direction[] specialTargetDirs;

		[Space(5)]
		[Tooltip("目标选择方式")]
		public SkillTargetSelectMode selectTargetMode;
		[Tooltip("技能选择目标类型")]
		public SkillTargetType selectTargetType;
		[Tooltip("技能影响目标类型")]
		public SkillTargetType actTargetType;

		[Tooltip("排除自己")]
		public bool excludeSelf;
		[Min(1)]
		[Tooltip("目标数量。有自动搜寻模式的技能会随机选择目标，手动选取填1")]
		public int targetCount;
		[Min(1)]
		[Tooltip("技能对目标作用次数")]
		public int workCount;

		/// <summary>
		/// True only for AutoAfterManual, which switches target searches to actTargetType and
		/// enables summon-after-kill.
		/// </summary>
		public bool IsMixSelectMode
		{
			get => selectTargetMode == SkillTargetSelectMode.AutoAfterManual;
		}
	}

	[Serializable]
	public struct SkillVFXConfig
	{
		public float delayTime;
		public SkillVFXMono vfxMono;

		/// <summary>
		/// delayTime defaults to zero when only the VFX component is given.
		/// </summary>
		public SkillVFXConfig(SkillVFXMono vfxMono, float delayTime = 0f)
		{
			this.delayTime = delayTime;
			this.vfxMono = vfxMono;
		}
	}
}
