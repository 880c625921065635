// Stand-in for the Unity engine, which is not rebuilt: Component, Behaviour, MonoBehaviour, ScriptableObject
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public T GetComponent<T>() => go.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => go.TryGetComponent(out component);
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>(false);
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        public bool enabled { get => enabledFlag; set => EngineLoop.SetEnabled(this, value); }
        public bool isActiveAndEnabled => enabledFlag && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enabledState;

        public Coroutine StartCoroutine(IEnumerator routine) => Coroutine.Start(this, routine, null);

        public Coroutine StartCoroutine(string methodName)
        {
            var m = EngineLoop.FindMethod(GetType(), methodName);
            return Coroutine.Start(this, (IEnumerator)m.Invoke(this, null), methodName);
        }

        public void StopCoroutine(string methodName) => Coroutine.Stop(c => c.owner == this && c.method == methodName);
        public void StopAllCoroutines() => Coroutine.Stop(c => c.owner == this);
        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only runs the constructor, unlike Unity, which also sends Awake and OnEnable to the new
        /// instance.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => (T)System.Activator.CreateInstance(typeof(T), true);
    }
}
