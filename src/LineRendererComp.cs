/*
 * Vertex helpers for line renderers: the points of a closed ellipse (range circles on the
 * isometric map), the last point equal to the first so the line closes.
 */
using UnityEngine;

public static class LineRendererComp
{
	// Fills vertices with an ellipse around (cx, cy) with half axes rx, ry, at depth z.
	public static void UpdateVertices(float cx, float cy, float rx, float ry, float z, Vector3[] vertices) {
		int count = vertices.Length;
		if (count == 0) {
			return;
		}
		float step = count > 1 ? 2f * Mathf.PI / (count - 1) : 0f;
		for (int i = 0; i < count; i++) {
			float angle = step * i;
			vertices[i] = new Vector3(cx + rx * Mathf.Cos(angle), cy + ry * Mathf.Sin(angle), z);
		}
	}
}
