// Stand-in for the Unity engine, which is not rebuilt: GameObject (components, active state, lookups)
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool isAsset;
        internal string scene = EngineLoop.buildingScene;

        public GameObject(string name)
        {
            objName = name;
            // Every object gets a RectTransform as component 0, where Unity gives a plain
            // Transform to objects not made for UI.
            components.Add(new RectTransform { go = this });
            EngineLoop.objects.Add(this);
        }

        public string tag { get; set; } = "Untagged";
        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => !isAsset && !destroyed && ChainActive;
        internal bool ChainActive => active && (transform.parentT == null || transform.parentT.go.ChainActive);

        public void SetActive(bool value) => EngineLoop.SetActive(this, value);
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType) => EngineLoop.AddComponent(this, componentType);

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t) return t;
            return default;
        }

        public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject g, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !g.ChainActive) return;
            foreach (var c in g.components) if (c is T t) list.Add(t);
            foreach (var child in g.transform.children) Collect(child.go, includeInactive, list);
        }

        /// <summary>
        /// Unity's Find also accepts a slash-separated path; here only the name is matched.
        /// </summary>
        public static GameObject Find(string name) => EngineLoop.objects.Find(g => g.activeInHierarchy && g.objName == name);
    }
}
