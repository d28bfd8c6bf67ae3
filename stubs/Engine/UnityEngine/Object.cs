// Stand-in for the engine's UnityEngine.Object: names, instance ids, the engine's null rule (a destroyed object equals null),
// Instantiate (deep copy of an object tree), Destroy (at the end of the frame), DestroyImmediate, DontDestroyOnLoad, FindObjectOfType(s).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the engine's null rule by hand: a destroyed object equals null in == and Equals and
    /// converts to false, though ReferenceEquals still sees it. Ids come from one static counter,
    /// which clones made by CloneBase also draw from. The find methods walk the engine loop's scene
    /// objects, skip inactive ones unless asked, and return an array typed as the asked type.
    /// </summary>
    public class Object
    {
        static int nextId;
        [NonSerialized] int instanceId = ++nextId;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value ?? ""; } }
        public int GetInstanceID() { return instanceId; }
        public override string ToString() { return IsNull(this) ? "null" : name + " (" + GetType().FullName + ")"; }
        public override int GetHashCode() { return instanceId; }
        public override bool Equals(object other) { return other is Object o ? this == o : (other == null && IsNull(this)); }

        internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b) { bool an = IsNull(a), bn = IsNull(b); return an || bn ? an && bn : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        internal Object CloneBase() { Object c = (Object)MemberwiseClone(); c.instanceId = ++nextId; c.destroyed = false; return c; }

        // --- Instantiate
        public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null); }
        public static Object Instantiate(Object original, Transform parent) { return Cloner.Instantiate(original, parent); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }

        // --- Destroy
        public static void Destroy(Object obj) { if (!IsNull(obj)) EngineLoop.ScheduleDestroy(obj, 0f); }
        public static void DestroyImmediate(Object obj) { EngineLoop.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        // --- Find
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object { Object[] all = FindObjectsOfType(typeof(T), true, includeInactive); return all.Length > 0 ? (T)all[0] : null; }
        public static Object FindObjectOfType(Type type) { Object[] all = FindObjectsOfType(type, true); return all.Length > 0 ? all[0] : null; }
        public static Object[] FindObjectsOfType(Type type) { return FindObjectsOfType(type, false); }
        static Object[] FindObjectsOfType(Type type, bool firstOnly, bool includeInactive = false)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in EngineLoop.SceneObjects())
            {
                if (!go.activeInHierarchy && !includeInactive) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.components)
                    if (type.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
                if (firstOnly && found.Count > 0) break;
            }
            Object[] r = (Object[])Array.CreateInstance(type, found.Count);   // an array of the asked type, as the engine gives
            found.CopyTo(r);
            return r;
        }
    }
}
