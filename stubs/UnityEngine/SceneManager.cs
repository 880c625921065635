// Stand-in for the Unity engine, which is not rebuilt: scene loading (scenes are builders registered by the host), the active scene and AsyncOperation
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal string scene;
        internal bool single;   // LoadScene: every object goes first, and the scene becomes the active one
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;

        internal static readonly List<AsyncOperation> loading = new List<AsyncOperation>();

        internal static void Process()
        {
            foreach (var op in loading.ToArray())
            {
                // Progress rises 0.45 a call, so an async load reaches 0.9 after two frames and
                // finishes on the third if activation is allowed; Unity's pace follows the real
                // loading.
                if (op.progress < 0.9f) op.progress = Math.Min(0.9f, op.progress + 0.45f);
                else if (op.allowSceneActivation)
                {
                    loading.Remove(op);
                    if (op.single)
                    {
                        foreach (var g in EngineLoop.objects.ToArray()) if (g.transform.parentT == null) EngineLoop.DestroyNow(g);
                        EngineLoop.activeScene = op.scene;
                    }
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

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = EngineLoop.activeScene };

        // As in Unity, the load completes at the next frame.
        public static void LoadScene(string sceneName)
        {
            var op = LoadSceneAsync(sceneName, LoadSceneMode.Additive);
            op.single = true;
            op.progress = 0.9f;
        }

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
            // Unloading is done before this returns; Unity finishes it over later frames.
            return new AsyncOperation { scene = sceneName, progress = 1f, isDone = true };
        }
    }
}
