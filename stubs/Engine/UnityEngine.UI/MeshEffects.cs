// Stand-in for the engine's UI mesh building (UnityEngine.UI): UIVertex, VertexHelper (the vertex and index lists a
// graphic's mesh is built in), BaseMeshEffect (a component that rewrites that mesh) and the Shadow and Outline effects,
// which add offset copies of the mesh in the effect colour.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
        public Vector2 uv0;
    }

    public class VertexHelper
    {
        readonly List<UIVertex> verts = new List<UIVertex>();
        readonly List<int> indices = new List<int>();

        public int currentVertCount { get { return verts.Count; } }

        public void Clear() { verts.Clear(); indices.Clear(); }

        public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = verts[i]; }

        // Adds vertices and their triangles (indices into the given vertices) to the mesh.
        public void AddUIVertexStream(List<UIVertex> vertices, List<int> triangles)
        {
            int start = verts.Count;
            verts.AddRange(vertices);
            foreach (int t in triangles) indices.Add(start + t);
        }

        internal List<UIVertex> Vertices { get { return verts; } }
        internal List<int> Indices { get { return indices; } }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class Shadow : BaseMeshEffect
    {
        Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
        Vector2 m_EffectDistance = new Vector2(1f, -1f);

        public Color effectColor { get { return m_EffectColor; } set { m_EffectColor = value; } }
        public Vector2 effectDistance { get { return m_EffectDistance; } set { m_EffectDistance = value; } }

        // Puts a copy of the mesh, offset by (x, y) and in the effect colour (times each vertex's alpha), under it.
        internal void AddCopy(VertexHelper vh, List<UIVertex> original, List<int> originalIndices, float x, float y)
        {
            List<UIVertex> copy = new List<UIVertex>(original.Count);
            foreach (UIVertex v in original)
            {
                UIVertex c = v;
                c.position = new Vector3(v.position.x + x, v.position.y + y, v.position.z);
                Color col = m_EffectColor;
                col.a *= ((Color)v.color).a;
                c.color = col;
                copy.Add(c);
            }
            vh.AddUIVertexStream(copy, originalIndices);
        }

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive()) return;
            List<UIVertex> original = new List<UIVertex>(vh.Vertices);
            List<int> originalIndices = new List<int>(vh.Indices);
            vh.Clear();
            AddCopy(vh, original, originalIndices, m_EffectDistance.x, m_EffectDistance.y);
            vh.AddUIVertexStream(original, originalIndices);
        }
    }

    public class Outline : Shadow
    {
        // Four copies, one towards each corner, under the mesh.
        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive()) return;
            List<UIVertex> original = new List<UIVertex>(vh.Vertices);
            List<int> originalIndices = new List<int>(vh.Indices);
            Vector2 d = effectDistance;
            vh.Clear();
            AddCopy(vh, original, originalIndices, d.x, d.y);
            AddCopy(vh, original, originalIndices, d.x, -d.y);
            AddCopy(vh, original, originalIndices, -d.x, d.y);
            AddCopy(vh, original, originalIndices, -d.x, -d.y);
            vh.AddUIVertexStream(original, originalIndices);
        }
    }
}
