/*
 * Base region whose two touching tests return false and whose render draws nothing. Shaped
 * subclasses override the overload they support, and the other overload keeps reporting no
 * contact.
 */
using UnityEngine;

public class GameTriggerRegion
{
    public enum Shape
    {
        Circular,
        Cone,
        Rect,
    }

    public GameTriggerRegion ()
    {

    }

    public virtual bool isTouching(Vector2 EntityPos, float EntityRadius)
    {
        return false;
    }

    public virtual bool isTouching(Point centerOther, int cellsWidth, int cellsHeightt)
    {
        return false;
    }

    public virtual void render()
    {
    }
}
