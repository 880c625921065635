// Stand-in for the Unity engine, which is not rebuilt: Screen, Resolution, QualitySettings (state the host may set)
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static Resolution[] resolutions { get; set; } =
            { R(1280, 720), R(1280, 800), R(1440, 900), R(1600, 900), R(1680, 1050), R(1920, 1080), R(1920, 1200) };

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // The new size shows at once here; Unity applies it only when the frame ends.
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        static Resolution R(int w, int h) => new Resolution { width = w, height = h };
    }

    public struct Resolution
    {
        public int width, height;
    }

    public static class QualitySettings
    {
        static int level;

        public static void SetQualityLevel(int index) => level = index;
        public static int GetQualityLevel() => level;
    }
}
