/*
 * Value struct with the same public fields as Unity's Touch: positions, deltas, finger id, phase
 * and tap count, so mouse input can be expressed in touch form.
 */
using UnityEngine;

public struct MouseTouch
{
	public Vector2 deltaPosition;
	
	public float deltaTime;
	
	public int fingerId;
	
	public TouchPhase phase;
	
	public Vector2 position;
	
	public Vector2 rawPosition;
	
	public int tapCount;
}
