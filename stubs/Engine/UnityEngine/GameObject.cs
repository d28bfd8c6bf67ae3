// Stand-in for the engine's GameObject: name, tag, layer, active state (with OnEnable/OnDisable), its components and their look-ups,
// and the scene-wide look-ups (Find by name or path, by tag).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal Transform tr;
        [NonSerialized] internal bool isAsset, placeholder, dontDestroyOnLoad, live, dying;
        [NonSerialized] internal bool active = true;
        [NonSerialized] string tagName = "Untagged";
        /// <summary>
        /// Any int is stored as the layer here; Unity only allows layers 0 to 31 and logs an error
        /// for others.
        /// </summary>
        [NonSerialized] public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool asset, bool rect = false)
        {
            this.name = name;
            isAsset = asset;
            tr = rect ? new RectTransform() : new Transform();
            tr.go = this;
            components.Add(tr);
            EngineLoop.Register(this);
            if (!asset) live = true;
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return tr; } }
        /// <summary>
        /// Any string is accepted as a tag in this stub; Unity rejects a tag that is not defined in
        /// the Tag Manager with an exception.
        /// </summary>
        public string tag { get { return tagName; } set { tagName = value; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (tr.parentT == null || tr.parentT.go.activeInHierarchy); } }
        public bool isStatic { get; set; }
        internal bool inScene { get { return !tr.root.go.isAsset; } }

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            EngineLoop.Refresh(this);
        }

        // --- components
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type) { return AddComponentInternal(type, true, placeholder); }

        internal Component AddComponentInternal(Type type, bool activate, bool fill)
        {
            if (destroyed || type == null) return null;
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(tr is RectTransform)) MakeRect();
                return tr;
            }
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface)
            {
                Debug.LogError("AddComponent: '" + type.Name + "' cannot be added to '" + name + "'.");
                return null;
            }
            if (NeedsRect(type)) MakeRect();
            foreach (Type req in Required(type))
                if (req != null && typeof(Component).IsAssignableFrom(req) && !req.IsAbstract && FindComponent(req) == null)
                    AddComponentInternal(req, activate, fill);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            Cloner.EmptyLists(c);
            if (fill) Placeholders.Fill(c);
            if (activate) EngineLoop.Sync(c);
            return c;
        }

        static bool NeedsRect(Type t)
        {
            string ns = t.Namespace ?? "";
            return ns == "UnityEngine.UI" || ns == "TMPro" || t.Name == "Canvas" || t.Name == "CanvasGroup";
        }

        static IEnumerable<Type> Required(Type t)
        {
            foreach (object a in t.GetCustomAttributes(true))
            {
                if (a.GetType().Name != "RequireComponent") continue;
                foreach (var f in a.GetType().GetFields()) if (f.FieldType == typeof(Type)) yield return (Type)f.GetValue(a);
                foreach (var p in a.GetType().GetProperties()) if (p.PropertyType == typeof(Type)) yield return (Type)p.GetValue(a);
            }
        }

        // Replaces the plain Transform by a RectTransform, keeping its place in the hierarchy and its local values.
        internal void MakeRect()
        {
            if (tr is RectTransform) return;
            Transform old = tr;
            RectTransform rt = new RectTransform();
            rt.go = this;
            rt.CopyFrom(old);
            components[components.IndexOf(old)] = rt;
            tr = rt;
            old.destroyed = true;
        }

        internal Component FindComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            Component c = FindComponent(type);
            // On a placeholder object a missing concrete component is created and returned,
            // whereas Unity's GetComponent returns null when none is found.
            if (c == null && placeholder && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface)
                c = AddComponent(type);
            return c;
        }
        public T[] GetComponents<T>() { List<T> r = new List<T>(); Collect(this, typeof(T), r, true, false); return r.ToArray(); }
        public T GetComponentInChildren<T>()
        {
            List<T> r = new List<T>();
            Collect(this, typeof(T), r, false, true, true);
            return r.Count > 0 ? r[0] : placeholder ? GetComponent<T>() : default(T);   // a placeholder gets one added
        }
        public T[] GetComponentsInChildren<T>() { List<T> r = new List<T>(); Collect(this, typeof(T), r, false, true); return r.ToArray(); }
        public T GetComponentInParent<T>()
        {
            for (Transform t = tr; t != null; t = t.parentT)
            {
                if (!t.go.activeInHierarchy) continue;
                Component c = t.go.FindComponent(typeof(T));
                if (c != null) return (T)(object)c;
            }
            return default(T);
        }

        static void Collect<T>(GameObject go, Type type, List<T> into, bool includeInactive, bool deep, bool firstOnly = false)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.components)
            {
                if (c.destroyed || !type.IsInstanceOfType(c)) continue;
                into.Add((T)(object)c);
                if (firstOnly) return;
            }
            if (!deep) return;
            foreach (Transform child in go.tr.children.ToArray())
            {
                Collect(child.go, type, into, includeInactive, true, firstOnly);
                if (firstOnly && into.Count > 0) return;
            }
        }

        // --- scene look-ups
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.IndexOf('/') < 0)
            {
                foreach (GameObject go in EngineLoop.SceneObjects()) if (go.name == name && go.activeInHierarchy) return go;
                return null;
            }
            bool absolute = name.StartsWith("/");
            string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
            foreach (GameObject go in EngineLoop.SceneObjects())
            {
                if (go.name != parts[0] || (absolute && go.tr.parentT != null)) continue;
                Transform t = parts.Length > 1 ? go.tr.FindPath(parts[1], false) : go.tr;
                if (t != null && t.go.activeInHierarchy) return t.go;
            }
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> r = new List<GameObject>();
            // A tag that is not defined just gives an empty array in this stub, unlike Unity,
            // which throws for an undefined tag.
            foreach (GameObject go in EngineLoop.SceneObjects()) if (go.tagName == tag && go.activeInHierarchy) r.Add(go);
            return r.ToArray();
        }
    }
}
