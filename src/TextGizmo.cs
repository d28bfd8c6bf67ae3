/*
 * Draws a debug text at a world position in the editor's scene view. Nothing is drawn here; the
 * texts of the last gizmo pass are kept so that they can be read.
 */
using System.Collections.Generic;
using UnityEngine;

public static class TextGizmo
{
	private static int drawnFrame = -1;
	private static readonly List<KeyValuePair<Vector3, string>> drawn = new List<KeyValuePair<Vector3, string>>();

	public static void Draw(Vector3 position, string text)
	{
		if (drawnFrame != Time.frameCount)
		{
			drawnFrame = Time.frameCount;
			drawn.Clear();
		}
		drawn.Add(new KeyValuePair<Vector3, string>(position, text));
	}

	/// <summary>
	/// The texts drawn in the last gizmo pass.
	/// </summary>
	public static IList<KeyValuePair<Vector3, string>> getDrawn()
	{
		return drawn;
	}
}
