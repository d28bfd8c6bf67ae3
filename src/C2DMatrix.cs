/*
 * A 3x3 matrix for 2D transforms of row vectors (x, y, 1): rows 1-2 hold the rotation/scale,
 * row 3 the translation. It starts as the identity; Rotate multiplies in a rotation given by a
 * heading and its side vector, and TransformVector2D applies the matrix to a point.
 */
using UnityEngine;

public class C2DMatrix
{
	private float m11, m12, m13;
	private float m21, m22, m23;
	private float m31, m32, m33;

	public C2DMatrix() {
		identity();
	}

	public void identity() {
		m11 = 1; m12 = 0; m13 = 0;
		m21 = 0; m22 = 1; m23 = 0;
		m31 = 0; m32 = 0; m33 = 1;
	}

	public void _11(float v) { m11 = v; }
	public void _12(float v) { m12 = v; }
	public void _13(float v) { m13 = v; }
	public void _21(float v) { m21 = v; }
	public void _22(float v) { m22 = v; }
	public void _23(float v) { m23 = v; }
	public void _31(float v) { m31 = v; }
	public void _32(float v) { m32 = v; }
	public void _33(float v) { m33 = v; }

	// Rotation that maps the x axis to fwd and the y axis to side (both unit vectors).
	public void Rotate(Vector2 fwd, Vector2 side) {
		multiply(fwd.x, fwd.y, 0f,
		         side.x, side.y, 0f,
		         0f, 0f, 1f);
	}

	public void TransformVector2D(ref Vector2 point) {
		float x = m11 * point.x + m21 * point.y + m31;
		float y = m12 * point.x + m22 * point.y + m32;
		point.x = x;
		point.y = y;
	}

	// this = other * this (the new transform is applied first)
	private void multiply(float a11, float a12, float a13, float a21, float a22, float a23, float a31, float a32, float a33) {
		float r11 = a11 * m11 + a12 * m21 + a13 * m31;
		float r12 = a11 * m12 + a12 * m22 + a13 * m32;
		float r13 = a11 * m13 + a12 * m23 + a13 * m33;
		float r21 = a21 * m11 + a22 * m21 + a23 * m31;
		float r22 = a21 * m12 + a22 * m22 + a23 * m32;
		float r23 = a21 * m13 + a22 * m23 + a23 * m33;
		float r31 = a31 * m11 + a32 * m21 + a33 * m31;
		float r32 = a31 * m12 + a32 * m22 + a33 * m32;
		float r33 = a31 * m13 + a32 * m23 + a33 * m33;
		m11 = r11; m12 = r12; m13 = r13;
		m21 = r21; m22 = r22; m23 = r23;
		m31 = r31; m32 = r32; m33 = r33;
	}
}
