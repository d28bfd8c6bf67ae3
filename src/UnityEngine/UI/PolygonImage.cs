/*
 * Replaces a Simple Image's four-vertex quad with the sprite's polygon mesh: each sprite vertex is
 * mapped from the sprite bounds into the quad's rectangle, keeping the sprite's UVs and triangles.
 */
namespace UnityEngine.UI
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	[AddComponentMenu("UI/Effects/PolygonImage", 16)]
	[RequireComponent(typeof(Image))]
	public class PolygonImage : BaseMeshEffect
	{
		protected PolygonImage() {}

		public override void ModifyMesh(VertexHelper vh)
		{
			var image = base.GetComponent<Image> ();
			if (image == null || image.sprite == null)
				return;

			if (image.type != Image.Type.Simple)
				return;
			
			var sprite = image.overrideSprite;
			// A sprite with 6 triangle indices is already a two-triangle quad, so the default mesh
			// is kept.
			if (sprite == null || sprite.triangles.Length == 6)
				return;

			if (vh.currentVertCount != 4)
				return;
			
			UIVertex uiVertex = new UIVertex();

			// Vertices 0 and 2 are opposite corners of the quad and give its rectangle.
			vh.PopulateUIVertex(ref uiVertex, 0);
			Vector2 uiVertex0 = uiVertex.position;

			vh.PopulateUIVertex(ref uiVertex, 2);
			Vector2 uiVertex2 = uiVertex.position;

			var count = sprite.vertices.Length;

			var vertices = new List<UIVertex>(count);

			Vector2 offset = sprite.bounds.center;
			Vector2 scale = new Vector2(1.0f / sprite.bounds.size.x, 1.0f / sprite.bounds.size.y);

			for (int i = 0; i < count; ++i) 
			{
				uiVertex = new UIVertex();

				// Normalises into 0..1 across the bounds; example: center 0 and width 2 turn x -1
				// into 0 and x 1 into 1.
				float x = (sprite.vertices[i].x - offset.x) * scale.x + 0.5f;
				float y = (sprite.vertices[i].y - offset.y) * scale.y + 0.5f;
				
				uiVertex.position = new Vector2(Mathf.Lerp(uiVertex0.x, uiVertex2.x, x), Mathf.Lerp(uiVertex0.y, uiVertex2.y, y));

				uiVertex.color = image.color;
				uiVertex.uv0 = sprite.uv[i];

				vertices.Add(uiVertex);
			}

			count = sprite.triangles.Length;

			var triangles = new List<int>(count);

			for (int i = 0; i < count; ++i)
			{
				// Need cast from ushort to int because Unity UIToolkit works with integers
				triangles.Add(sprite.triangles[i]);
			}

			vh.Clear();
			vh.AddUIVertexStream(vertices, triangles);
		}
	}
}
