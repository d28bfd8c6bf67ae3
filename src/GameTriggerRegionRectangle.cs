/*
 * World-space rectangle region built from two corners. It tests either a point or a circle against
 * the rectangle, approximating the circle by its bounding square.
 */
using UnityEngine;

internal class GameTriggerRegionRectangle : GameTriggerRegion
{
    private Rectangle rect;

    public GameTriggerRegionRectangle(Vector2 bottomLeft, Vector2 topRight)
    :base()
    {
        this.rect = new Rectangle(bottomLeft, topRight.x - bottomLeft.x, topRight.y - bottomLeft.y);
    }

    public override bool isTouching(Vector2 pos, float EntityRadius)
    {
        // A zero radius makes this a point test. Otherwise the entity becomes a square 2r on each
        // side centred on pos; for example, radius 1 at (5,5) gives a 2x2 square starting at
        // (4,4).
        if (EntityRadius != 0)
        {
            Vector2 rectPos = new Vector2(pos.x - EntityRadius, pos.y - EntityRadius);
            Rectangle rectToTest = new Rectangle(rectPos, EntityRadius*2f, EntityRadius*2f);
            return rect.Overlap(rectToTest,true);
        }
        else
        {
            return rect.Contain(pos);
        }
    }

    public override void render()
    {
    }
}
