/*
 * Records two child markers' positions as camera bounds and gives their midpoint.
 */
using UnityEngine;

public class CamLimit : MonoBehaviour
{
	[HideInInspector]
	public Vector2 _limitBotLeft;
	[HideInInspector]
	public Vector2 _limitTopRight;
	
	void Awake()
	{
		_limitBotLeft = transform.Find("LimitBotLeft").position;
		_limitTopRight = transform.Find("LimitTopRight").position;
	}
	
	public Vector2 getMapCenter()
	{
		// Corners (0,0) and (10,4) give (5,2).
		return _limitBotLeft + (_limitTopRight - _limitBotLeft) / 2f;
	}
}
