// Stand-in for Lean Pool, which no registry serves: spawn reuses a despawned clone of the prefab or instantiates one.
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Pool
{
    public static class LeanPool
    {
        static readonly Dictionary<GameObject, List<GameObject>> idle = new Dictionary<GameObject, List<GameObject>>();
        static readonly Dictionary<GameObject, GameObject> prefabOf = new Dictionary<GameObject, GameObject>();
        static readonly List<(GameObject go, float time)> pending = new List<(GameObject, float)>();

        static LeanPool()
        {
            EngineLoop.OnFrame += Tick;
            EngineLoop.OnReset += () => { idle.Clear(); prefabOf.Clear(); pending.Clear(); };
        }

        public static T Spawn<T>(T prefab, Transform parent = null, bool worldPositionStays = false) where T : Component
        {
            if (idle.TryGetValue(prefab.gameObject, out var list))
            {
                list.RemoveAll(g => g == null);
                if (list.Count > 0)
                {
                    var go = list[list.Count - 1];
                    list.RemoveAt(list.Count - 1);
                    go.transform.SetParent(parent, worldPositionStays);
                    go.SetActive(true);
                    return go.GetComponent<T>();
                }
            }
            var clone = Object.Instantiate(prefab, parent, worldPositionStays);
            prefabOf[clone.gameObject] = prefab.gameObject;
            return clone;
        }

        // Deactivates the clone now (OnDisable runs) or after the delay, and keeps it for reuse.
        public static void Despawn(Component clone, float delay = 0)
        {
            if (delay > 0) pending.Add((clone.gameObject, delay));
            else Despawn(clone.gameObject);
        }

        static void Despawn(GameObject go)
        {
            if (go == null || !prefabOf.TryGetValue(go, out var prefab)) return;
            if (!idle.TryGetValue(prefab, out var list)) idle[prefab] = list = new List<GameObject>();
            if (list.Contains(go)) return;
            // This stub only deactivates the clone: it keeps its parent and gets no despawn
            // notification, whereas Lean Pool also moves it under its pool object and can notify
            // IPoolable components.
            go.SetActive(false);
            list.Add(go);
        }

        static void Tick()
        {
            var due = new List<GameObject>();
            for (int i = pending.Count - 1; i >= 0; i--)
            {
                var (go, time) = pending[i];
                if (time - Time.deltaTime > 1e-5f) pending[i] = (go, time - Time.deltaTime);
                else { due.Insert(0, go); pending.RemoveAt(i); }
            }
            foreach (var go in due) Despawn(go);
        }
    }
}
