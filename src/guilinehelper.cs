/*
 * Draws lines in Unity's immediate-mode GUI by rotating the GUI matrix about the start point and
 * drawing an axis-aligned rectangle along the rotated x axis. Solid-color lines go through a
 * cached 1x1 texture and are drawn as one stretched quad. The texture overloads instead tile the
 * given texture inside a clipped group. Every drawing call here must run during a GUI pass, and
 * each one undoes the rotation it applied so later GUI calls are unaffected.
 */
using UnityEngine;

public static class GuiLineHelper
{
    /// <summary>
    /// Shared 1x1 texture for every solid-color line; it is repainted only when a different color is
    /// requested than the one last painted into it.
    /// </summary>
    private static Texture2D _coloredLineTexture;
    /// <summary>
    /// Color last painted into _coloredLineTexture, compared on every call to decide whether a
    /// repaint is needed.
    /// </summary>
    private static Color _coloredLineColor;

    /// <summary>
    /// Paints a colored line using a Texture2D that has been filled with the color passed in the params
    /// </summary>
    /// <param name="lineStart">Start position</param>
    /// <param name="lineEnd">End position</param>
    /// <param name="color">Color of the line</param>
    public static void DrawLine(Vector2 lineStart, Vector2 lineEnd, Color color)
    {
        // Defaults to a one-pixel-thick line.
        DrawLine(lineStart, lineEnd, color, 1);
    }

    /// <summary>
    /// Paints a colored line using a Texture2D that has been filled with the color passed in the params
    /// </summary>
    /// <param name="lineStart">Start position</param>
    /// <param name="lineEnd">End position</param>
    /// <param name="color">Color of the line</param>
    /// <param name="thickness">Thickness of the line in pixels</param>
    public static void DrawLine(Vector2 lineStart, Vector2 lineEnd, Color color, int thickness)
    {
        // Reusing the texture while the color stays the same avoids creating a texture per line;
        // alternating between two colors repaints it on every call.
        if (_coloredLineTexture == null || _coloredLineColor != color)
        {
            _coloredLineColor = color;
            if (_coloredLineTexture == null)
            {
                _coloredLineTexture = new Texture2D(1, 1);
            }
            _coloredLineTexture.SetPixel(0, 0, _coloredLineColor);
            _coloredLineTexture.wrapMode = TextureWrapMode.Repeat;
            // Apply uploads the pixel set above, so the new color is what gets drawn.
            _coloredLineTexture.Apply();
        }
        // Drawn as one stretched quad, not tiled, so a 1x1 texture fills the whole line.
        DrawLineStretched(lineStart, lineEnd, _coloredLineTexture, thickness);
    }

    /// <summary>
    /// Paints a line using a Texture2D. Stretches the line to match required length
    /// </summary>
    /// <param name="lineStart">Start position</param>
    /// <param name="lineEnd">End position</param>
    /// <param name="texture">Texture2D to use (preferrably of 1px height)</param>  
    /// <param name="thickness">Thickness of the line in pixels</param>
    public static void DrawLineStretched(Vector2 lineStart, Vector2 lineEnd, Texture2D texture, int thickness)
    {
        // Get the delta we need to move
        Vector2 delta = lineEnd - lineStart;
        // Get the angle (in degrees) we need to rotate

        float guiAngle = (delta.x == 0.0f && delta.y == 0.0f) ? 0.0f : Mathf.Rad2Deg * Mathf.Atan(delta.y / delta.x);
        // Atan only returns angles between -90 and 90 degrees, so lines pointing left get a half
        // turn: for delta (-1, 1), Atan gives -45 and the angle becomes 135. A vertical line
        // divides by zero, giving an infinite ratio and an angle of plus or minus 90.
        if (delta.x < 0.0f)
        {
            guiAngle += 180.0f;
        }

        // A thickness below one is raised to one so the drawn rectangle always has height.
        if (thickness < 1)
        {
            thickness = 1;
        }

        // The center of the line is actually in the middle of the thickness, so we need to set our start point
        // at (0,thickness/2) instead of just (0,0), so the rotation doesn't throw the line off-track
        int halfThickness = (int)Mathf.Ceil(thickness / 2);

        // We need to rotate the matrix, so that the x-axis of the rect is actually pointing to the direction (guiAngle)
        // we want instead of up. We set the pivot at the start position
        GUIUtility.RotateAroundPivot(guiAngle, lineStart);
        // Now we draw a rectangle. We translate it -halfThickness to the negative so it is perfectly on the line (so it wont go
        // into y < 0.0f) and we increase the y axis so its thick
        GUI.DrawTexture(new Rect(lineStart.x, lineStart.y - halfThickness, delta.magnitude, thickness), texture);
        // Cancel out the rotation
        GUIUtility.RotateAroundPivot(-guiAngle, lineStart);
    }

    /// <summary>
    /// Paints a line using a Texture2D. Tiles/Repeats texture.
    /// </summary>
    /// <param name="lineStart">Start position</param>
    /// <param name="lineEnd">End position</param>
    /// <param name="texture">Texture2D to use</param>
    public static void DrawLine(Vector2 lineStart, Vector2 lineEnd, Texture2D texture)
    {
        // Defaults to a thickness of one pixel, which covers a single row of tiles for a
        // one-pixel-high texture.
        DrawLine(lineStart, lineEnd, texture, 1);
    }

    /// <summary>
    /// Paints a line using a Texture2D. Tiles/Repeats texture.
    /// </summary>
    /// <param name="lineStart">Start position</param>
    /// <param name="lineEnd">End position</param>
    /// <param name="texture">Texture2D to use</param>
    /// <param name="thickness">Thickness of the line in pixels</param>
    public static void DrawLine(Vector2 lineStart, Vector2 lineEnd, Texture2D texture, int thickness)
    {
        // Get the delta we need to move
        Vector2 delta = lineEnd - lineStart;
        // Get the angle (in degrees) we need to rotate

        float guiAngle = (delta.x == 0.0f && delta.y == 0.0f) ? 0.0f : Mathf.Rad2Deg * Mathf.Atan(delta.y / delta.x);
        // Same half-turn correction as in DrawLineStretched for lines pointing left.
        if (delta.x < 0.0f)
        {
            guiAngle += 180.0f;
        }

        if (thickness < 1)
        {
            thickness = 1;
        }

        // The center of the line is actually in the middle of the thickness, so we need to set our start point
        // at (0,thickness/2) instead of just (0,0), so the rotation doesn't throw the line off-track
        int halfThickness = (int)Mathf.Ceil(thickness / 2);
        // The rect we draw in though will not be started at (0,0) for this reason, its actually (0,-halfThick) and 
        // its height will be (0+halfThick)
        Rect boundingLine = new Rect(lineStart.x, lineStart.y - halfThickness, Vector2.Distance(lineStart, lineEnd), thickness);
        // We need to rotate the matrix, so that the x-axis of the rect is actually pointing to the direction (guiAngle)
        // we want instead of up. We set the pivot at the start position
        GUIUtility.RotateAroundPivot(guiAngle, lineStart);
        // Start drawing the lines between (not on!) the boundaries
        GUI.BeginGroup(boundingLine);

        // Now and only now we can actually check how many lines we need to draw to get the desired thickness (width/height),
        // because before the bounding lineRect wasn't rotated and we couldnt get the real height
        int maxWidth = Mathf.RoundToInt(boundingLine.width);
        // Lengths and thickness are rounded to whole pixels before tiling; a length of 10.6
        // becomes 11.
        int maxHeight = Mathf.RoundToInt(boundingLine.height);
        // Tiles the texture across the rect in steps of its own size, in the group's local
        // coordinates; a 4x1 texture along an 11-pixel line of thickness 1 is drawn at x 0, 4 and
        // 8, and the group clips the last tile.
        for (int y = 0; y < maxHeight; y += texture.height)
        {
            for (int x = 0; x < maxWidth; x += texture.width)
            {
                GUI.DrawTexture(new Rect(x, y, texture.width, texture.height), texture);
            }
        }
        // Must close the group before the rotation is undone, otherwise later GUI drawing stays
        // offset and clipped to this line.
        GUI.EndGroup();
        // Cancel out the rotation
        GUIUtility.RotateAroundPivot(-guiAngle, lineStart);
    }
}
