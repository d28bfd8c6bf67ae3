// Stand-in for the engine's object copying and asset filling: Instantiate's deep copy of a GameObject tree (serialized fields
// copied, references into the copied tree remapped to the copies), the empty lists and arrays an added component starts with, and
// the blank placeholders that stand for missing prefabs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly object Skip = new object();
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Instantiate(Object original, Transform parent)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.go;
            if (src == null)
            {
                Object o = original.CloneBase();
                o.name = original.name + "(Clone)";
                return o;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject copy = CopyTree(src, map, pairs);
            foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
            copy.name = src.name + "(Clone)";
            if (parent != null) copy.tr.Attach(parent);   // keeps the original's local values under the new parent
            else { copy.tr.position = src.tr.position; copy.tr.rotation = src.tr.rotation; }
            copy.isAsset = false;
            EngineLoop.Refresh(copy);
            return original is GameObject ? copy : map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject go = new GameObject(src.name, true, src.tr is RectTransform);
            go.active = src.active; go.tag = src.tag; go.layer = src.layer; go.placeholder = src.placeholder;
            map[src] = go;
            foreach (Component c in src.components)
            {
                if (c.destroyed) continue;
                Component d = c is Transform ? go.tr : (Component)Activator.CreateInstance(c.GetType(), true);
                if (!(c is Transform)) { d.go = go; go.components.Add(d); }
                map[c] = d;
                pairs.Add(new KeyValuePair<Component, Component>(c, d));
            }
            foreach (Transform child in src.tr.children)
            {
                if (child.destroyed) continue;
                GameObject cc = CopyTree(child.go, map, pairs);
                cc.tr.Attach(go.tr);
                cc.isAsset = false;
            }
            return go;
        }

        internal static bool IsEngineType(Type t)
        {
            string ns = t.Namespace ?? "";
            return t.Assembly == typeof(Object).Assembly && (ns.StartsWith("UnityEngine") || ns.StartsWith("TMPro"));
        }

        // The fields the engine keeps for a class: every field of its own classes, the serialized ones of script classes.
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engine = IsEngineType(t);
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsNotSerialized || f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!engine && (f.IsInitOnly || !(f.IsPublic || HasAttribute(f, "SerializeField")) || !Serializable(f.FieldType))) continue;
                    yield return f;
                }
            }
        }

        // A component that is added gets empty values for its null serialized lists and arrays, as the engine gives them.
        internal static void EmptyLists(Component c)
        {
            foreach (FieldInfo f in SerializedFields(c.GetType()))
            {
                Type t = f.FieldType;
                if (IsEngineType(f.DeclaringType) || f.GetValue(c) != null) continue;
                if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(t));
            }
        }

        static bool HasAttribute(FieldInfo f, string name)
        {
            foreach (object a in f.GetCustomAttributes(true)) if (a.GetType().Name == name) return true;
            return false;
        }

        internal static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.IsInterface || t.IsAbstract || t == typeof(object) || typeof(Delegate).IsAssignableFrom(t) || t.IsPointer) return false;
            if (t.IsValueType) return !t.IsGenericType || IsEngineType(t);
            if (IsEngineType(t)) return true;
            return t.IsSerializable && !t.IsGenericType && !(t.Namespace ?? "").StartsWith("System");
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (FieldInfo f in SerializedFields(src.GetType()))
            {
                object v = Clone(f.GetValue(src), map, depth);
                if (v != Skip) f.SetValue(dst, v);
            }
        }

        static object Clone(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) { Object m; return map.TryGetValue(o, out m) ? m : o; }
            if (v is Delegate) return Skip;   // listeners added at run time are not copied, as in the engine
            Type t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (depth > 8 || !Serializable(t)) return IsEngineType(t) ? v : Skip;
            if (v is Array a)
            {
                Array r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) { object e = Clone(a.GetValue(i), map, depth + 1); r.SetValue(e == Skip ? null : e, i); }
                return r;
            }
            if (v is IList list && t.IsGenericType)
            {
                IList r = (IList)Activator.CreateInstance(t);
                foreach (object e in list) { object c = Clone(e, map, depth + 1); if (c != Skip) r.Add(c); }
                return r;
            }
            object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }
    }

    // Blank stand-ins for prefabs and art that are not shipped: a placeholder object answers GetComponent<T> by adding T and
    // Find(path) by adding empty children; a component added to it gets its empty serialized references filled with blanks.
    internal static class Placeholders
    {
        internal static GameObject Create(string name)
        {
            GameObject go = new GameObject(name, true, true);
            go.placeholder = true;
            return go;
        }

        internal static Transform Child(Transform parent, string name)
        {
            GameObject go = new GameObject(name, true, true);
            go.placeholder = true;
            go.tr.Attach(parent);
            go.isAsset = false;
            EngineLoop.Refresh(go);
            return go.tr;
        }

        static int Depth(Transform t) { int d = 0; for (; t.parentT != null; t = t.parentT) d++; return d; }

        // A game component of that type above the owner: the reference a prefab's child holds to the view it sits in.
        static Component Above(Type t, Component owner)
        {
            if (!typeof(Component).IsAssignableFrom(t) || Cloner.IsEngineType(t)) return null;
            for (Transform p = owner.go.tr.parentT; p != null; p = p.parentT)
            {
                Component c = p.go.FindComponent(t);
                if (c != null) return c;
            }
            return null;
        }

        internal static void Fill(Component c)
        {
            if (c is Transform || Cloner.IsEngineType(c.GetType())) return;
            bool deepEnough = Depth(c.go.tr) >= 12;
            foreach (FieldInfo f in Cloner.SerializedFields(c.GetType()))
            {
                if (Cloner.IsEngineType(f.DeclaringType) || f.GetValue(c) != null) continue;
                if (f.FieldType != typeof(GameObject) && f.FieldType.IsInstanceOfType(c)) continue;   // no endless chains of its own kind
                Component above = Above(f.FieldType, c);   // nor chains through the views above
                object v = above != null ? above : Blank(f.FieldType, f.Name, c, deepEnough);
                if (v != null) f.SetValue(c, v);
            }
        }

        static object Blank(Type t, string name, Component owner, bool deepEnough)
        {
            if (t == typeof(string)) return "";
            if (t.IsAbstract || t.IsInterface) return null;
            if (t == typeof(GameObject)) return deepEnough ? null : Child(owner.go.tr, name).go;
            if (typeof(Component).IsAssignableFrom(t)) return deepEnough ? null : Child(owner.go.tr, name).go.AddComponent(t);
            if (t != typeof(Object) && !t.IsValueType)
                return t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : null;
            return null;
        }
    }
}
