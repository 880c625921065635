/*
 * Small random and rounding helpers built on UnityEngine.Random and Mathf.
 */
using UnityEngine;

namespace BattleGame
{
    public static class GameMath
    {
        /// <summary>
        /// 随机 -1 或 1，均等出现
        /// </summary>
        public static int RandomSign()
        {
            // Range(0, 2) gives 0 or 1; doubling and subtracting 1 maps them to -1 or 1.
            return (UnityEngine.Random.Range(0, 2) << 1) - 1;
        }

        /// <summary>
        /// 获取指定范围内随机浮点值
        /// </summary>
        public static float GetRandomValue(Vector2 range)
        {
            return UnityEngine.Random.Range(range.x, range.y);
        }

        /// <summary>
        /// 指定小数点保留位数
        /// </summary>
        public static float KeepDecimalPlaces(this float target, int count)
        {
            float widen = Mathf.Pow(10, count);
            // 3.14159 with 2 places becomes 314.159, rounds to 314 and divides back to 3.14; 0.125
            // gives 12.5, which Mathf.RoundToInt rounds to even, so 0.12.
            return Mathf.RoundToInt(target * widen) / widen;
        }
    }
}
