// Stand-in for the engine's Transform: local position/rotation/scale, the parent/child hierarchy with sibling order,
// world values worked out through the parents, Find(path), and the point/direction conversions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentT;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPos;
        Quaternion localRot = Quaternion.identity;
        Vector3 localScl = Vector3.one;

        internal virtual void CopyFrom(Transform o)
        {
            localPos = o.localPos; localRot = o.localRot; localScl = o.localScl;
            parentT = o.parentT;
            if (parentT != null) parentT.children[parentT.children.IndexOf(o)] = this;
            children.AddRange(o.children);
            foreach (Transform c in children) c.parentT = this;
            o.children.Clear(); o.parentT = null;
        }

        // --- local and world values
        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
        public Vector3 localScale { get { return localScl; } set { localScl = value; } }
        public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRot = Quaternion.Euler(value); } }
        public Vector3 position
        {
            get { return parentT == null ? localPos : parentT.TransformPoint(localPos); }
            set { localPos = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentT == null ? localRot : parentT.rotation * localRot; }
            set { localRot = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return parentT == null ? localScl : Vector3.Scale(parentT.lossyScale, localScl); } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 q = localPos + localRot * Vector3.Scale(localScl, p);
            return parentT == null ? q : parentT.TransformPoint(q);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 q = parentT == null ? p : parentT.InverseTransformPoint(p);
            return Divide(Quaternion.Inverse(localRot) * (q - localPos), localScl);
        }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
        public Vector3 TransformDirection(float x, float y, float z) { return TransformDirection(new Vector3(x, y, z)); }
        static Vector3 Divide(Vector3 a, Vector3 s)
        {
            return new Vector3(s.x == 0 ? 0 : a.x / s.x, s.y == 0 ? 0 : a.y / s.y, s.z == 0 ? 0 : a.z / s.z);
        }

        // --- hierarchy
        public Transform parent { get { return parentT; } set { SetParent(value, true); } }
        public Transform root { get { Transform t = this; while (t.parentT != null) t = t.parentT; return t; } }
        public int childCount { get { return children.Count; } }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p != null && p.destroyed) p = null;
            if (p == parentT) return;
            for (Transform t = p; t != null; t = t.parentT) if (t == this) { Debug.LogError("SetParent: '" + name + "' cannot be its own ancestor."); return; }
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            Attach(p);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                Vector3 ps = parentT == null ? Vector3.one : parentT.lossyScale;
                localScl = Divide(ws, ps);
            }
            EngineLoop.Refresh(go);
        }

        // Links this under p (at the end) without any message or change of the local values.
        internal void Attach(Transform p)
        {
            if (parentT != null) parentT.children.Remove(this);
            parentT = p;
            if (p != null) p.children.Add(this);
        }

        public Transform GetChild(int index)
        {
            // On a placeholder object, an index past the end first creates placeholder children up
            // to it, named "Child" plus their index, instead of throwing as the engine does for
            // any index out of range.
            if (go.placeholder) while (children.Count <= index) Placeholders.Child(this, "Child" + children.Count);
            if (index < 0 || index >= children.Count) throw new UnityException("Transform child out of bounds");
            return children[index];
        }
        public Transform Find(string path) { return FindPath(path, go.placeholder); }
        internal Transform FindPath(string path, bool create)
        {
            if (path == null) return null;
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                if (part == "..") next = t.parentT;
                else foreach (Transform c in t.children) if (c.name == part && !c.destroyed) { next = c; break; }
                // On a placeholder object, Find makes a placeholder child for each name missing
                // along the path rather than giving null as the engine does; a ".." step is never
                // created.
                if (next == null && create && part != "..") next = Placeholders.Child(t, part);
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public int GetSiblingIndex() { return parentT == null ? EngineLoop.RootIndex(go) : parentT.children.IndexOf(this); }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
        public void SetSiblingIndex(int index)
        {
            // A root transform keeps its place here, unlike the engine, where this reorders the
            // root objects of the scene.
            if (parentT == null) return;
            List<Transform> list = parentT.children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
    }
}
