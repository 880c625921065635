// The start: builds the main game (or with "base" the older base-building scene, with "test" the debug screen) and reads commands from standard input.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BattleGame;
using Lean.Localization;
using UnityEngine;

namespace Host
{
    // The entry the tests use too: a fresh world per Start, one command per Run, its output returned.
    public static class GameHost
    {
        public static bool Finished => Commands.QuitTyped || EngineLoop.QuitRequested;

        public static void StartMain() => Start(MainScene.Build);

        public static void StartBase() => Start(BaseScene.Load);

        // The debug screen (TestUI) in place of the start menu.
        public static void StartTest()
        {
            StartMain();
            UIMain.Instance.LeaveUI(UIType.StartMenu);
            UIMain.Instance.EnterUI(UIType.TestUI);
            EngineLoop.Run(1f);
        }

        public static string Run(string commandLine)
        {
            var output = new StringWriter();
            Commands.Out = output;
            Commands.Execute(commandLine);
            foreach (var e in EngineLoop.Errors.Skip(reported)) output.WriteLine($"error: {e.GetType().Name}: {e.Message}");
            reported = EngineLoop.Errors.Count;
            return output.ToString();
        }

        // Errors of the game already printed; the first command also prints those of the start.
        static int reported;

        static void Start(Action build)
        {
            reported = 0;
            EngineLoop.Reset();
            ResetStatics();
            build();
            EngineLoop.Run(1f);
        }

        // Statics Unity would drop with the play session: singletons, the old layer's instances, static event subscribers.
        static void ResetStatics()
        {
            const BindingFlags Static = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            Commands.QuitTyped = false;
            SceneBuilder.Reset();
            foreach (var t in typeof(GameMain).Assembly.GetTypes())
                for (var b = t.BaseType; b != null; b = b.BaseType)
                    if (b.IsGenericType && b.GetGenericTypeDefinition() == typeof(MonoSingleton<>) && b.GetGenericArguments()[0] == t)
                        b.GetField("Instance").SetValue(null, null);
            GameManager.Instance = null;
            BaseManager.Instance = null;
            BaseUIManager.Instance = null;
            QuestManager.CurrentQuest = null;
            typeof(InformationIndicator).GetField("UnitInformation", Static).SetValue(null, null);
            typeof(LeanLocalization).GetField(nameof(LeanLocalization.OnLocalizationChanged), Static)?.SetValue(null, null);
        }
    }

    static class Program
    {
        static void Main(string[] args)
        {
            if (args.Length > 0 && args[0] == "base") GameHost.StartBase();
            else if (args.Length > 0 && args[0] == "test") GameHost.StartTest();
            else GameHost.StartMain();
            string line;
            while (!GameHost.Finished && (line = Console.ReadLine()) != null) Console.Write(GameHost.Run(line));
        }

        // A content file of data/: next to the program, else in the nearest folder above that has one.
        public static string ReadData(string file)
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                if (File.Exists(System.IO.Path.Combine(dir.FullName, "data", file))) return File.ReadAllText(System.IO.Path.Combine(dir.FullName, "data", file));
            throw new FileNotFoundException("data/" + file);
        }
    }
}
