/*
 * Colours a unit's sprite from the highlighter type set in the inspector, using colours from the
 * shared colour database.
 */
using TbsFramework.Units;
using TbsFramework.Units.Highlighters;
using TbsFramework.Players;
using TbsFramework.Cells;
using UnityEngine;

namespace BattleGame
{
    public class BattleUnitHighlighter : UnitHighlighter
    {
        public SpriteRenderer unitSR;
        public BattleUnitHighlighterType highlighterType;
        private GameColorDatabase colorDatabase;
        /// <summary>
        /// Type None picks the player or enemy colour from the unit's owner and needs a BattleUnit;
        /// any type not listed gives white.
        /// </summary>
        public override void Apply(Unit unit, Unit otherUnit)
        {
            if (colorDatabase == null) { colorDatabase = MonoSingleton<GameColorDatabase>.Instance; }
            unitSR.color = highlighterType switch
            {
                BattleUnitHighlighterType.None => (unit as BattleUnit).IsHumanPlayerUnit ? colorDatabase.playerUnitNormal : colorDatabase.enemyUnitNormal,
                BattleUnitHighlighterType.Friendly => colorDatabase.unitFriendly,
                BattleUnitHighlighterType.Finished => colorDatabase.unitFinished,
                BattleUnitHighlighterType.Selected => colorDatabase.unitSelected,
                BattleUnitHighlighterType.IsReachableEnemy => colorDatabase.unitIsReachableEnemy,
                _ => Color.white,
            };
        }
    }
}
