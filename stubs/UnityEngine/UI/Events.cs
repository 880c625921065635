// Stand-in for the Unity engine, which is not rebuilt: UnityEvent and UnityAction (runtime listeners only)
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // Listeners added at run time are not serialized, so an Instantiate clone starts with none, as in Unity.
    public abstract class UnityEventBase
    {
        List<Delegate> calls;
        protected List<Delegate> Calls => calls ??= new List<Delegate>();
        public void RemoveAllListeners() => calls?.Clear();
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Calls.Add(call);
        public void Invoke() { foreach (UnityAction c in Calls.ToArray()) c(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Calls.Add(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> c in Calls.ToArray()) c(arg0); }
    }
}
