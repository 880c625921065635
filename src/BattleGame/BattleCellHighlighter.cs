/*
 * Cell highlighter that paints one configured sprite with the color its highlighterType maps to in
 * the shared GameColorDatabase.
 */
using TbsFramework.Cells;
using TbsFramework.Cells.Highlighters;
using UnityEngine;

namespace BattleGame
{
    /// <summary>
    /// 用于自定义单位网格染色
    /// </summary>
    public class BattleCellHighlighter : CellHighlighter
    {
        public SpriteRenderer cellSpriter;
        public BattleCellHighlighterType highlighterType;

        private GameColorDatabase colorDatabase;

        /// <summary>
        /// 高亮染色
        /// </summary>
        /// <param name="cell">单位网格</param>
        public override void Apply(Cell cell)
        {
            // The database is cached after the first call, and the lookup repeats only while the
            // field is null.
            if (colorDatabase == null)
            {
                colorDatabase = MonoSingleton<GameColorDatabase>.Instance;
            }

            // The cell argument is not used: the target is always cellSpriter, so each highlighter
            // instance colors one sprite. Enum values not listed here fall back to white.
            cellSpriter.color = highlighterType switch
            {
                BattleCellHighlighterType.None => colorDatabase.cellNormal,
                BattleCellHighlighterType.Reachable => colorDatabase.cellReachable,
                BattleCellHighlighterType.Path => colorDatabase.cellPath,
                BattleCellHighlighterType.MouseHover => colorDatabase.cellMouseHover,
                BattleCellHighlighterType.Skill => colorDatabase.cellSkill,
                BattleCellHighlighterType.SkillAct => colorDatabase.cellSkillAct,
                BattleCellHighlighterType.Hero => colorDatabase.cellHero,
                BattleCellHighlighterType.Solider => colorDatabase.cellSolider,
                BattleCellHighlighterType.Auxiliary => colorDatabase.cellAuxiliary,
                _ => Color.white,
            };
        }

        void OnValidate()
        {
        }
    }
}
