/*
 * Holds one battle's camera settings in the inspector. Apply pushes them to GameMain in this
 * order: movement bounds, start position, then enabling camera movement.
 */
using UnityEngine;

namespace BattleGame
{
    public class BattleCameraSetter : MonoBehaviour
    {
        public Vector3 startPos;                // 起始坐标.
        public Vector2 horizontalClamp;         // 水平坐标范围.
        public Vector2 verticalClamp;           // 垂直坐标范围.

        /// <summary>
        /// 相机参数装配.
        /// </summary>
        public void Apply()
        {
            MonoSingleton<GameMain>.Instance.SetCameraMoveClamp(horizontalClamp, verticalClamp);
            MonoSingleton<GameMain>.Instance.MoveCameraTo(startPos);
            MonoSingleton<GameMain>.Instance.SetCameraMoveState(true);
        }
    }
}
