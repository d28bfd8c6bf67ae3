/*
 * Shorthands (also as SpriteRenderer extensions) to set a sprite renderer's colour, whole or from
 * its red, green, blue and alpha.
 */
using UnityEngine;

public static class CSSpriteRenderer
{
	public static void setColor(this SpriteRenderer sr, Color c) {
		sr.color = c;
	}

	public static void setColor(this SpriteRenderer sr, float r, float g, float b, float alpha = 1f) {
		sr.color = new Color(r, g, b, alpha);
	}
}
