// Stand-in for the Unity engine, which is not rebuilt: Instantiate (hierarchy clone with Unity's serialized-field rules) and serialized defaults
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    static class Cloner
    {
        static readonly Type[] core = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(GameObject) };
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static T Instantiate<T>(T original, Transform parent, bool worldSpace) where T : Object
        {
            var root = original as GameObject ?? (original as Component)?.go;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var clone = CloneTree(root, map);
            foreach (var pair in map.ToArray())
            {
                if (!(pair.Key is Component from)) continue;
                var to = (Component)pair.Value;
                CopyFields(from, to, map, 0);
                if (from is Behaviour b) ((Behaviour)to).enabledFlag = b.enabledFlag;
                if (from is Transform ft)
                {
                    var tt = (Transform)to;
                    tt.localPosition = ft.localPosition;
                    tt.localScale = ft.localScale;
                    tt.right = ft.right;
                }
            }
            var rt = clone.transform;
            if (parent != null)
            {
                rt.parentT = parent;
                parent.children.Add(rt);
                EngineLoop.SetScene(clone, parent.go.scene);
                if (parent.go.isAsset) EngineLoop.MarkAsset(clone);
            }
            if (worldSpace) rt.position = root.transform.position;
            clone.objName = root.objName + "(Clone)";
            if (clone.activeInHierarchy) EngineLoop.Activate(clone);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject g, Dictionary<Object, Object> map)
        {
            var n = new GameObject(g.objName) { active = g.active, tag = g.tag };
            map[g] = n;
            map[g.transform] = n.transform;
            foreach (var c in g.components)
            {
                if (c is Transform) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.go = n;
                n.components.Add(cc);
                map[c] = cc;
            }
            foreach (var child in g.transform.children)
            {
                var cn = CloneTree(child.go, map);
                cn.transform.parentT = n.transform;
                n.transform.children.Add(cn.transform);
            }
            return n;
        }

        // Fields Unity serializes: public or [SerializeField], not [NonSerialized]/static/readonly, of a serializable type.
        // Stand-in types (this assembly) keep their state in private fields, so all of theirs count.
        static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var r)) return r;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                if (core.Contains(t)) continue;
                bool stub = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || !Serializable(f.FieldType)) continue;
                    if (stub || f.IsPublic || f.CustomAttributes.Any(a => a.AttributeType.Name.StartsWith("SerializeField"))) list.Add(f);
                }
            }
            return fieldCache[type] = list.ToArray();
        }

        static bool Serializable(Type t)
        {
            // Any value type passes, so a field of a system struct such as DateTime, or of a
            // struct without [Serializable], is copied to the clone, though Unity does not
            // serialize it and leaves the clone's field as its constructor set it.
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)) return true;
            // Nested collections pass too, so an int[][] field or a List<int[]> is copied, while
            // Unity serializes neither.
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsClass && !t.IsAbstract && !t.IsGenericType && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t)
                && t.Assembly != typeof(object).Assembly;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in Fields(from.GetType())) f.SetValue(to, Copy(f.GetValue(from), map, depth));
        }

        static object Copy(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                // A null field stays null in the clone; Unity would give a null field of a
                // [Serializable] class a new instance with default fields.
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Array a:
                {
                    var n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), map, depth), i);
                    return n;
                }
                case IList l when v.GetType().IsGenericType:
                {
                    var n = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in l) n.Add(Copy(x, map, depth));
                    return n;
                }
            }
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || t.Assembly == typeof(Object).Assembly && t.IsValueType) return v;
            if (depth >= 10) return null;
            var copy = t.IsValueType ? v : Create(t);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }

        internal static object Create(Type t) =>
            t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        // Unity gives serialized strings "" and arrays/lists empty instead of null on a new component.
        internal static void FillDefaults(Component c)
        {
            foreach (var f in Fields(c.GetType()))
            {
                if (f.DeclaringType.Assembly == typeof(Object).Assembly || f.GetValue(c) != null) continue;
                var t = f.FieldType;
                if (t == typeof(string)) f.SetValue(c, "");
                else if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(t));
            }
        }
    }
}
