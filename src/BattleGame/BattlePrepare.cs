/*
 * Marks the battle's preparation cells on the grid and remembers which unit type each configured
 * cell is reserved for. Init fills the cell-to-type map from cellConfigs, marks the Hero, Solider
 * and Auxiliary cells, then puts the grid into the battle-prepare state. TryGetCellType and
 * RecoveryCellState read that map, so Init must run before either of them. OnStartBattle removes
 * the marks from the configured cells when the battle begins.
 */
using System.Collections.Generic;
using TbsFramework.Cells;
using TbsFramework.Grid;
using TbsFramework.Grid.GridStates;
using TbsFramework.Units;
using TMPro;
using UnityEngine;

namespace BattleGame
{
    public class BattlePrepare : MonoBehaviour
    {
        [Tooltip("是否使用辅助单位")]
        public bool useAuxiliary;
        public BattlePrepareCellConfig[] cellConfigs;

        /// <summary>
        /// Built by Init and null until then, so TryGetCellType or RecoveryCellState called earlier
        /// throws. It holds one entry per distinct cell.
        /// </summary>
        Dictionary<BattleCell, BattleUnitType> cellInfos;

        private void OnDrawGizmosSelected()
        {
            // Draws a half-unit sphere at each configured target cell in the editor while the
            // object is selected.
            for (int i = 0, length = cellConfigs.Length; i < length; i++)
            {
                Gizmos.DrawSphere(cellConfigs[i].target.transform.position, 0.5f);
            }
        }

        public void Init(CellGrid cellGrid)
        {
            int length = cellConfigs.Length;
            cellInfos = new Dictionary<BattleCell, BattleUnitType>(length);
            for (int i = 0; i < length; i++)
            {
                BattleCell cell = cellConfigs[i].target;
                BattleUnitType unitType = cellConfigs[i].unitType;
                // Uses indexer assignment rather than Add, so a cell listed twice keeps the type
                // of its last config instead of throwing, while the marking below still runs for
                // both entries.
                cellInfos[cell] = unitType;
                // Leader and Summoned cells get no area mark; only Hero, Solider and Auxiliary
                // cells are marked.
                switch (cellConfigs[i].unitType)
                {
                    case BattleUnitType.Leader:
                        break;
                    case BattleUnitType.Summoned:
                        break;
                    case BattleUnitType.Hero:
                        cell.MarkAsHearoArea();
                        break;
                    case BattleUnitType.Solider:
                        cell.MarkAsSoliderArea();
                        break;
                    case BattleUnitType.Auxiliary:
                        cell.MarkAsAuxiliaryArea();
                        break;
                    default:
                        break;
                }
            }

            // Set only after every cell is marked, so the grid enters the preparation state with
            // all areas already visible.
            cellGrid.CellGridState = new CellGridStateOnBattlePrepare(cellGrid);
        }

        public void OnStartBattle()
        {
            // Unmarks every configured cell, including Leader and Summoned cells that never had a
            // mark.
            for (int i = 0, length = cellConfigs.Length; i < length; i++)
            {
                cellConfigs[i].target.UnMark();
            }
        }

        public bool TryGetCellType(BattleCell cell, out BattleUnitType type)
        {
            return cellInfos.TryGetValue(cell, out type);
        }

        /// <summary>
        /// Resets a configured cell to the mark Init gave it. Cells that are not in the map are
        /// left as they are.
        /// </summary>
        public void RecoveryCellState(BattleCell cell)
        {
            BattleUnitType type;
            if (cellInfos.TryGetValue(cell, out type))
            {
                // The cell is unmarked before it is re-marked, so Leader and Summoned cells end up
                // with no mark at all.
                cell.UnMark();
                switch (type)
                {
                    case BattleUnitType.Leader:
                        break;
                    case BattleUnitType.Summoned:
                        break;
                    case BattleUnitType.Hero:
                        cell.MarkAsHearoArea();
                        break;
                    case BattleUnitType.Solider:
                        cell.MarkAsSoliderArea();
                        break;
                    case BattleUnitType.Auxiliary:
                        cell.MarkAsAuxiliaryArea();
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
