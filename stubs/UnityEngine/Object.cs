// Stand-in for the Unity engine, which is not rebuilt: UnityEngine.Object (fake null, Instantiate, Destroy, Find)
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        internal string objName;

        public string name
        {
            get => this is Component c ? c.go.objName : objName;
            set { if (this is Component c) c.go.objName = value; else objName = value; }
        }

        static bool IsNull(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object x, Object y) => IsNull(x) ? IsNull(y) : !IsNull(y) && ReferenceEquals(x, y);
        public static bool operator !=(Object x, Object y) => !(x == y);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Cloner.Instantiate(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object =>
            Cloner.Instantiate(original, parent, instantiateInWorldSpace);

        public static void Destroy(Object obj) { if (!IsNull(obj)) EngineLoop.destroyQueue.Add(obj); }
        public static void DestroyImmediate(Object obj) => EngineLoop.DestroyNow(obj);

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var g in EngineLoop.objects.ToArray())
                if (g.activeInHierarchy) list.AddRange(g.components.OfType<T>());
            return list.ToArray();
        }
    }
}
