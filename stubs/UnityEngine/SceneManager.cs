// Stand-in for the Unity engine, which is not rebuilt: scene loading (scenes are builders registered by the host) and AsyncOperation
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal string scene;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;

        internal static readonly List<AsyncOperation> loading = new List<AsyncOperation>();

        internal static void Process()
        {
            foreach (var op in loading.ToArray())
            {
                if (op.progress < 0.9f) op.progress = Math.Min(0.9f, op.progress + 0.45f);
                else if (op.allowSceneActivation)
                {
                    loading.Remove(op);
                    EngineLoop.BuildScene(op.scene);
                    op.progress = 1f;
                    op.isDone = true;
                }
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Additive }

    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!EngineLoop.sceneBuilders.ContainsKey(sceneName))
                EngineLoop.Report(new ArgumentException($"Scene '{sceneName}' is not registered"));
            var op = new AsyncOperation { scene = sceneName };
            AsyncOperation.loading.Add(op);
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            foreach (var g in EngineLoop.objects.ToArray())
                if (g.scene == sceneName && g.transform.parentT == null) EngineLoop.DestroyNow(g);
            return new AsyncOperation { scene = sceneName, progress = 1f, isDone = true };
        }
    }
}
