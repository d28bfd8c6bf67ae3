/*
 * Shorthands (also as Transform extensions) to set a transform's 2D position, local position, scale and rotation about z,
 * keeping the components that are not given (z of a position, z of a scale).
 */
using UnityEngine;

public static class CSTransform
{
	public static void setPosition(this Transform t, Vector2 pos) {
		setPosition(t, pos.x, pos.y);
	}

	public static void setPosition(this Transform t, float x, float y) {
		t.position = new Vector3(x, y, t.position.z);
	}

	public static Vector2 getPosition(this Transform t) {
		Vector3 p = t.position;
		return new Vector2(p.x, p.y);
	}

	public static void setLocalPosition(this Transform t, float x, float y) {
		t.localPosition = new Vector3(x, y, t.localPosition.z);
	}

	public static void setScale(this Transform t, Vector2 scale) {
		setScale(t, scale.x, scale.y);
	}

	public static void setScale(this Transform t, float x, float y) {
		t.localScale = new Vector3(x, y, t.localScale.z);
	}

	public static void setScale(this Transform t, float x, float y, float z) {
		t.localScale = new Vector3(x, y, z);
	}

	// The same scale on x and y.
	public static void setLocalScaleXY(this Transform t, float scale) {
		setScale(t, scale, scale);
	}

	// Degrees about the z axis.
	public static void setRotationZ(this Transform t, float degrees) {
		t.rotation = Quaternion.Euler(0f, 0f, degrees);
	}

	public static float getRotationZ(this Transform t) {
		return t.rotation.eulerAngles.z;
	}
}
