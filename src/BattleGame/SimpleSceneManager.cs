/*
 * Loads and unloads scenes additively with coroutines, reporting progress from 0 to 1 and then
 * running completion callbacks. LoadScenesWithAnim chains the steps through UIMain. A mask
 * animation's first action shows the loader at 0. Scene removal then runs without waiting, and
 * loading follows with its progress fed to the loader. A second mask animation's first action
 * hides the loader and runs onLoadComplete. Callbacks are kept in fields, so overlapping calls of
 * the same kind share whichever callback was stored last.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BattleGame
{
    public class SimpleSceneManager : MonoSingleton<SimpleSceneManager>
    {
        public float minLoadingDuration = 1;
        public float waitOnLoadCompleted = 0.75f;

        /// <summary>
        /// Built once in Awake from waitOnLoadCompleted, so editing that field later does not
        /// change the wait.
        /// </summary>
        WaitForSeconds waitOnLoadCompletedWFS;

        private Action<float> onLoading;
        private Action onLoadComplete;
        private Action onRemoveComplete;
        public override void Awake()
        {
            base.Awake();
            waitOnLoadCompletedWFS = new WaitForSeconds(waitOnLoadCompleted);
        }
        public void LoadScenesWithAnim(string[] loadScenes, string[] removeScenes, Action onMaskFadeIn, Action onLoadComplete)
        {
            // The first action passed to PlayMaskAnim resets and shows the loader; the second
            // starts the remove-then-load chain.
            UIMain.Instance.PlayMaskAnim(() =>
            {
                UIMain.Instance.UpdateSceneLoader(0);
                UIMain.Instance.SetSceneLoadingState(true);
                onMaskFadeIn?.Invoke();
            }, () =>
            {
                // With waitComplete false, the unloads start and removal's callback runs at once,
                // so loading begins while old scenes may still be unloading.
                RemoveScenes(() =>
                {
                    Action<float> onLoading = (progress) =>
                    {
                        UIMain.Instance.UpdateSceneLoader(progress);
                    };
                    LoadScenes(onLoading, () =>
                    {
                        UIMain.Instance.PlayMaskAnim(() =>
                        {
                            UIMain.Instance.SetSceneLoadingState(false);
                            onLoadComplete?.Invoke();
                        }, null, 0, 0.25f, 0.25f);
                    }, loadScenes);
                }, false, removeScenes);
            }, 0, 0.25f, 0.25f);
        }
        public void RemoveScenes(Action onRemoveComplete, bool waitComplete, params string[] sceneNames)
        {
            // Stored in a field that RemoveScenesIE reads at its end; a second call before then
            // replaces it.
            this.onRemoveComplete = onRemoveComplete;
            StartCoroutine(RemoveScenesIE(waitComplete, sceneNames));
        }

        private IEnumerator RemoveScenesIE(bool waitComplete, string[] sceneNames)
        {
            if (sceneNames != null)
            {
                int sceneCount = sceneNames.Length;
                AsyncOperation[] removeAsyncs = new AsyncOperation[sceneCount];
                for (int i = 0; i < sceneCount; i++)
                {
                    removeAsyncs[i] = SceneManager.UnloadSceneAsync(sceneNames[i]);
                }
                // Without waiting, onRemoveComplete runs synchronously inside StartCoroutine,
                // before any unload finishes. Null sceneNames also calls back at once.
                if (waitComplete)
                {
                    for (int i = 0; i < sceneCount; i++)
                    {
                        while (!removeAsyncs[i].isDone)
                        {
                            yield return null;
                        }
                    }
                }
            }
            onRemoveComplete?.Invoke();
        }

        public void LoadScenes(Action<float> onLoading, Action onLoadComplete, params string[] loadSceneNames)
        {
            this.onLoading = onLoading;
            this.onLoadComplete = onLoadComplete;
            StartCoroutine(LoadScenesIE(loadSceneNames));
        }

        private IEnumerator LoadScenesIE(string[] sceneNames)
        {
            float duration = 0;
            if (sceneNames != null)
            {
                int sceneCount = sceneNames.Length;
                AsyncOperation[] loadAsyncs = new AsyncOperation[sceneCount];
                for (int i = 0; i < sceneCount; i++)
                {
                    loadAsyncs[i] = SceneManager.LoadSceneAsync(sceneNames[i], LoadSceneMode.Additive);
                    // Holding activation keeps each load's progress at or below 0.9. Every scene
                    // is therefore counted as done at 0.9, and all of them are activated together
                    // afterward.
                    loadAsyncs[i].allowSceneActivation = false;
                }
                float currentProgress = 0;
                for (int i = 0; i < sceneCount; i++)
                {
                    while (loadAsyncs[i].progress < 0.9f)
                    {
                        // Duration sums scaled Time.deltaTime over frames spent in these loops, so
                        // a timeScale of 0 keeps the minimum-duration padding from ending.
                        duration += Time.deltaTime;
                        // Each scene owns a 0.9 slice. With two scenes and the second at 0.45,
                        // currentProgress is 1.35 and the reported value is 0.675.
                        currentProgress = i * 0.9f + loadAsyncs[i].progress;
                        onLoading?.Invoke(currentProgress / sceneCount);
                        yield return null;
                    }
                    // Scenes are awaited in order, so a later scene that finished early is only
                    // recorded when the loop reaches it.
                    currentProgress = (i + 1) * 0.9f;
                    onLoading?.Invoke(currentProgress / sceneCount);
                }
                // Pads the last 0.1 over the remaining time. With minLoadingDuration 1 and loading
                // done after 0.4 s, reports climb from about 0.94 to 1. If loading already took
                // longer, the loop is skipped and the report jumps from 0.9 to 1.
                while (duration < minLoadingDuration)
                {
                    duration += Time.deltaTime;
                    onLoading?.Invoke(duration / minLoadingDuration * 0.1f + currentProgress / sceneCount);
                    yield return null;
                }
                onLoading?.Invoke(1);
                for (int i = 0; i < sceneCount; i++)
                {
                    loadAsyncs[i].allowSceneActivation = true;
                }
            }
            else
            {
                // With no scenes, progress is a plain ramp from 0 to 1 over minLoadingDuration.
                while (duration < minLoadingDuration)
                {
                    duration += Time.deltaTime;
                    onLoading?.Invoke(Mathf.Clamp01(duration / minLoadingDuration));
                    yield return null;
                }
            }
            // The fixed wait runs after activation is allowed and before onLoadComplete.
            yield return waitOnLoadCompletedWFS;
            onLoadComplete?.Invoke();
        }
    }
}
