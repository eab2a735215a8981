// Stand-in for the Unity engine: serialized-field rules used by Instantiate, AddComponent and the Resources loader.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Serializer
    {
        static readonly Assembly engine = typeof(Object).Assembly;
        static readonly object skip = new object();
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static bool IsEngine(Type t) => t.Assembly == engine;

        internal static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t) || t == typeof(AnimationCurve)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            bool marked = t.IsDefined(typeof(SerializableAttribute), false);
            return t.IsValueType ? IsEngine(t) || marked : marked && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t);
        }

        // Fields written by serialization: any field an engine type declares (unless [NonSerialized]); a script's public or [SerializeField] ones
        // (interface-typed ones too, as FullInspector serializes them).
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                    if (!f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && !f.IsLiteral &&
                        (IsEngine(t) || (f.IsPublic || f.IsDefined(typeof(SerializeField))) && (IsSerializable(f.FieldType) || f.FieldType.IsInterface)))
                        yield return f;
        }

        internal static object New(Type t)
        {
            if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null)
                return Activator.CreateInstance(t, true);
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        // As Unity's serializer does: a script's null string, array, list or serializable class field gets an empty value.
        internal static void InitDefaults(object obj, int depth)
        {
            foreach (var f in SerializedFields(obj.GetType()))
            {
                if (IsEngine(f.DeclaringType) || f.GetValue(obj) != null) continue;
                var t = f.FieldType;
                if (t == typeof(string)) f.SetValue(obj, "");
                else if (t.IsArray) f.SetValue(obj, Array.CreateInstance(t.GetElementType(), 0));
                else if (!typeof(Object).IsAssignableFrom(t) && !t.IsAbstract && depth < 7)
                {
                    var v = New(t);
                    if (!t.IsGenericType) InitDefaults(v, depth + 1);
                    f.SetValue(obj, v);
                }
            }
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in SerializedFields(src.GetType()))
            {
                var v = Copy(f.GetValue(src), map, depth);
                if (v != skip) f.SetValue(dst, v);
            }
        }

        static object Copy(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map != null && map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (v is Array a)
            {
                var copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(Copy(a.GetValue(i), map, depth), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) list.Add(Copy(e, map, depth));
                return list;
            }
            if (!IsSerializable(t) || depth >= 10) return skip;
            if (IsEngine(t) && !(v is UnityEventBase || v is PersistentCall)) return v;
            var inst = New(t);
            CopyFields(v, inst, map, depth + 1);
            return inst;
        }

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)New(so.GetType());
                CopyFields(so, copy, null, 0);
                copy.name = so.name + "(Clone)";
                EngineLoop.Send(copy, "Awake");
                EngineLoop.Send(copy, "OnEnable");
                return copy;
            }
            var source = original as GameObject ?? (original as Component)?.go;
            if (source == null)
            {
                var copy = original.CloneRaw();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var root = CloneTree(source, map);
            foreach (var pair in map)
                if (pair.Key is Component c) CopyFields(c, pair.Value, map, 0);
            root.name = source.name + "(Clone)";
            var t = root.transform;
            if (parent != null)
            {
                t.parentT = parent;
                parent.children.Add(t);
            }
            if (position.HasValue)
            {
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            else if (parent == null || worldSpace)
            {
                t.position = source.transform.position;
                t.rotation = source.transform.rotation;
            }
            foreach (var g in map.Values.OfType<GameObject>())
            {
                g.asset = false;
                EngineLoop.Register(g);
                EngineLoop.behaviours.AddRange(g.components.OfType<MonoBehaviour>());
            }
            EngineLoop.ActiveChanged(root, false);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, true) { layer = source.layer, tag = source.tag, hideFlags = source.hideFlags, activeSelfField = source.activeSelfField };
            map[source] = go;
            foreach (var c in source.components)
            {
                if (c is Transform st)
                {
                    if (st.GetType() != typeof(Transform)) go.ReplaceTransform((Transform)New(st.GetType()));
                    map[c] = go.transform;
                    continue;
                }
                var nc = (Component)New(c.GetType());
                go.Attach(nc);
                map[c] = nc;
            }
            foreach (var child in source.transform.children)
            {
                var cg = CloneTree(child.go, map);
                cg.transform.parentT = go.transform;
                go.transform.children.Add(cg.transform);
            }
            return go;
        }
    }
}
