// Stand-in for the Unity engine, which is not rebuilt: Time, driven by EngineLoop's fixed frame time
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime => EngineLoop.FrameTime;
        public static float unscaledDeltaTime => EngineLoop.FrameTime;
        public static float realtimeSinceStartup => (float)EngineLoop.time;
    }
}
