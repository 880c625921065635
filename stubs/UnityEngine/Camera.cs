// Stand-in for the Unity engine, which is not rebuilt: Camera (main camera by tag, orthographic screen mapping)
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;

        public static Camera main
        {
            get
            {
                foreach (var g in EngineLoop.objects.ToArray())
                    if (g.activeInHierarchy && g.tag == "MainCamera" && g.GetComponent<Camera>() is Camera c && c.enabled) return c;
                return null;
            }
        }

        // orthographic: the camera position maps to the screen centre, orthographicSize world units to half the screen height
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var p = transform.position;
            float k = Screen.height / (2f * orthographicSize);
            return new Vector3((position.x - p.x) * k + Screen.width / 2f, (position.y - p.y) * k + Screen.height / 2f, position.z - p.z);
        }
    }
}
