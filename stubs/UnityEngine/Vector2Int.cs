// Stand-in for the Unity engine, which is not rebuilt: Vector2Int
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Vector2Int
    {
        /// <summary>
        /// Unlike Unity, this struct defines no == operator and no arithmetic.
        /// </summary>
        public int x, y;

        public Vector2Int(int x, int y) { this.x = x; this.y = y; }

        public static Vector2Int zero => new Vector2Int(0, 0);
        public static Vector2Int up => new Vector2Int(0, 1);
        public static Vector2Int down => new Vector2Int(0, -1);
        public static Vector2Int left => new Vector2Int(-1, 0);
        public static Vector2Int right => new Vector2Int(1, 0);
    }
}
