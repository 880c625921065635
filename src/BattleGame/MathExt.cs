/*
 * Random picks between a vector's x and y, as extension methods on Vector2Int and Vector2.
 */
using System;
using UnityEngine;

namespace BattleGame
{
    public static class MathExt
    {
        /// <summary>
        /// 获取 vector2 构成的随机整数值
        /// </summary>
        public static int GetRandomValueBetweenXY(this Vector2Int vector2)
        {
            // The integer Range excludes y, so (1, 4) yields 1, 2 or 3.
            return UnityEngine.Random.Range(vector2.x, vector2.y);
        }

        /// <summary>
        /// 获取 vector2 构成的随机浮点值
        /// </summary>
        public static float GetRandomValueBetweenXY(this Vector2 vector2)
        {
            // The float Range includes both ends.
            return UnityEngine.Random.Range(vector2.x, vector2.y);
        }
    }
}
