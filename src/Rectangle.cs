/*
 * Axis-aligned rectangle stored as its bottom-left corner plus a width and height, with tests for
 * overlap with another rectangle and for containing a point.
 */
using UnityEngine;

[System.Serializable]
public class Rectangle
{
    public Vector2 bottomLeft;
    public float width;
    public float height;

    public Rectangle()
    {
        this.bottomLeft = new Vector2();
        this.width = 0;
        this.height = 0;
    }

    public Rectangle(Vector2 botLeft, float widthSize, float heightSize = 0)
    {
        this.bottomLeft = botLeft;
        this.width = widthSize;
        // A height of 0 means a square: (corner, 4) gives a 4 by 4 rectangle.
        if (heightSize == 0)
            this.height = width;
        else
            this.height = heightSize;
    }

    public Rectangle(float x, float y, float width, float height)
    {
        this.bottomLeft = new Vector2(x, y);
        this.width = width;
        this.height = height;
    }


    public void set(float x, float y, float width, float height)
    {
        bottomLeft.Set(x, y);
        this.width = width;
        this.height = height;
    }

    public bool Overlap(Rectangle rect, bool checkReverse = true)
    {
        // Edges are inclusive, so touching counts as overlapping: (0,0,1,1) and (1,0,1,1) share x
        // = 1 and overlap.
        if ((bottomLeft.x <= rect.bottomLeft.x + rect.width) && (bottomLeft.x + width >= rect.bottomLeft.x) &&
           (bottomLeft.y <= rect.bottomLeft.y + rect.height) && (bottomLeft.y + height >= rect.bottomLeft.y))
        {
            return true;
        }
        return false;
    }

    public Vector2 OverlapPoint(Rectangle rect)
    {
        return Vector2.zero;
    }

    public bool Contain(Vector2 point)
    {
        // Unlike Overlap, this uses strict comparisons, so a point on the border is not contained.
        return bottomLeft.x < point.x && bottomLeft.x + width > point.x && bottomLeft.y < point.y && bottomLeft.y + height > point.y;
    }

}
