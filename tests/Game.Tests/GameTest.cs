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

        // The first battle's preparation: a soldier placed on the deploy cell (0,0), then the battle started.
        protected static readonly string[] Deploy = { "click Cell_0_0", "click BattlePrepareUnitSetterItem/actionBtn" };
        protected static readonly string[] Begin = { "click startBattleBtn", "click confirmBtn" };
        // The selected unit's first skill (its passive state is the first command button, skill 0 the second).
        protected static readonly string[] Attack = { "click battleCommandBtn/actionBtn", "click BattleCommandBtn/actionBtn#2" };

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
