/*
 * A rectangle of grid cells, given by its lower-left cell and its size counted in cells.
 */
using UnityEngine;

namespace Algorithms
{
    public struct GridRect
    {
        public Point lowerLeftCell;
        public Point size;

        public GridRect(Point lowerLeftCell, Point size)
        {
            this.lowerLeftCell = lowerLeftCell;
            this.size = size;
        }
    }
}
