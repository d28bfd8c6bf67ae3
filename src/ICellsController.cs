/*
 * Contract for a controller that holds cell sprite renderers, applies one color to them, and
 * tracks a pivot transform.
 */
using UnityEngine;

public interface ICellsController
{
	void initSpRenderers (int numCells);

	void addCellSpRenderer (SpriteRenderer spRenderer);

	void colorCells (Color color);
	
	void setPivot (Transform pivot);

	Vector2 getPivotPos ();
}
