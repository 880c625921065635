using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    // Each test gets its own save folder and a freshly built scene, driven by the host's typed commands.
    public abstract class GameTest : IDisposable
    {
        protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

        protected GameTest()
        {
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
        }

        // Runs the commands in order and returns all they printed.
        protected static string Run(params string[] commands) => string.Concat(commands.Select(GameHost.Run));

        // The game's own exceptions that the engine caught since the scene was built.
        protected static void NoErrors() => Assert.Empty(EngineLoop.Errors);

        public void Dispose()
        {
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }
    }
}
