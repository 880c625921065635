// Stand-in for the Unity engine, which is not rebuilt: JsonUtility, following Unity's field rules
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    // Serialized: public or [SerializeField] instance fields (base class first), not readonly or [NonSerialized],
    // of types int/long/float/bool/string/enum (as its number), [Serializable] project classes and
    // structs, and arrays or List<T> of those. Properties, dictionaries, DateTime and other system types are skipped.
    public static class JsonUtility
    {
        public static string ToJson(object obj, bool prettyPrint)
        {
            var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                Write(w, obj, obj.GetType());
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        // Like Unity, a new object is made with its default constructor (uninitialized if it has none), then the JSON fields are written into it.
        public static T FromJson<T>(string json) => (T)Read(JsonNode.Parse(json), typeof(T), null);

        // Fields missing from the JSON keep their values.
        public static void FromJsonOverwrite(string json, object objectToOverwrite) => Overwrite(JsonNode.Parse(json).AsObject(), objectToOverwrite);

        static IEnumerable<FieldInfo> Fields(Type t)
        {
            var chain = new List<Type>();
            for (; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
            return chain.SelectMany(c => c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly
                    && !f.IsDefined(typeof(NonSerializedAttribute)) && Supported(f.FieldType, true));
        }

        static Type Element(Type t) => t.IsArray ? t.GetElementType()
            : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        static bool Supported(Type t, bool listOk) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string)
            || (Element(t) is Type e ? listOk && (!t.IsArray || t.GetArrayRank() == 1) && Supported(e, false)
                : !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute)) && t.Assembly != typeof(object).Assembly);

        static void Write(Utf8JsonWriter w, object v, Type t)
        {
            if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (t == typeof(float)) w.WriteNumberValue((float)v);
            else if (t.IsPrimitive || t.IsEnum) w.WriteNumberValue(Convert.ToInt64(v));
            else if (Element(t) is Type e)
            {
                w.WriteStartArray();
                if (v != null) foreach (var x in (IList)v) Write(w, x, e);
                w.WriteEndArray();
            }
            else
            {
                v ??= RuntimeHelpers.GetUninitializedObject(t);   // Unity writes a null class as one with default fields
                w.WriteStartObject();
                foreach (var f in Fields(t)) { w.WritePropertyName(f.Name); Write(w, f.GetValue(v), f.FieldType); }
                w.WriteEndObject();
            }
        }

        static object Read(JsonNode n, Type t, object old)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return n.Deserialize(t);
            if (Element(t) is Type e)
            {
                var a = n.AsArray();
                var arr = Array.CreateInstance(e, a.Count);
                for (int i = 0; i < a.Count; i++) arr.SetValue(Read(a[i], e, null), i);
                return t.IsArray ? arr : Activator.CreateInstance(t, arr);
            }
            var o = old ?? Cloner.Create(t);
            Overwrite(n.AsObject(), o);
            return o;
        }

        static void Overwrite(JsonObject j, object o)
        {
            foreach (var f in Fields(o.GetType()))
                if (j.TryGetPropertyValue(f.Name, out var v) && v != null) f.SetValue(o, Read(v, f.FieldType, f.GetValue(o)));
        }
    }
}
