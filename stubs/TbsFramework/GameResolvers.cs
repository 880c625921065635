// Replacement for TbsFramework, written from this project's calls
using System.Collections.Generic;
using TbsFramework.Cells;
using UnityEngine;

namespace TbsFramework.Grid.GameResolvers
{
    public abstract class GameEndCondition : MonoBehaviour
    {
        public virtual void Init(CellGrid cellGrid) { }
        public abstract GameResult CheckCondition(CellGrid cellGrid);
        public virtual bool IsBattleWinCell(Cell cell) => false;
    }

    // Copies the lists: the project's condition reuses and clears its own on every check.
    public class GameResult
    {
        public bool IsFinished { get; }
        public List<int> WinningPlayers { get; }
        public List<int> LoosingPlayers { get; }

        public GameResult(bool isFinished, List<int> winningPlayers, List<int> loosingPlayers)
        {
            IsFinished = isFinished;
            WinningPlayers = new List<int>(winningPlayers);
            LoosingPlayers = new List<int>(loosingPlayers);
        }
    }
}
