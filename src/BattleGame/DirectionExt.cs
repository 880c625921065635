/*
 * Extension methods turning a Direction into a grid step and testing whether a vector points the
 * same way.
 */
using UnityEngine;

namespace BattleGame
{
    public static class DirectionExt
    {
        // 方向对应向量
        public static Vector2Int ToVector(this Direction direction)
        {
            switch (direction)
            {
                case Direction.Up:
                    return Vector2Int.up;
                case Direction.Down:
                    return Vector2Int.down;
                case Direction.Left:
                    return Vector2Int.left;
                case Direction.Right:
                    return Vector2Int.right;
                default:
                    // Any value other than the four directions gives a zero step.
                    return Vector2Int.zero;
            }
        }

        /// <summary>
        /// 方向是否相同，这里不做归一化
        /// </summary>
        public static bool IsSameDirection(this Direction direction, Vector2 otherDir)
        {
            // Only axis-aligned vectors can match: (0, 3) matches Up, (1, 1) matches nothing, and
            // (0, 0) matches no direction.
            if (otherDir.x == 0)
            {
                return (direction == Direction.Up && otherDir.y > 0) ||
                       (direction == Direction.Down && otherDir.y < 0);
            }
            else if (otherDir.y == 0)
            {
                return (direction == Direction.Left && otherDir.x < 0) ||
                       (direction == Direction.Right && otherDir.x > 0);
            }

            return false;
        }
    }
}
