// Stand-in for the Unity engine, which is not rebuilt: Application (data folder, quit request)
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static bool isPlaying => true;

        public static string persistentDataPath
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".battlegame");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static void Quit() => EngineLoop.QuitRequested = true;
    }
}
