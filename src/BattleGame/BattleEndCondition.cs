/*
 * Decides whether a battle has ended and who won, from inspector-configured arrays of win and fail
 * conditions. Awake gathers the cells under ReachTargetPoint win conditions into winCells, Init
 * allocates the result lists, and CheckCondition then tests the win conditions before any fail
 * condition, so a check that meets both counts as a human win. Each condition struct reads the
 * grid plus the per-unit-ID original and current amounts, and stores a progress count that
 * ToString writes into localized objective text. IsBattleWinCell exposes winCells both to
 * BattleCell, for its overlay, and to the ReachTargetPoint check.
 */
using System.Text;
using TbsFramework.Cells;
using TbsFramework.Grid;
using TbsFramework.Grid.GameResolvers;
using TbsFramework.Units;
using UnityEngine;

namespace BattleGame
{
    /// <summary>
    /// 胜负条件
    /// </summary>
    public class BattleEndCondition : GameEndCondition
    {
        public BattleWinCondition[] winConditions;
        public BattleFailCondition[] failConditions;

        /// <summary>
        /// True only when the last CheckCondition ended because a win condition was met.
        /// </summary>
        private bool win;
        /// <summary>
        /// Target-point cells, filled in Awake and queried through IsBattleWinCell.
        /// </summary>
        private System.Collections.Generic.HashSet<Cell> winCells;
        private System.Collections.Generic.List<int> winPlayers; // 赢了的玩家编号
        private System.Collections.Generic.List<int> failPlayers; // 输了的玩家编号

        public bool BattleWin => win;

        private void OnDrawGizmosSelected()
        {
            // In the editor, marks each ReachTargetPoint target with a unit cube while the object
            // is selected.
            for (int i = 0, count = winConditions.Length; i < count; i++)
            {
                BattleWinCondition winCondition = winConditions[i];
                if (winCondition.type == BattleWinConditionType.ReachTargetPoint)
                {
                    Gizmos.DrawCube(winCondition.targetPoint, Vector3.one);
                }
            }
        }

        private void Awake()
        {
            winCells = new System.Collections.Generic.HashSet<Cell>(2);

            for (int i = 0, count = winConditions.Length; i < count; i++)
            {
                BattleWinCondition winCondition = winConditions[i];
                if (winCondition.type == BattleWinConditionType.ReachTargetPoint)
                {
                    // Every cell that ForeachRangeCell reports for the point with AreaConfig(0)
                    // and no filter is added; the set drops duplicates when two targets share a
                    // cell.
                    MonoSingleton<GameMain>.Instance.ForeachRangeCell(winCondition.targetPoint, new AreaConfig(0), null, c => winCells.Add(c));
                }
            }
        }

        public override void Init(CellGrid cellGrid)
        {
            // Must run before CheckCondition, which clears these lists and would hit null without
            // them.
            winPlayers = new System.Collections.Generic.List<int>(2);
            failPlayers = new System.Collections.Generic.List<int>(2);
        }

        public override GameResult CheckCondition(CellGrid cellGrid)
        {
            bool end = false;

            // All result state is reset, so every call reports only the current grid.
            win = false;
            winPlayers.Clear();
            failPlayers.Clear();

            for (int i = 0, winCount = winConditions.Length; i < winCount; i++)
            {
                // The first met win condition decides the result and the loop stops, so later
                // conditions keep their old CurrentCount for this call.
                if (winConditions[i].IsBattleWin(cellGrid, cellGrid.originalUnitAmount, cellGrid.currentUnitAmount))
                {
                    end = true;
                    win = true;
                    // Outcomes are always two-sided between the human and the AI player numbers.
                    winPlayers.Add(GameConst.HumanPlayerNumber);
                    failPlayers.Add(GameConst.AIPlayerNumber);
                    break;
                }
            }

            // Fail conditions are only tested when no win condition was met.
            if (!end)
            {
                for (int i = 0, failCount = failConditions.Length; i < failCount; i++)
                {
                    if (failConditions[i].IsBattleFail(cellGrid, cellGrid.originalUnitAmount, cellGrid.currentUnitAmount))
                    {
                        end = true;
                        winPlayers.Add(GameConst.AIPlayerNumber);
                        failPlayers.Add(GameConst.HumanPlayerNumber);
                        break;
                    }
                }
            }

            return new GameResult(end, winPlayers, failPlayers);
        }

        public override string ToString()
        {
            // conditionTextSB collects the whole text, while conditionConverterSB is reused and
            // cleared for each condition line.
            StringBuilder conditionTextSB = new StringBuilder();
            StringBuilder conditionConverterSB = new StringBuilder();

            conditionTextSB.Append(Lean.Localization.LeanLocalization.GetTranslationText("BattleWinTitle")).Append("\r\n");
            for (int i = 0, count = winConditions.Length; i < count; i++)
            {
                var winCondition = winConditions[i];

                // The key is "BattleWin_" plus the enum name; placeholders absent from a
                // translation are simply not replaced.
                conditionConverterSB.Append(Lean.Localization.LeanLocalization.GetTranslationText("BattleWin_" + winCondition.type));
                // StringBuilder.Replace edits the builder in place and returns it, so the
                // reassignment keeps the same instance.
                conditionConverterSB = conditionConverterSB.Replace("{TargetTurn}", winCondition.targetTurn.ToString());
                // CurrentCount is the value stored by the last IsBattleWin call on that element,
                // and 0 if it has never run.
                conditionConverterSB = conditionConverterSB.Replace("{CurrentCount}", winCondition.CurrentCount.ToString());
                conditionConverterSB = conditionConverterSB.Replace("{TargetCount}", winCondition.TargetCount.ToString());
                conditionConverterSB = conditionConverterSB.Replace("{UnitNames}", BattleUnitManager.GetBattleUnitsName("、", winCondition.targetUnitIDs));
                // Wraps the target-point wording in a rich-text color tag of the win-cell color,
                // as <color=#RRGGBBAA>.
                conditionConverterSB = conditionConverterSB.Replace("{TargetPointColorStart}", $"<color=#{ColorUtility.ToHtmlStringRGBA(MonoSingleton<GameColorDatabase>.Instance.battleWinTargetCell)}>");
                conditionConverterSB = conditionConverterSB.Replace("{TargetPointColorEnd}", "</color>");

                conditionTextSB.Append("-").Append(" ");
                conditionTextSB.Append(conditionConverterSB);
                conditionTextSB.Append("\r\n");

                conditionConverterSB.Clear();
            }

            // The win section always ends with a line break, so this title starts on its own line.
            conditionTextSB.Append(Lean.Localization.LeanLocalization.GetTranslationText("BattleFailTitle")).Append("\r\n");
            for (int i = 0, count = failConditions.Length; i < count; i++)
            {
                var failCondition = failConditions[i];

                conditionConverterSB.Append(Lean.Localization.LeanLocalization.GetTranslationText("BattleFail_" + failCondition.type.ToString()));
                conditionConverterSB = conditionConverterSB.Replace("{TargetTurn}", failCondition.targetTurn.ToString());
                conditionConverterSB = conditionConverterSB.Replace("{CurrentCount}", failCondition.CurrentCount.ToString());
                // For fail conditions the target count is the configured unitTargetCount, not the
                // ID count used by win conditions.
                conditionConverterSB = conditionConverterSB.Replace("{TargetCount}", failCondition.unitTargetCount.ToString());
                conditionConverterSB = conditionConverterSB.Replace("{UnitNames}", BattleUnitManager.GetBattleUnitsName("、", failCondition.targetUnitIDs));

                conditionTextSB.Append("-").Append(" ");
                conditionTextSB.Append(conditionConverterSB);

                // No break after the last fail line: one win and one fail condition give title,
                // item, title, item on four lines.
                if (i != count - 1)
                {
                    conditionTextSB.Append("\r\n");
                }

                conditionConverterSB.Clear();
            }

            return conditionTextSB.ToString();
        }

        public override bool IsBattleWinCell(Cell cell)
        {
            // Holds only the cells gathered in Awake, so it is false everywhere when there are no
            // ReachTargetPoint conditions.
            return winCells.Contains(cell);
        }
    }

    /// <summary>
    /// 失败条件
    /// </summary>
    [System.Serializable]
    public struct BattleFailCondition
    {
        public BattleFailConditionType type;
        public int targetTurn;
        public int unitTargetCount;
        public string[] targetUnitIDs;

        /// <summary>
        /// Progress stored by IsBattleFail; CheckCondition calls it on the array element itself, so
        /// the value stays in that element for ToString.
        /// </summary>
        private int currentCount;

        public int CurrentCount => currentCount;

        public bool IsBattleFail(CellGrid cellGrid, System.Collections.Generic.Dictionary<string, int> unitOriginalAmount, System.Collections.Generic.Dictionary<string, int> unitCurrentAmount)
        {
            bool isBattleFail = false;
            switch (type)
            {
                // Counts the human player's units that ForeachPlayerUnit visits; none left means
                // failure.
                case BattleFailConditionType.AllAlliesDied:
                    {
                        int liveUnitCount = 0;
                        cellGrid.ForeachPlayerUnit(MonoSingleton<GameMain>.Instance.HumanPlayer, u => liveUnitCount++);
                        isBattleFail = liveUnitCount == 0;
                    }
                    break;
                // Counts target IDs whose current amount differs from the original, skipping IDs
                // missing from either dictionary. Example: targets A, B and C, with A down from 3
                // to 2, B unchanged and C absent, give 1, a fail when unitTargetCount is 1 or
                // less.
                case BattleFailConditionType.KillUnitInTargets:
                    {
                        currentCount = 0;

                        for (int i = 0, count = targetUnitIDs.Length; i < count; i++)
                        {
                            var unitConfigName = targetUnitIDs[i];
                            int originalCount = 0, current = 0;
                            if (unitOriginalAmount.TryGetValue(unitConfigName, out originalCount) && unitCurrentAmount.TryGetValue(unitConfigName, out current))
                            {
                                if (originalCount != current)
                                {
                                    currentCount++;
                                }
                            }
                        }

                        // With unitTargetCount 0 this is met on the first check.
                        isBattleFail = currentCount >= unitTargetCount;
                    }
                    break;
                // Sums the losses over all target IDs: A from 3 to 1 and B from 2 to 2 give 2.
                case BattleFailConditionType.KillAmountUnitInTargets:
                    {
                        currentCount = 0;

                        for (int i = 0, count = targetUnitIDs.Length; i < count; i++)
                        {
                            var unitConfigName = targetUnitIDs[i];
                            int originalCount = 0, current = 0;
                            if (unitOriginalAmount.TryGetValue(unitConfigName, out originalCount) && unitCurrentAmount.TryGetValue(unitConfigName, out current))
                            {
                                currentCount += originalCount - current;
                            }
                        }

                        isBattleFail = currentCount >= unitTargetCount;
                    }
                    break;
                case BattleFailConditionType.FightExceedTargetTurn:
                    {
                        // Strictly greater, so with targetTurn 10 the fail comes on turn 11.
                        isBattleFail = cellGrid.CurrentTurn > targetTurn;
                    }
                    break;
                // Past targetTurn, fails if any target ID still has its full original amount; IDs
                // missing from either dictionary do not count.
                case BattleFailConditionType.TargetsSurvivalExceedTargetTurn:
                    {
                        isBattleFail = cellGrid.CurrentTurn > targetTurn;

                        if (isBattleFail)
                        {
                            isBattleFail = false;

                            for (int i = 0, count = targetUnitIDs.Length; i < count; i++)
                            {
                                var unitConfigName = targetUnitIDs[i];
                                int originalCount = 0, current = 0;
                                if (unitOriginalAmount.TryGetValue(unitConfigName, out originalCount) && unitCurrentAmount.TryGetValue(unitConfigName, out current))
                                {
                                    if (originalCount == current)
                                    {
                                        isBattleFail = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    break;
            }

            return isBattleFail;
        }
    }

    /// <summary>
    /// 胜利条件
    /// </summary>
    [System.Serializable]
    public struct BattleWinCondition
    {
        public BattleWinConditionType type;
        public int targetTurn;
        public string[] targetUnitIDs;
        public Vector3 targetPoint;

        private int currentCount;

        /// <summary>
        /// The count of listed IDs, so a null array throws here.
        /// </summary>
        public int TargetCount => targetUnitIDs.Length;
        public int CurrentCount => currentCount;

        public bool IsBattleWin(CellGrid cellGrid, System.Collections.Generic.Dictionary<string, int> unitOriginalAmount, System.Collections.Generic.Dictionary<string, int> unitCurrentAmount)
        {
            bool isBattleWin = false;
            switch (type)
            {
                // Counts the units ForeachEnemyUnits visits for the human player; none left means
                // a win.
                case BattleWinConditionType.AllEnemiesDied:
                    {
                        int liveUnitCount = 0;
                        cellGrid.ForeachEnemyUnits(MonoSingleton<GameMain>.Instance.HumanPlayer, u => liveUnitCount++);
                        isBattleWin = liveUnitCount == 0;
                    }
                    break;
                // Every target ID must have lost at least one unit, and an ID missing from either
                // dictionary never counts. With an empty ID list, 0 >= 0 and the condition is met
                // at once.
                case BattleWinConditionType.KillUnitInTargets:
                    {
                        currentCount = 0;

                        for (int i = 0; i < TargetCount; i++)
                        {
                            var unitConfigName = targetUnitIDs[i];
                            int originalCount = 0, current = 0;
                            if (unitOriginalAmount.TryGetValue(unitConfigName, out originalCount) && unitCurrentAmount.TryGetValue(unitConfigName, out current))
                            {
                                if (originalCount != current)
                                {
                                    currentCount++;
                                }
                            }
                        }

                        isBattleWin = currentCount >= TargetCount;
                    }
                    break;
                // Within targetTurn, any target ID still at its full original amount blocks the
                // win; the rest, including IDs missing from a dictionary, add to currentCount.
                // Example: turn 4 of 5, A from 2 to 0 and B from 1 to 1 give currentCount 1 and no
                // win.
                case BattleWinConditionType.KillTargetsWithinTargetTurn:
                    {
                        isBattleWin = cellGrid.CurrentTurn <= targetTurn;

                        if (isBattleWin)
                        {
                            currentCount = 0;

                            for (int i = 0; i < TargetCount; i++)
                            {
                                var unitConfigName = targetUnitIDs[i];
                                int originalCount = 0, current = 0;
                                if (unitOriginalAmount.TryGetValue(unitConfigName, out originalCount) && unitCurrentAmount.TryGetValue(unitConfigName, out current) && originalCount == current)
                                {
                                    isBattleWin = false;
                                }
                                else
                                {
                                    currentCount++;
                                }
                            }
                        }
                    }
                    break;
                // Past targetTurn, wins if the human player still has at least one unit.
                case BattleWinConditionType.SurvivalExceedTargetTurn:
                    {
                        isBattleWin = cellGrid.CurrentTurn > targetTurn;
                        if (isBattleWin)
                        {
                            int liveUnitCount = 0;

                            cellGrid.ForeachPlayerUnit(MonoSingleton<GameMain>.Instance.HumanPlayer, u => liveUnitCount++);

                            isBattleWin &= liveUnitCount > 0;
                        }
                    }
                    break;
                // Past targetTurn, wins if any target ID has a positive current amount; original
                // amounts are not read.
                case BattleWinConditionType.UnitInTargetsSurvivalExceedTargetTurn:
                    {
                        isBattleWin = cellGrid.CurrentTurn > targetTurn;
                        if (isBattleWin)
                        {
                            isBattleWin = false;

                            for (int i = 0; i < TargetCount; i++)
                            {
                                var unitConfigName = targetUnitIDs[i];
                                int current = 0;
                                if (unitCurrentAmount.TryGetValue(unitConfigName, out current) && current > 0)
                                {
                                    isBattleWin = true;
                                    break;
                                }
                            }
                        }
                    }
                    break;
                // Checked only on the human player's turn: wins when any living unit of the
                // current player stands on a cell that IsBattleWinCell reports.
                case BattleWinConditionType.ReachTargetPoint:
                    {
                        if (cellGrid.CurrentPlayerNumber == GameConst.HumanPlayerNumber)
                        {
                            var units = cellGrid.GetCurrentPlayerUnits();
                            for (int i = 0, unitCount = units.Count; i < unitCount; i++)
                            {
                                Unit unit = units[i];
                                if (unit == null || unit.IsDead) continue;

                                if (cellGrid.GameEndCondition.IsBattleWinCell(unit.Cell))
                                {
                                    isBattleWin = true;
                                    break;
                                }
                            }
                        }
                    }
                    break;
            }

            return isBattleWin;
        }
    }
}
