/*
 * Decides what computer-controlled units do on their turn and how a human turn starts.
 * SkillCellEvaluator scores a cell by counting the unit's available skills whose target area from
 * that cell holds a target; its Precalculate must run first to load those skills. UnitAIBrain
 * holds each unit's AI type, action list and patrol points, turns patrol units into attackers when
 * they are alarmed, and picks the next patrol cell. AIPlayer runs a coroutine that takes each
 * selected unit, runs the highest-scoring action that should execute, and ends the turn after the
 * last unit. HumanPlayer only puts the grid into the waiting-for-input state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Lean.Localization;
using TbsFramework.Cells;
using TbsFramework.Grid;
using TbsFramework.Grid.GridStates;
using TbsFramework.Players;
using TbsFramework.Players.AI;
using TbsFramework.Players.AI.Actions;
using TbsFramework.Players.AI.Evaluators;
using TbsFramework.Units;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace BattleGame
{
    public class SkillCellEvaluator : CellEvaluator
    {
        /// <summary>
        /// Probability, from 0 to 1, that a skill whose area holds a hostile target also earns
        /// enemyExtraScore on top of its base point.
        /// </summary>
        [Range(0f, 1f)] public float enemyExtraScoreChange = 0.45f;
        public float enemyExtraScore = 1;

        /// <summary>
        /// Filled by Precalculate for the unit being evaluated and reused by every Evaluate call
        /// until the next Precalculate.
        /// </summary>
        List<Skill> availableSkills;
        SkillDatabase skillDatabase;

        private void Start()
        {
            skillDatabase = MonoSingleton<SkillDatabase>.Instance;
        }

        /// <summary>
        /// The evaluating unit must be a BattleUnit, because the as-cast yields null otherwise. The
        /// bool result of TryGetAvailableSkills is not checked.
        /// </summary>
        public override void Precalculate(TbsFramework.Units.Unit evaluatingUnit, TbsFramework.Players.Player currentPlayer, CellGrid cellGrid)
        {
            (evaluatingUnit as BattleUnit).skillAbility.TryGetAvailableSkills(out availableSkills);
        }

        /// <summary>
        /// Each available skill adds 1 if its target area from this cell holds at least one counted
        /// cell. It adds enemyExtraScore more, with chance enemyExtraScoreChange, if one of those
        /// cells holds a hostile unit. Example with the defaults: three skills, two with targets
        /// and one of those hostile, score 2, or 3 with a 45% chance. Because of the random roll,
        /// repeated calls on the same cell can differ.
        /// </summary>
        public override float Evaluate(Cell cellToEvaluate, TbsFramework.Units.Unit evaluatingUnit, TbsFramework.Players.Player currentPlayer, CellGrid cellGrid)
        {
            float score = 0;
            SkillTargetConfig targetConfig;
            int targetCount;
            bool hasEnemy;
            for (int i = 0, length = availableSkills.Count; i < length; i++)
            {
                // 预计算临时数据
                targetConfig = availableSkills[i].targetConfig;
                targetCount = 0;
                hasEnemy = false;

                skillDatabase.ForeachSkillTargetCell(evaluatingUnit, cellToEvaluate, targetConfig, (c) => {
                    // Empty cells count as targets. An occupied cell counts only if its unit is
                    // flagged WillBeAITarget, and only such units can set hasEnemy.
                    if (c.CurrentUnit != null)
                    {
                        if (c.CurrentUnit.WillBeAITarget)
                        {
                            targetCount++;
                            if (cellGrid.IsHostile(c.CurrentUnit, evaluatingUnit))
                            {
                                hasEnemy = true;
                            }
                        }
                    }
                    else
                    {
                        targetCount++;
                    }
                });


                // A skill adds at most 1 here, however many cells it reaches.
                if (targetCount > 0)
                {
                    score += 1;
                }

                if (hasEnemy && UnityEngine.Random.value < enemyExtraScoreChange)
                {
                    score += enemyExtraScore;
                }
            }

            return score;
        }
    }

    /// <summary>
    /// Per-unit AI settings: the actions AIPlayer chooses from, the current AI type, and for
    /// Patrolman units the patrol points and the ranges used by the alarm.
    /// </summary>
    public class UnitAIBrain : MonoBehaviour
    {
        public BattleUnit unit;
        public UnitAIType aiType;
        [Tooltip("非巡逻型AI不需要设置该值")]
        public Vector3[] patrolPositions;
        public AIAction[] aiActions;

        [Tooltip("巡逻型AI警戒范围。当敌人进入该范围时，单位转变为攻击型AI")]
        public int alarmRange = 6;
        [Tooltip("巡逻型AI警报范围。当单位变为攻击型AI时，单位该范围内的单位会一同转换为攻击型AI")]
        public int alertRange = 2;

        /// <summary>
        /// Built in Start, so Alarm and SetRandomNextPatrolCell depend on Start having run.
        /// </summary>
        AreaConfig alertArea;
        AreaConfig patrolTargetArea;

        public Cell CurrentPatrolTarget { get { return patrolCell; } }

        Cell patrolCell = null;

        private void Start()
        {
            alertArea = new AreaConfig(alertRange);
            patrolTargetArea = new AreaConfig(0);

            // Only Patrolman units get a first patrol cell; for other units patrolCell stays null.
            if(aiType == UnitAIType.Patrolman)
            {
                SetRandomNextPatrolCell();
            }
        }

        private void OnDrawGizmosSelected()
        {
            if (aiType != UnitAIType.Patrolman)
                return;

            int length = patrolPositions.Length;
            for(int i = 0; i < length; i++)
            {
                Gizmos.DrawSphere(patrolPositions[i], 0.5f);
            }
        }

        /// <summary>
        /// True when the cell is within alarmRange of this unit's cell, limit included: with the
        /// default 6, distance 6 alarms and distance 7 does not.
        /// </summary>
        public bool InAlarmRange(Cell cell)
        {
            return cell.GetDistance(unit.Cell) <= alarmRange;
        }

        /// <summary>
        /// Only a Patrolman reacts. It becomes an Attacker and makes every non-hostile unit inside
        /// alertArea an Attacker, whatever their current type. Those units are switched directly
        /// and not through Alarm, so the alarm does not spread further from them.
        /// </summary>
        public void Alarm()
        {
            if (aiType != UnitAIType.Patrolman)
                return;

            SwitchAIType(UnitAIType.Attacker);
            MonoSingleton<GameMain>.Instance.ForeachRangeCell(unit.Cell, alertArea, null, (c) =>
            {
                BattleUnit cellUnit = c.CurrentUnit as BattleUnit;
                if (cellUnit != null && !MonoSingleton<GameMain>.Instance.BattleCellManager.IsHostile(unit, cellUnit))
                {
                    cellUnit.aiBrain.SwitchAIType(UnitAIType.Attacker);
                }
            });
        }

        public void SwitchAIType(UnitAIType target)
        {
            this.aiType = target;
        }

        /// <summary>
        /// Picks a patrol cell that differs from the current one. It returns false only when no
        /// other patrol point is left, for example a single point that is already the current cell,
        /// and patrolCell is then unchanged.
        /// </summary>
        public bool SetRandomNextPatrolCell()
        {
            List<Vector3> cachedPatrolPositions = new List<Vector3>(patrolPositions);


            // 移除当前
            if (patrolCell != null)
            {
                for (int i = cachedPatrolPositions.Count - 1; i >= 0; i--)
                {
                    // A point within 0.5 of the current cell's position counts as the current one,
                    // and only the first such match is removed.
                    if (Vector3.Distance(patrolCell.transform.position, cachedPatrolPositions[i]) < 0.5f)
                    {
                        cachedPatrolPositions.RemoveAt(i);
                        break;
                    }
                }
            }

            // 如果还有备选
            if (cachedPatrolPositions.Count > 0)
            {
                List<Cell> targetCells = new List<Cell>(2);
                Vector3 nextTarget = cachedPatrolPositions[0];
                // Tries random points, removing each one after its scan, until one of them yields
                // candidate cells or none are left.
                while (targetCells.Count <= 0 && cachedPatrolPositions.Count > 0)
                {
                    nextTarget = cachedPatrolPositions[UnityEngine.Random.Range(0, cachedPatrolPositions.Count)];

                    // 扫描周围格子
                    MonoSingleton<GameMain>.Instance.ForeachRangeCell(nextTarget, patrolTargetArea, (c) => c.IsTaken, (c) => {
                        targetCells.Add(c);
                    });
                    cachedPatrolPositions.Remove(nextTarget);
                }

                // 挑选 距离目标点最近的空格子 
                if (targetCells.Count > 0)
                {
                    // Sorts the candidates by distance to the last point tried, so the closest one
                    // becomes the patrol cell.
                    targetCells.Sort((a, b) => {
                        return Vector3.Distance(a.transform.position, nextTarget).CompareTo(Vector3.Distance(b.transform.position, nextTarget));
                    });
                    patrolCell = targetCells[0];
                }
                else
                {
                    // If no point gave a candidate, the unit patrols to its own cell and the
                    // method still returns true.
                    patrolCell = unit.Cell;
                }
                return true;
            }
            return false;
        }
    }
}

namespace BattleGame
{
    public class AIPlayer : TbsFramework.Players.AIPlayer
    {
        /// <summary>
        /// Reused buffer for the actions that passed ShouldExecute for the unit being processed; it
        /// is cleared after each unit.
        /// </summary>
        List<AIAction> executeActions;

        private void Start()
        {
            executeActions = new List<AIAction>(3);
        }

        public override void Play(CellGrid cellGrid)
        {
            // The grid enters the AI-turn state before the coroutine starts acting.
            cellGrid.CellGridState = new CellGridStateAITurn(cellGrid, this);
            StartCoroutine(PlayCoroutine(cellGrid));
        }

        private IEnumerator PlayCoroutine(CellGrid cellGrid)
        {
            List<TbsFramework.Units.Unit> currentPlayerUnits = cellGrid.GetCurrentPlayerUnits();
            // The same selection is walked twice below: first to finish the units with no action
            // points, then to run the rest.
            IEnumerable<TbsFramework.Units.Unit> unitSelection = GetComponent<UnitSelection>().SelectNext(currentPlayerUnits, cellGrid);

            WaitForSeconds cameraMoveWFS = new WaitForSeconds(0.15f);
            WaitForSeconds unitActionDelta = new WaitForSeconds(0.3f);

            // 提前标记没有AP的单位
            foreach (TbsFramework.Units.Unit unit in unitSelection)
            {
                BattleUnit battleUnit = unit as BattleUnit;
                if (battleUnit != null && battleUnit.ActionPoints <= 0)
                {
                    battleUnit.MarkAsFinished();
                }
            }

            // 执行剩余有AP的单位
            foreach (TbsFramework.Units.Unit unit in unitSelection)
            {
                // Skips the units that the first pass already finished.
                BattleUnit battleUnit = unit as BattleUnit;
                if (battleUnit != null && battleUnit.ActionPoints <= 0)
                    continue;

                Cell currentCell = unit.Cell;
                currentCell.MarkAsHighlighted();

                if (MonoSingleton<GameMain>.Instance.LockCameraOnBattleUnitAutoAction)
                {
                    MonoSingleton<GameMain>.Instance.SetCameraMoveState(false);
                    MonoSingleton<GameMain>.Instance.MoveCameraTo(unit.transform.position, 0.15f);
                }

                // Waits 0.15 s, the camera move duration, whether or not the camera moved.
                yield return cameraMoveWFS;

                // 筛选 & 执行
                AIAction[] actions = battleUnit.aiBrain.aiActions;
                int readyExecuteActionCount = 0;
                // An action that should not run is cleaned up at once; the ones that should run
                // are kept for sorting.
                for (int i = 0, length = actions.Length; i < length; i++)
                {
                    if (actions[i].ShouldExecute(this, unit, cellGrid))
                    {
                        executeActions.Add(actions[i]);
                        readyExecuteActionCount++;
                    }
                    else
                    {
                        actions[i].CleanUp(this, unit, cellGrid);
                    }
                }

                if (readyExecuteActionCount > 0)
                {
                    // Sorts by MaxScore from highest to lowest, so index 0 is the best-scoring
                    // action, and only that one runs.
                    executeActions.Sort((a, b) =>
                    {
                        return b.MaxScore.CompareTo(a.MaxScore);
                    });

                    AIAction executeAction = executeActions[0];


                    // In DebugMode this Precalculate call is skipped.
                    if (!DebugMode)
                    {
                        executeAction.Precalculate(this, unit, cellGrid);
                    }
                    yield return null;
                    yield return executeAction.Execute(this, unit, cellGrid);
                    yield return null;
                }

                // The buffer holds exactly the readyExecuteActionCount kept actions, so every kept
                // action is cleaned up, whether it ran or not.
                for (int i = 0; i < readyExecuteActionCount; i++)
                {
                    executeActions[i].CleanUp(this, unit, cellGrid);
                }
                executeActions.Clear();


                // The unit is marked finished even if no action ran.
                unit.MarkAsFinished();
                currentCell.UnMark();

                yield return unitActionDelta;
            }
            // Runs once all selected units have acted, ending the AI turn.
            cellGrid.EndTurn();
        }
    }

    public class HumanPlayer : TbsFramework.Players.Player
    {
        public override void Play(CellGrid cellGrid)
        {
            // Hands control to player input without doing any work of its own.
            cellGrid.CellGridState = new CellGridStateWaitingForInput(cellGrid);
        }
    }

}
