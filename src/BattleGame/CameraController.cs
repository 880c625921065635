using UnityEngine;

namespace BattleGame
{
    // 主相机控制：玩家用方向键/WASD 平移相机，位置限制在棋盘范围内（扣除半个视野）
    // enabled 为 false 时不响应玩家输入
    public class CameraController : MonoBehaviour
    {
        private const string HorizontalAxis = "Horizontal";
        private const string VerticalAxis = "Vertical";

        public Camera cameraRef;
        public float moveSpeed = 10;
        public Vector2 horizontalClamp; //相机中心 x 范围(min, max)，视野边缘不超出
        public Vector2 verticalClamp;   //相机中心 y 范围(min, max)

        private float aspect;
        // 扣除半个视野后，相机中心实际可达的范围
        private Vector2 horizontalEdge;
        private Vector2 verticalEdge;

        private void Awake()
        {
            aspect = (float)Screen.width / Screen.height;
        }

        private void Update()
        {
            // Panned by the default axes (arrow keys / WASD) and held inside the edges every frame,
            // so a zoom or a new range takes effect at once.
            Vector3 move = new Vector3(Input.GetAxis(HorizontalAxis), Input.GetAxis(VerticalAxis), 0);
            transform.position = GetClampPosition(transform.position + move * moveSpeed * Time.deltaTime);
        }

        // 分辨率或正交大小改变后，重算视野边缘
        public void OnResolutionChange(Vector2 newSize)
        {
            aspect = newSize.x / newSize.y;
            OnEdgeChange();
        }

        // 范围改变后，重算视野边缘
        public void OnEdgeChange()
        {
            float halfHeight = cameraRef.orthographicSize;
            horizontalEdge = ShrinkEdge(horizontalClamp, halfHeight * aspect);
            verticalEdge = ShrinkEdge(verticalClamp, halfHeight);
        }

        public Vector3 GetClampPosition(Vector3 pos)
        {
            return new Vector3(Mathf.Clamp(pos.x, horizontalEdge.x, horizontalEdge.y),
                Mathf.Clamp(pos.y, verticalEdge.x, verticalEdge.y), pos.z);
        }

        private static Vector2 ShrinkEdge(Vector2 clamp, float halfView)
        {
            float min = clamp.x + halfView, max = clamp.y - halfView;
            // A view wider than the range keeps the camera at the range's centre.
            if (min > max)
            {
                min = max = (clamp.x + clamp.y) * 0.5f;
            }
            return new Vector2(min, max);
        }
    }
}
