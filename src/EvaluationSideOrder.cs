/// <summary>
/// Fixed search orders over the eight grid sides, one per starting side. Each array lists all eight
/// sides once, beginning with its own side, moving through the sides beside it and ending with the
/// opposite side.
/// </summary>
public static class EvaluationSideOrder
{
    /// <summary>
    /// readonly fixes only the array references, not the elements. Every caller shares these
    /// arrays, so they must not be modified.
    /// </summary>
    public readonly static Side[] bottomSideOrder = new[] {Side.bottom_side, Side.bottom_left_side, Side.bottom_right_side, Side.left_side, Side.right_side, Side.top_left_side, Side.top_right_side, Side.top_side }; 
    public readonly static Side[] leftSideOrder = new[] {Side.left_side, Side.bottom_left_side, Side.top_left_side, Side.top_side, Side.bottom_side, Side.top_right_side, Side.bottom_right_side, Side.right_side}; 
    public readonly static Side[] rightSideOrder = new[] {Side.right_side, Side.bottom_right_side, Side.top_right_side, Side.top_side, Side.bottom_side, Side.top_left_side, Side.bottom_left_side, Side.left_side}; 
    public readonly static Side[] topSideOrder = new[] {Side.top_side, Side.top_left_side, Side.top_right_side, Side.left_side, Side.right_side, Side.bottom_left_side, Side.bottom_right_side, Side.bottom_side}; 
    /// <summary>
    /// Diagonal orders list the two straight sides that form the diagonal right after it, so
    /// bottom_left is followed by bottom and left.
    /// </summary>
    public readonly static Side[] bottomLeftOrder = new[] {Side.bottom_left_side, Side.bottom_side, Side.left_side, Side.top_left_side, Side.bottom_right_side, Side.top_side, Side.right_side, Side.top_right_side}; 
    public readonly static Side[] bottomRightOrder = new[] {Side.bottom_right_side, Side.right_side, Side.bottom_side, Side.bottom_left_side, Side.top_right_side, Side.left_side, Side.top_side, Side.top_left_side}; 
    public readonly static Side[] topRightOrder = new[] {Side.top_right_side, Side.right_side, Side.top_side, Side.top_left_side, Side.bottom_right_side, Side.left_side, Side.bottom_side, Side.bottom_left_side}; 
    public readonly static Side[] topLeftOrder = new[] {Side.top_left_side, Side.left_side, Side.top_side, Side.top_right_side, Side.bottom_left_side, Side.right_side, Side.bottom_side, Side.bottom_right_side}; 
}
