/*
 * Inspector test hook: setting moveCamera or applyLock sends one camera move or lock request to
 * GameMain on the next frame, then clears the flag so the request fires once.
 */
using UnityEngine;

namespace BattleGame
{
    public class BattleCameraTester : MonoBehaviour
    {
        public bool lockCamera;
        public Vector3 targetPos;
        public float moveDuration;
        public bool moveCamera;
        public bool applyLock;

        private void Update()
        {
            if (moveCamera)
            {
                MonoSingleton<GameMain>.Instance.MoveCameraTo(targetPos, moveDuration);

                moveCamera = false;
            }

            if (applyLock)
            {
                // lockCamera is negated because SetCameraMoveState takes whether the camera may
                // move.
                MonoSingleton<GameMain>.Instance.SetCameraMoveState(!lockCamera);

                applyLock = false;
            }
        }
    }
}
