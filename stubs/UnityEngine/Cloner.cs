// Stand-in for Unity's Instantiate and serialization rules (engine not available here): serialized fields (public or
// [SerializeField], of serializable types) are copied, references into the cloned hierarchy point at the clones,
// everything else starts fresh as in a newly constructed component.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.StandIn;

#pragma warning disable SYSLIB0050 // the [Serializable] / [NonSerialized] flags are what Unity's serializer reads

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static bool IsSerializableType(Type t, bool allowCollection = true)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return allowCollection && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), false);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return allowCollection && IsSerializableType(t.GetGenericArguments()[0], false);
            if (t.IsInterface || t.IsAbstract || t.IsGenericType || t.IsPointer || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return (t.Attributes & TypeAttributes.Serializable) != 0;
        }

        // Serialized fields of a type and its bases (stops at UnityEngine.Object).
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Flags))
                    if ((f.Attributes & FieldAttributes.NotSerialized) == 0 && !f.IsInitOnly && !f.IsLiteral
                        && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializableType(f.FieldType))
                        list.Add(f);
            return fieldCache[type] = list.ToArray();
        }

        internal static object NewInstance(Type t) =>
            t.IsValueType || t.GetConstructor(Flags & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            // A null field stays null in the clone, whereas Unity's serializer gives a null field
            // of a custom serializable class a new instance.
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                return na;
            }
            if (v is IList list)
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in list) nl.Add(CopyValue(e, map, depth));
                return nl;
            }
            if (depth > 7) return null;
            object n = NewInstance(t);
            CopyFields(v, n, map, depth + 1);
            return n;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in SerializedFields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
        }

        static GameObject Build(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var g = new GameObject(src.objName) { layer = src.layer, tag = src.tag };
            g.activeFlag = src.activeFlag;
            map[src] = g;
            map[src.tr] = g.tr;
            g.tr.localPosition = src.tr.localPosition;
            g.tr.localRotation = src.tr.localRotation;
            g.tr.localScale = src.tr.localScale;
            if (parent != null) { g.tr.parentT = parent; parent.children.Add(g.tr); }
            foreach (var c in src.comps.ToList())
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                g.Attach(nc);
                Engine.ComponentAdded(nc);
                map[c] = nc;
                pairs.Add((c, nc));
            }
            foreach (var child in src.tr.children.ToList())
                if (!child.destroyed) Build(child.go, g.tr, map, pairs);
            return g;
        }

        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation, Transform parent)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.go;
            if (srcGo == null)
            {
                // An object that is neither a GameObject nor a Component is copied shallowly with
                // all its fields, so nested serializable objects, arrays and lists stay shared
                // with the original. Unity's Instantiate copies such an object through
                // serialization, which gives the clone its own nested data and fresh
                // non-serialized fields.
                var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                copy.objName = original.objName + "(Clone)";
                return copy;
            }

            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component, Component)>();
            int savedDepth = Engine.templateDepth;
            bool savedDefer = Engine.deferring;
            Engine.templateDepth = 0;
            Engine.deferring = true;
            GameObject clone;
            try
            {
                clone = Build(srcGo, null, map, pairs);
                clone.objName = srcGo.objName + "(Clone)";
                clone.tr.localPosition = position ?? srcGo.tr.position;
                clone.tr.localRotation = rotation ?? srcGo.tr.rotation;
                foreach (var (s, d) in pairs) CopyFields(s, d, map, 0);
                if (parent != null)
                {
                    if (position == null) { clone.tr.SetParent(parent, false); clone.tr.localPosition = srcGo.tr.localPosition; clone.tr.localRotation = srcGo.tr.localRotation; }
                    else clone.tr.SetParent(parent, true);
                }
            }
            finally
            {
                Engine.templateDepth = savedDepth;
                Engine.deferring = savedDefer;
            }
            if (!savedDefer) Engine.AwakeClone(clone);
            return original is GameObject ? clone : map[original];
        }
    }
}
