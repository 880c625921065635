/*
 * Holds inspector-set colors for orders, battlefield cells, unit states, battle numbers, HP bars
 * and dialogue, with lookups that pick one by order type, heap count or HP fraction.
 */
using UnityEngine;

namespace BattleGame
{
    public class GameColorDatabase : MonoSingleton<GameColorDatabase>
    {
        [Header("订单")]
        public Color normalOrderFrame;
        public Color largeOrderFrame;
        public Color SpecialOrderFrame;
        public Color normalOrderIcon;
        public Color largeOrderIcon;
        public Color SpecialOrderIcon;

        [Header("战场格子遮罩颜色")]
        public Color cellNormal;
        public Color cellReachable;
        public Color cellPath;
        public Color cellMouseHover;
        public Color cellSkill;
        public Color cellSkillAct;
        public Color cellHero;
        public Color cellSolider;
        public Color cellAuxiliary;
        [Tooltip("战斗胜利目标点")]
        public Color battleWinTargetCell;

        [Header("战斗单位状态颜色")]
        public Color playerUnitNormal;
        public Color enemyUnitNormal;
        public Color unitFriendly;
        public Color unitFinished;
        public Color unitSelected;
        public Color unitIsReachableEnemy;

        [Header("战斗数字颜色")]
        public Color unitRecoveryHP;
        public Color unitRecoveryTP;
        [Tooltip("单位被攻击时，伤害数字颜色")]
        public Color unitGetAttack;
        [Tooltip("单位编制减少时，弹出数字颜色")]
        public Color unitHeapLost;
        [Header("战斗单位血条颜色，数量最少三种")]
        public Color[] unitHPColors;
        public Color lowHPColor;
        public Color fullHPColor;

        [Header("技能相关")]
        public Color stateEffectRemainLife;

        [Header("对话系统")]
        public Color dialogerLostFocus;

        [Header("单位编制")]
        [Tooltip("单位编制数量为最大值时数字颜色")]
        public Color unitFullHeapStringColor;
        [Tooltip("单位编制数量不为最大值时数字颜色")]
        public Color unitNotFullHeapStringColor;
        [Tooltip("单位编制中虚单位的数字颜色")]
        public Color unitVirtualHeapStringColor;

        /// <summary>
        /// 获取当前类型订单框颜色
        /// </summary>
        public Color GetOrderFrameColor(OrderType type)
        {
            switch (type)
            {
                case OrderType.Normal:
                    return normalOrderFrame;
                case OrderType.Large:
                    return largeOrderFrame;
                case OrderType.Special:
                    return SpecialOrderFrame;
                default:
                    // Order types without a color of their own come back white.
                    return Color.white;
            }
        }

        /// <summary>
        /// 获取当前类型订单标志颜色
        /// </summary>
        public Color GetOrderIconColor(OrderType type)
        {
            switch (type)
            {
                case OrderType.Normal:
                    return normalOrderIcon;
                case OrderType.Large:
                    return largeOrderIcon;
                case OrderType.Special:
                    return SpecialOrderIcon;
                default:
                    return Color.white;
            }
        }

        /// <summary>
        /// 获取单位血条颜色
        /// </summary>
        public Color GetUnitHPColor(int unitHeapCount)
        {
            var length = unitHPColors.Length;
            // Colors cycle with the count: with three colors, counts 1, 2, 3 give indexes 0, 1, 2
            // and 4 wraps to 0; a count of 0 gives -1 and returns black, and an empty array makes
            // the modulo throw.
            var index = (unitHeapCount - 1) % length;
            if (index < 0 || index >= length)
            {
                return Color.black;
            }
            return unitHPColors[index];
        }

        /// <summary>
        /// 获取单位血条颜色
        /// </summary>
        public Color GetUnitHPColor(float hpProgress)
        {
            // Color.Lerp clamps the fraction, so values outside 0 to 1 give the low or full color.
            return Color.Lerp(lowHPColor, fullHPColor, hpProgress);
        }
    }
}
