/*
 * Scripted battle events. BattleEvents holds condition and action pairs, and Execute walks them in
 * order in one coroutine, running each action whose condition holds at that moment and marking it
 * executed so it fires at most once. During the run, grid input is replaced by
 * CellGridStateBlockInput and camera movement is turned off; both are restored after the last
 * pair, before onComplete is called. Conditions read battle state through cached GameMain and
 * UIMain singletons, and actions are coroutines, such as waiting for a dialogue or spawning units
 * after clearing their target cells.
 */
using System.Collections;
using System.Collections.Generic;
using TbsFramework.Grid;
using TbsFramework.Grid.GridStates;
using UnityEngine;

namespace BattleGame
{
    public class BattleDialogueEvent : BattleEventAction
    {
        public string dialogueName;

        public override IEnumerator Run()
        {
            // Polls once per frame until the dialogue's completion callback clears the flag, so
            // the event sequence waits for the dialogue.
            bool dialogueing = true;
            MonoSingleton<DialogueDatabase>.Instance.TryStartDialogue(dialogueName, true, null, () => {
                
                dialogueing = false;
            });

            while (dialogueing)
            {
                yield return null;
            }
        }
    }

    public abstract class BattleEventAction : MonoBehaviour
    {
        /// <summary>
        /// BattleEvents yields the returned enumerator, so the next event waits until this one
        /// finishes.
        /// </summary>
        public abstract IEnumerator Run();
    }

    public class BattleUnitCreateEvent : BattleEventAction
    {
        public UnitConfig[] unitConfigs;

        /// <summary>
        /// Reusable buffer for free cells, allocated on the first Run and cleared after each use.
        /// </summary>
        private List<TbsFramework.Cells.Cell> emptyCells;

        public override IEnumerator Run()
        {
            if (emptyCells == null)
            {
                emptyCells = new List<TbsFramework.Cells.Cell>(4);
            }

            int i = 0;
            int unitCount = unitConfigs.Length;
            while (i < unitCount)
            {
                var config = unitConfigs[i];
                var targetCell = config.targetCell;
                var targetCellUnit = config.targetCell.CurrentUnit;

                MonoSingleton<GameMain>.Instance.MoveCameraTo(targetCell.transform.position, 0.15f);
                // The camera move takes 0.15 s, and the extra wait lets it settle before anything
                // changes.
                yield return new WaitForSeconds(0.2f);

                if (targetCellUnit != null)
                {
                    // Searches radii 0 to 99 around the target for free cells and moves the
                    // occupant to the first one found. If none is found, the occupant stays and
                    // CreateUnit still runs.
                    for (int j = 0; j < 100; j++)
                    {
                        var area = new AreaConfig(j);
                        // Move state and action points are saved so the forced move does not use
                        // up the occupant's turn.
                        var targetCellUnitMoveState = targetCellUnit.currentTurnIsMove;
                        var targetCellUnitAP = targetCellUnit.ActionPoints;
                        // The predicate skips taken cells, leaving the free ones in emptyCells.
                        MonoSingleton<GameMain>.Instance.ForeachRangeCell(targetCell.transform.position, area, c => c.IsTaken, c => emptyCells.Add(c));
                        if (emptyCells.Count > 0)
                        {
                            var toCell = emptyCells[0];
                            // Adds the destination's cost so the unit has enough movement points
                            // for the one-cell path.
                            targetCellUnit.MovementPoints += toCell.MovementCost;
                            targetCellUnit.Move(toCell, new List<TbsFramework.Cells.Cell> { toCell });

                            while (targetCellUnit.IsMoving)
                            {
                                yield return null;
                            }

                            targetCellUnit.currentTurnIsMove = targetCellUnitMoveState;
                            targetCellUnit.ActionPoints = targetCellUnitAP;

                            emptyCells.Clear();

                            break;
                        }
                    }
                }

                MonoSingleton<BattleUnitManager>.Instance.CreateUnit(config.targetUnit, targetCell, config.playerID, config.unitHeap);

                // Pause so each spawn can be seen before the camera moves to the next one.
                yield return new WaitForSeconds(0.75f);

                i++;
            }

            yield break;
        }

        [System.Serializable]
        public struct UnitConfig
        {
            public TbsFramework.Cells.Cell targetCell;
            public BattleUnit targetUnit;
            public int playerID;
            [Tooltip("小于等于0表示使用预制体的数值")]
            public int unitHeap;
        }
    }

    public class BattleEvents : MonoBehaviour
    {
        [Tooltip("都触发的情况下按顺序触发")]
        public EventConfig[] events;

        /// <summary>
        /// True from Execute until the run ends, and set back to false just before onComplete runs.
        /// </summary>
        public bool Executing { get; private set; }

        private System.Action onComplete;

        private void OnDestroy()
        {
            // Stopping here also skips the restore steps and onComplete at the end of ExecuteIE.
            StopAllCoroutines();
        }

        public Coroutine Execute(System.Action onComplete)
        {
            Executing = true;
            this.onComplete = onComplete;
            // Returns the coroutine so callers can yield on it.
            return StartCoroutine(ExecuteIE());
        }

        private IEnumerator ExecuteIE()
        {
            var cellGrid = MonoSingleton<GameMain>.Instance.BattleCellManager;
            // The current grid state and camera setting are saved so they can be put back after
            // the events.
            var currentState = cellGrid.CellGridState;
            var cameraMovable = MonoSingleton<GameMain>.Instance.CameraMovable;

            MonoSingleton<GameMain>.Instance.SetCameraMoveState(false);

            cellGrid.CellGridState = new CellGridStateBlockInput(cellGrid);

            for (int i = 0, eventCount = events.Length; i < eventCount; i++)
            {
                // Writes go through this.events[i] because eventConfig is a struct copy.
                var eventConfig = this.events[i];
                // An event whose condition was false now stays eligible for a later Execute call.
                if (eventConfig.executed) continue;

                if (eventConfig.condition.CheckCondition())
                {
                    this.events[i].executed = true;

                    // Yielding an IEnumerator makes Unity run the action as a nested coroutine and
                    // resume here when it ends.
                    yield return eventConfig.action.Run();
                }
            }

            if (currentState != null)
            {
                cellGrid.CellGridState = currentState;
            }

            MonoSingleton<GameMain>.Instance.SetCameraMoveState(cameraMovable);

            // Cleared before the callback, so the callback sees the run as finished.
            Executing = false;

            onComplete?.Invoke();

            yield break;
        }

        [System.Serializable]
        public struct EventConfig
        {
            public BattleEventCondition condition;
            public BattleEventAction action;
            /// <summary>
            /// Not public, so Unity does not serialize it and it starts false whenever the object
            /// loads.
            /// </summary>
            internal bool executed;
        }
    }

    public class AfterBattlePrepareEventCondition : BattleEventCondition
    {
        public override bool CheckCondition()
        {
            // The battle has not started and the prepare UI is hidden.
            return !CellManager.BattleRunning && BattleUI != null && !BattleUI.prepareUI.gameObject.activeSelf;
        }
    }

    public class BattleEndEventCondition : BattleEventCondition
    {
        public override bool CheckCondition()
        {
            return CellManager.GameFinished;
        }
    }

    public abstract class BattleEventCondition : MonoBehaviour
    {
        private GameMain gameMain;
        private UIMain uiMain;

        public abstract bool CheckCondition();

        /// <summary>
        /// Looked up once and cached, as is UIMainInst below.
        /// </summary>
        public GameMain GameMainInst
        {
            get
            {
                if (gameMain == null)
                {
                    gameMain = MonoSingleton<GameMain>.Instance;
                }
                return gameMain;
            }
        }

        public UIMain UIMainInst
        {
            get
            {
                if (uiMain == null)
                {
                    uiMain = MonoSingleton<UIMain>.Instance;
                }
                return uiMain;
            }
        }

        public CellGrid CellManager => GameMainInst.BattleCellManager;

        public BattleUI BattleUI => UIMainInst.BattleUIInst;
    }

    public class BattleFailEventCondition : BattleEventCondition
    {
        public override bool CheckCondition()
        {
            // Met once the game has finished and the human player is among the losers.
            return CellManager.GameFinished && CellManager.GameResult.LoosingPlayers.Contains(GameConst.HumanPlayerNumber);
        }
    }

    public class BattleWinEventCondition : BattleEventCondition
    {
        public override bool CheckCondition()
        {
            return CellManager.GameFinished && CellManager.GameResult.WinningPlayers.Contains(GameConst.HumanPlayerNumber);
        }
    }

    public class BeforeBattlePrepareEventCondition : BattleEventCondition
    {
        public override bool CheckCondition()
        {
            // The battle has not started and the prepare UI is showing.
            return !CellManager.BattleRunning && BattleUI != null && BattleUI.prepareUI.gameObject.activeSelf;
        }
    }

    public class ReachHumanPlayerTargetTurnEventCondition : BattleEventCondition
    {
        [Min(1)]
        public int targetTurn;

        public override bool CheckCondition()
        {
            // True on targetTurn while the current player is not the human player.
            return CellManager.BattleRunning && CellManager.CurrentTurn == targetTurn && CellManager.CurrentPlayerNumber != GameConst.HumanPlayerNumber;
        }
    }

    public class ReachRobotPlayerTargetTurnEventCondition : BattleEventCondition
    {
        [Min(1)]
        public int targetTurn;

        public override bool CheckCondition()
        {
            // True on targetTurn when it is the human player's turn and at least one player has
            // acted.
            return CellManager.BattleRunning && CellManager.CurrentTurn == targetTurn && CellManager.ActionedPlayerCount >= 1 && CellManager.CurrentPlayerNumber == GameConst.HumanPlayerNumber;
        }
    }

    public class TargetUnitDieEventCondition : BattleEventCondition
    {
        [Tooltip("会触发该条件的回合数，小于等于1表示任意回合都能触发")]
        public int triggerTurn;
        public UnitConfig[] unitConfigs;
        [Tooltip("满足配置中设定条件的单位数量，小于等于0表示全部为符合条件单位才成立")]
        public int triggerUnitCount;

        public override bool CheckCondition()
        {
            if (CellManager.BattleRunning && CellManager.CurrentTurn >= triggerTurn)
            {
                var unitConfigCount = unitConfigs.Length;
                // countValue is how many configs must match: all of them when triggerUnitCount is
                // 0 or less, otherwise triggerUnitCount.
                int count = 0, countValue = triggerUnitCount <= 0 ? unitConfigCount : triggerUnitCount;

                for (int i = 0; i < unitConfigCount; i++)
                {
                    var config = unitConfigs[i];
                    // A config matches when its current amount is at or below triggerCount, or
                    // when its ID is missing from currentUnitAmount. Example: three configs and
                    // triggerUnitCount 2 need any two to match.
                    if (CellManager.currentUnitAmount.TryGetValue(config.targetUnitID, out var amount))
                    {
                        if (amount <= config.triggerCount)
                            count++;
                    }
                    else
                    {
                        count++;
                    }
                }

                return count >= countValue;
            }

            return false;
        }

        [System.Serializable]
        public struct UnitConfig
        {
            public string targetUnitID;
            [Tooltip("当战场上目标单位数量小于等于该值时，判定为符合条件单位")]
            public int triggerCount;
        }
    }
}
