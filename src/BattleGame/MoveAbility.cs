/*
 * Moves a unit across the grid as a selectable ability, for both player clicks and AI turns.
 * Selecting the ability caches the reachable cells in pathsInRange. The highlight handlers and
 * OnCellClicked read that cache, and a valid click sets Destination and runs Act as a coroutine
 * hosted on the skill database. Act may first wait for the capture confirmation inherited from
 * UnitAbility and then moves the unit. A player move alarms patrolling enemies whose alarm range
 * the path crosses, and a patrolling AI unit cuts its path short when it spots a hostile target,
 * raises the alarm and moves again. After moving it opens treasure boxes, rescues captured allies
 * or the mover itself, and may trigger an attack-after-move skill.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TbsFramework.Cells;
using TbsFramework.Grid;
using TbsFramework.Grid.GridStates;
using TbsFramework.Units;
using TbsFramework.Units.Abilities;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BattleGame
{
    public class MoveAbility : UnitAbility
    {
        //你当前路径
        private List<Cell> currentPath;

        //你能去的地方，鼠标点击的进行移动的判定用
        private HashSet<Cell> pathsInRange;

        private GameMain gameMain;

        /// <summary>
        /// 移动目的地
        /// </summary>
        public Cell Destination { get; set; }

        //-------------核心方法-------------

        protected override void Awake()
        {
            base.Awake();
        }

        private void Start()
        {
            gameMain = GameMain.Instance;
            // UnitReference is cast once here, and every later use of user relies on it being a
            // BattleUnit.
            user = UnitReference as BattleUnit;
        }

        public override IEnumerator Act(CellGrid cellGrid)
        {
            BattleUnit tempUnit;
            //取用长度，用于后续处理
            var capturedTip = false;

            // Only human units can get the capture prompt; for AI units capturedTip stays false,
            // so the move always goes ahead.
            if (user.IsHumanPlayerUnit)
            {
                capturedTip = CaptureTip(cellGrid);
                while (waittingConfirm)
                {
                    yield return null;
                }
            }

            // The move runs when no prompt was shown, or when the player confirmed it; a cancel
            // skips the whole move.
            if (!capturedTip || confirmResult)
            {
                // The unit is marked as acted before the action-point check, so this holds even
                // when no move follows.
                user.acted = true;

                if (UnitReference.ActionPoints > 0)
                {
                    // Destination must already be set: by OnCellClicked for players, or by the AI
                    // before Act is called.
                    var path = UnitReference.FindPath(cellGrid.Cells, Destination);

                    var aiBrain = user.aiBrain;
                    var pathLength = path.Count;

                    if (user.IsHumanPlayerUnit)
                    {
                        var enemies = cellGrid.GetEnemyUnits(cellGrid.CurrentPlayer);
                        var enemiesCount = enemies.Count;

                        // Walking backwards lets RemoveAt drop entries without skipping the next
                        // one; only Patrolman enemies remain.
                        for (int i = enemiesCount - 1; i >= 0; i--)
                        {
                            tempUnit = enemies[i] as BattleUnit;
                            if (tempUnit.aiBrain.aiType != UnitAIType.Patrolman)
                            {
                                enemies.RemoveAt(i);
                            }
                        }

                        // Every path cell is tested against every remaining patrolman, so one
                        // patrolman can have Alarm called once for each path cell inside its alarm
                        // range.
                        for (int i = 0; i < pathLength; i++)
                        {
                            var pos = path[i];
                            enemiesCount = enemies.Count;
                            for (int j = 0; j < enemiesCount; j++)
                            {
                                tempUnit = enemies[j] as BattleUnit;
                                if (tempUnit.aiBrain.InAlarmRange(pos))
                                {
                                    tempUnit.aiBrain.Alarm();
                                }
                            }
                        }
                    }
                    else if (aiBrain.aiType == UnitAIType.Patrolman)
                    {
                        var alarmRange = new AreaConfig(aiBrain.alarmRange);
                        var alarmed = false;
                        var alarmIndex = -1;
                        Unit alarmUnit = null;

                        // The scan runs from the last path entry backwards and stops at the first
                        // cell whose alarm area holds a hostile unit that can be targeted; that
                        // cell becomes the new Destination.
                        for (int i = pathLength - 1; i >= 0; i--)
                        {
                            var pos = path[i];
                            // The lambda writes the captured alarmed and alarmUnit locals; if
                            // several hostiles are in range, the last one visited is kept as
                            // alarmUnit.
                            gameMain.ForeachRangeCell(pos, alarmRange, null, pointCell =>
                            {
                                tempUnit = pointCell.CurrentUnit as BattleUnit;
                                if (tempUnit != null && tempUnit.WillBeAITarget
                                   && cellGrid.IsHostile(UnitReference, tempUnit))
                                {
                                    alarmed = true;
                                    alarmUnit = tempUnit;
                                }
                            });

                            if (alarmed)
                            {
                                Destination = pos;
                                alarmIndex = i;
                                //保持原来的移动方向进行移动，直到到达这个触发警戒时的位置
                                break;//for
                            }
                        }

                        // The partial path keeps entries from alarmIndex to the end. For example, with
                        // pathLength 6 and alarmIndex = 4, cellStore holds path[4] and path[5].
                        if (alarmed)
                        {
                            //计算出被截取的路线数组
                            //打包并截取
                            var cellStore = new List<Cell>(pathLength - alarmIndex);
                            for (int i = alarmIndex; i < pathLength; i++)
                            {
                                cellStore.Add(path[i]);
                            }
                            //改变路线并移动
                            UnitReference.Move(Destination, cellStore);
                            // The walk must finish before Alarm and the re-plan, because the later
                            // steps read the unit's new cell and MovementPoints.
                            while (UnitReference.IsMoving)
                            {
                                yield return null;
                            }

                            //警戒
                            aiBrain.Alarm();
                            yield return new WaitForSeconds(0.25f);

                            //计算目标附近玩家可达距离
                            path.Clear();
                            cellStore.Clear();

                            // The cast truncates any fractional movement points, so 3.5 becomes a
                            // radius of 3.
                            var currentRange = new AreaConfig((int)UnitReference.MovementPoints);
                            // The IsTaken predicate is passed as ForeachRangeCell's filter, and
                            // the callback collects the matching cells around the alarm position.
                            gameMain.ForeachRangeCell(Destination, currentRange,
                                c => c.IsTaken,
                                c => cellStore.Add(c));
                            //距离警戒者距离远着优先
                            cellStore.Sort((a, b) => b.GetDistance(alarmUnit.Cell).CompareTo(a.GetDistance(alarmUnit.Cell)));

                            //接力计算结果是否为空
                            if (cellStore.Count > 0)
                            {
                                // The comparer puts b before a, so the sort is descending; with
                                // distances 2, 5 and 3 to the alarm unit's cell, the cell at 5
                                // comes first and is chosen.
                                Destination = cellStore[0];
                                path = UnitReference.FindPath(cellGrid.Cells, Destination);
                            }
                            else
                            {
                                // With no candidate, Destination is null, so the second move below
                                // and all the post-move handling are skipped.
                                Destination = null;
                            }
                        }
                    }

                    // For players and non-patrol AI units this is still the original destination;
                    // for a patrolman it is the cell chosen above, or null.
                    if (Destination != null)
                    {
                        UnitReference.Move(Destination, path);

                        while (UnitReference.IsMoving)
                        {
                            yield return null;
                        }
                    }

                    UIMain.Instance.UnitDetailPanelInst?.UpdateCurrentUnitDetail();

                    //拾取宝箱
                    //先在此处装入行动单位
                    if (Destination is BattleCell destCell)
                    {
                        var neighbors = destCell.GetNeighbours(cellGrid.Cells);
                        var neighborCount = neighbors.Count;
                        var needLockCamera = user.IsHumanPlayerUnit;
                        var gameEnd = false;

                        //行动单位先开宝箱
                        if (user.IsHumanPlayerUnit)
                        {
                            // Only human moves check for game end, and gameEnd then skips the box,
                            // the neighbour loop and the attack-after-move step.
                            gameEnd = cellGrid.CheckGameFinished();
                            if (gameEnd)
                            {
                                StopAllCoroutines();
                            }
                            else if (!user.capture)
                            {
                                // A mover that is itself a capture unit does not open its own box
                                // here; it may open one after being rescued below.
                                yield return OpenTreasureBox(user, destCell);
                            }
                        }

                        //将清单数组重新定义为未追加保存的
                        var saveVFXConfigs = new SkillVFXConfig[] {
                            new SkillVFXConfig(BattleUnitManager.Instance.saveCaptureVFX, 0)
                        };

                        var userPos = user.transform.position;
                        var haveSaveCapture = false;

                        // Two cases are handled. A free mover rescues each captured same-camp
                        // neighbour and keeps scanning. A captured mover is rescued by the first
                        // free same-camp neighbour, and the loop then stops.
                        for (int i = 0; i < neighborCount; i++)
                        {
                            if (gameEnd)
                            {
                                break;
                            }

                            var neighbor = neighbors[i];
                            tempUnit = (BattleUnit)neighbor.CurrentUnit;
                            if (tempUnit != null && BattleUnitManager.Instance.IsSameCamp(user, tempUnit))
                            {
                                var tempUnitPos = tempUnit.transform.position;

                                //携带者捕获了 其他被携带单位
                                if (!user.capture)
                                {
                                    if (tempUnit.capture)
                                    {
                                        if (needLockCamera && gameMain.LockCameraOnBattleUnitAutoAction)
                                        {
                                            gameMain.SetCameraMoveState(false);
                                            gameMain.MoveCameraTo(tempUnitPos, 0.15f);
                                            yield return new WaitForSeconds(0.3f);
                                        }

                                        //实则是手动清理上一个角色
                                        yield return gameMain.CreateSkillVFX(saveVFXConfigs, tempUnitPos, tempUnitPos, () =>
                                        {
                                            SaveCapture(neighbor, null);
                                        });

                                        neighbor.UpdateCellState(true);
                                        haveSaveCapture = true;
                                        yield return new WaitForSeconds(0.3f);

                                        // The rescued unit opens any box on its own cell;
                                        // OpenTreasureBox ends that unit's action only if a box
                                        // was there.
                                        yield return OpenTreasureBox((BattleUnit)neighbor.CurrentUnit, (BattleCell)neighbor);
                                    }
                                }
                                //被携带单位捕获，那么立即退出
                                else if (!tempUnit.capture)
                                {
                                    if (needLockCamera && gameMain.LockCameraOnBattleUnitAutoAction)
                                    {
                                        gameMain.SetCameraMoveState(false);
                                        gameMain.MoveCameraTo(userPos, 0.15f);
                                        yield return new WaitForSeconds(0.3f);
                                    }
                                    //踢出顺序执行，
                                    //确保 该单位在 开箱前，行动ap被清空
                                    yield return gameMain.CreateSkillVFX(saveVFXConfigs, userPos, userPos, () =>
                                    {
                                        // The mover on Destination is replaced. The callback,
                                        // which runs only when a replacement unit was created,
                                        // ends the rescuing neighbour's action and turn.
                                        SaveCapture(Destination, () =>
                                        {
                                            tempUnit.FinishAction();
                                            tempUnit.MarkAsFinished();
                                        });
                                    });

                                    Destination.UpdateCellState(true);
                                    haveSaveCapture = true;

                                    // Destination.CurrentUnit is now the replacement unit, not
                                    // user.
                                    yield return OpenTreasureBox((BattleUnit)Destination.CurrentUnit, (BattleCell)Destination);
                                    break;
                                }
                            }
                        }

                        //一些判定，判断是否需要清空角色AP
                        if (haveSaveCapture && user != null && !user.IsDead)
                        {
                            user.FinishAction();
                        }

                        // Camera movement is restored after human moves, but the gameEnd branch
                        // below runs later and turns it off again.
                        if (needLockCamera)
                        {
                            //先这里处理吧，后面再来决定，pc端不并行也说得过去，不然按鼠标就不动镜头，虽然速度看上去也不慢
                            gameMain.SetCameraMoveState(true);
                        }
                        
                        if (gameEnd)
                        {
                            //因为主逻辑重定向，这里让相机不动
                            gameMain.SetCameraMoveState(false);
                        }

                        //索隆效果，只要的玩家
                        if (!gameEnd && user.AttackAfterMove)
                        {
                            // pathLength is the count from the first FindPath, even when a
                            // patrolman's route was changed later. For example, with 2 cells
                            // already recorded and a 3-cell path, the total becomes 5 before the
                            // comparison.
                            user.currentTurnMoveDis += pathLength;
                            if (user.currentTurnMoveDis >= GameConst.AttackAfterMoveStatusTriggerDistance)
                            {
                                var hostiles = new List<BattleUnit>(neighborCount);
                                for (int i = 0; i < neighborCount; i++)
                                {
                                    var unit = neighbors[i].CurrentUnit as BattleUnit;
                                    if (unit != null && gameMain.BattleCellManager.IsHostile(unit, user))
                                    {
                                        hostiles.Add(unit);
                                    }
                                }
                                var hostileCount = hostiles.Count;
                                if (hostileCount > 0)
                                {
                                    // The integer overload of Random.Range excludes its maximum,
                                    // so the index runs from 0 to hostileCount - 1.
                                    var target = hostiles[UnityEngine.Random.Range(0, hostileCount)];
                                    // The ability is deselected before the bonus skill starts.
                                    OnAbilityDeselected(cellGrid);
                                    yield return SkillDatabase.Instance.StartCoroutine(SkillDatabase.Instance.UseSkill(
                                        user, target.Cell, user.GetStatusExtraSkillID(BattleUnitStatus.AttackAfterMove), false, true));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 打开格子上的宝箱，并结束开箱单位的行动
        /// </summary>
        /// <param name="opener"></param>
        /// <param name="boxCell"></param>
        /// <returns></returns>
        private IEnumerator OpenTreasureBox(BattleUnit opener, BattleCell boxCell)
        {
            // Without a box nothing happens, and the opener's action is not ended.
            if (boxCell.treasureBox != null)
            {
                //剧情
                var dialogueing = true;
                // The callback clears the flag, and the loop waits frame by frame until the
                // dialogue reports it has finished.
                boxCell.treasureBox.StartDialogue(() => dialogueing = false);
                while (dialogueing)
                {
                    yield return null;
                }

                //动画
                yield return boxCell.treasureBox.OpenBox();
                boxCell.DestroyTreasureBox();
                // The wait lasts while the confirm panel is active, so FinishAction runs only
                // after any prompt raised by the box is closed.
                while (UIMain.Instance.confirmPanel.activeSelf)
                {
                    yield return null;
                }

                //行动单位行动结束结束
                opener.FinishAction();
            }
        }

        private void SaveCapture(Cell captureCell, Action onSaveCompleted)
        {
            // The unit is read before RemoveUnit, so its unitID and PlayerNumber are still
            // available afterwards.
            var saveUnit = captureCell.CurrentUnit;
            BattleUnitManager.Instance.RemoveUnit(captureCell);
            // If no capture prefab matches, the unit is removed with nothing in its place, and
            // onSaveCompleted is not called.
            if (BattleUnitManager.Instance.TryGetCaptureBySaveUnitPf(saveUnit.unitID, 
                out var captureUnitPf, out var playerNumberIndex))
            {
                // The replacement is created on the same cell with the same player number and
                // starts with its action and turn already finished.
                var battleUnit = BattleUnitManager.Instance.CreateUnit(
                    captureUnitPf, captureCell, saveUnit.PlayerNumber, playerNumberIndex, true);
                battleUnit.recoveryOnBattleEnd = false;
                battleUnit.FinishAction();
                battleUnit.MarkAsFinished();

                //维护保存单位
                BattleRewardSystem.Instance.OnSaveCapture(battleUnit);

                onSaveCompleted?.Invoke();
            }
        }

        //---------------一系列由外部调用的函数----------

        public override void OnAbilitySelected(CellGrid cellGrid)
        {
            // The cache is recomputed on each selection, so it reflects the unit's current
            // position and movement points.
            pathsInRange = UnitReference.GetAvailableDestinations(cellGrid.Cells);
        }

        //初步设定，在CellListCaluate中的CellGridState中被调用
        public override void Display(CellGrid cellGrid)
        {
            if (CanPerformOnAbility(cellGrid))
            {
                foreach (var cell in pathsInRange)
                {
                    cell.MarkAsReachable();
                }
            }
        }

        public override void OnUnitClicked(Unit unit, CellGrid cellGrid)
        {
            // The grid returns to waiting for input first, and the click is passed on only for the
            // current player's own units.
            cellGrid.CellGridState = new CellGridStateWaitingForInput(cellGrid);
            //敌方单位会抢占状态机，导致玩家无法完成空单位的选取
            //导致AI需要考虑这一点
            if (GameMain.Instance.BattleCellManager.IsCurrentPlayerUnit(unit))
            {
                cellGrid.CellGridState.OnUnitClicked(unit);
            }
        }

        public override void OnCellClicked(Cell cell, CellGrid cellGrid)
        {
            // Only a left button press in this frame counts, and not when the pointer is over UI;
            // the cell must also be in the cached reachable set.
            if (Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject() && pathsInRange.Contains(cell))
            {
                Destination = cell;
                HumanExecute(cellGrid);
            }
            else
            {
                cellGrid.CellGridState = new CellGridStateWaitingForInput(cellGrid);
            }
        }
        
        /// <summary>
        /// The pre-action blocks input during the move. The post-action reopens this ability for
        /// the same unit, or returns to waiting for input if UnitReference is gone.
        /// </summary>
        public override Coroutine HumanExecute(CellGrid cellGrid)
        {
            return HumanExecute(cellGrid, _ =>
            {
                cellGrid.CellGridState = new CellGridStateBlockInput(cellGrid);
            }, _ =>
            {
                if (UnitReference != null)
                {
                    cellGrid.CellGridState = new CellGridStateAbilitySelected(cellGrid, UnitReference, this);
                }
                else
                {
                    cellGrid.CellGridState = new CellGridStateWaitingForInput(cellGrid);
                }
            });
        }

        //命令执行
        private Coroutine HumanExecute(CellGrid cellGrid, Action<CellGrid> preAction, Action<CellGrid> postAction)
        {
            // The coroutine is hosted on the SkillDatabase instance rather than on this component.
            return SkillDatabase.Instance.StartCoroutine(HumanAct(cellGrid, preAction, postAction));
        }

        /// <summary>
        /// The order is fixed: block input, run the whole of Act, then restore state.
        /// </summary>
        private IEnumerator HumanAct(CellGrid cellGrid, Action<CellGrid> preAction, Action<CellGrid> postAction)
        {
            preAction(cellGrid);
            yield return SkillDatabase.Instance.StartCoroutine(Act(cellGrid));
            postAction(cellGrid);
            yield return 0;
        }

        public override void OnCellSelected(Cell cell, CellGrid cellGrid)
        {
            if (CanPerformOnAbility(cellGrid) && pathsInRange.Contains(cell))
            {
                // The path is stored so that OnCellDeselected can clear it later.
                currentPath = UnitReference.FindPath(cellGrid.Cells, cell);
                currentPath.ForEach(u => u.MarkAsPath());
            }
        }

        public override void OnCellDeselected(Cell cell, CellGrid cellGrid)
        {
            if (!EventSystem.current.IsPointerOverGameObject() && CanPerformOnAbility(cellGrid) && pathsInRange.Contains(cell))
            {
                cell.MarkAsReachable();
                // On leaving a cell, each cell of the last path is marked reachable again if the
                // unit could still move there, and unmarked otherwise.
                currentPath?.ForEach(u =>
                {
                    if (UnitReference.IsCellMovableTo(u))
                    {
                        u.MarkAsReachable();
                    }
                    else
                    {
                        u.UnMark();
                    }
                });
            }
            else
            {
                cell.UnMark();
            }
        }

        /// <summary>
        /// Unmarks every cached reachable cell; the cache itself is kept until the next selection
        /// overwrites it.
        /// </summary>
        public override void CleanUp(CellGrid cellGrid)
        {
            if (pathsInRange != null)
            {
                foreach (var cell in pathsInRange)
                {
                    cell.UnMark();
                }
            }
        }

        public override bool CanPerform(CellGrid cellGrid)
        {
            // Unlike CanPerformOnAbility, this also refuses a unit that has already moved this
            // turn.
            return UnitReference.ActionPoints > 0 && UnitReference.MovementPoints > 0 && !user.currentTurnIsMove;
        }

        public bool CanPerformOnAbility(CellGrid cellGrid)
        {
            // Used by the display and hover handlers, so highlighting does not depend on
            // currentTurnIsMove.
            return UnitReference.ActionPoints > 0 && UnitReference.MovementPoints > 0;
        }
    }
}
