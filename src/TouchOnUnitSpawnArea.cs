/*
 * Repeatedly places battle units while a finger is held inside a rectangular spawn area. The touch
 * callbacks record each finger's world position and start a countdown for that finger when it
 * lands inside the area. Update runs the countdowns: a repeat starts after _timeToBeginSpawn, and
 * then a unit is placed every _frequencySpawnUnit seconds. A release before the repeat starts
 * places one unit, unless the camera is being dragged. All per-finger arrays are indexed by touch
 * buttonId, so ids must stay below _maxFingers.
 */
#pragma warning disable 168
#pragma warning disable 219
using System;
using UnityEngine;

public class TouchOnUnitSpawnArea : TouchDelegate
{
	public Vector2 _sizeTrigger;
	public Transform _botLeft;
	public Transform _topRight;
	public int _maxFingers;
	public float _sensibilityMovement;
	public float _sensibilityZoom;
	public float _timeToBeginSpawn = 1f;
	public float _frequencySpawnUnit = 0.1f;
	private bool _enable;
	private GameTriggerRegionRectangle _spawnArea;
	private int _finger;
	private int _fingerNoUsed;
	/// <summary>
	/// Countdown in seconds for each finger; a value of zero or less marks the finger as idle in
	/// Update.
	/// </summary>
	private float[] _timeStamps;
	private bool _anySpawning;
	/// <summary>
	/// True once a finger's first delay has run out and it has moved on to timed repeats.
	/// </summary>
	private bool[] _spawning;
	private bool[] _touching;
	private Vector3[] _touchPosition;

	public TouchOnUnitSpawnArea() : base()
	{
	}

	private void Start()
	{
		// The two marker transforms only give the corners of the rectangle, so they are destroyed
		// once their positions are read.
		this._spawnArea = new GameTriggerRegionRectangle(this._botLeft.position, this._topRight.position);
		UnityEngine.Object.Destroy(this._botLeft.gameObject);
		UnityEngine.Object.Destroy(this._topRight.gameObject);
		this._touchPosition = new Vector3[this._maxFingers];
		this._timeStamps = new float[this._maxFingers];
		this._spawning = new bool[this._maxFingers];
		this._touching = new bool[this._maxFingers];
	}

	public override void init()
	{
		base.init();
		// A cancelled finish resets each finger's timer and repeat state, and setEnable(false)
		// also clears _anySpawning.
		this.finishAllSpawn();
	}

	public override bool onTouchBegan(TouchData[] touch, TouchController.TouchState state, int numberTouches)
	{
		this._finger = 0;
		while (this._finger < numberTouches)
		{
			if (touch[this._finger].phase == TouchData.TouchPhase.Began)
			{
				this._touching[touch[this._finger].buttonId] = true;
				this._touchPosition[touch[this._finger].buttonId] = Camera.main.ScreenToWorldPoint(touch[this._finger].position);
				if (this._spawnArea.isTouching(this._touchPosition[touch[this._finger].buttonId], 0f))
				{
					this.setEnable(true);
					// With the default values, the first unit appears after 1 second of holding.
					this._timeStamps[touch[this._finger].buttonId] = this._timeToBeginSpawn;
				}
			}
			this._finger++;
		}
		return this._anySpawning;
	}

	public override bool onTouchMoved(TouchData[] touch, TouchController.TouchState state, int numberTouches)
	{
		this._finger = 0;
		while (this._finger < this._maxFingers)
		{
			if (this._finger >= numberTouches)
			{
				this._touching[this._finger] = false;
			}
			this._finger++;
		}
		this._finger = 0;
		while (this._finger < numberTouches)
		{
			if (touch[this._finger].phase == TouchData.TouchPhase.Moved)
			{
				this._touchPosition[touch[this._finger].buttonId] = Camera.main.ScreenToWorldPoint(touch[this._finger].position);
				this._touching[touch[this._finger].buttonId] = true;
				if (!this._anySpawning && SingletonMono<TouchController>.Instance.getState() == TouchController.TouchState.MOVING_CAMERA)
				{
					this.finishSpawn(touch[this._finger].buttonId, true);
				}
			}
			this._finger++;
		}
		return this._anySpawning;
	}

	public override bool onTouchReleased(TouchData[] touch, TouchController.TouchState state, int numberTouches)
	{
		// While the camera is being dragged, _enable is cleared, so the release below passes
		// cancel and places nothing.
		if (SingletonMono<TouchController>.Instance.getState() == TouchController.TouchState.MOVING_CAMERA)
		{
			this._enable = false;
		}
		bool anyReleased = false;
		this._finger = 0;
		while (this._finger < numberTouches)
		{
			if (touch[this._finger].phase == TouchData.TouchPhase.Release)
			{
				// On a quick tap, _spawning is still false, so finishSpawn places exactly one unit
				// at the release position.
				anyReleased |= this.finishSpawn(touch[this._finger].buttonId, !this._enable);
				this._touching[touch[this._finger].buttonId] = false;
			}
			this._finger++;
		}
		return this._anySpawning || anyReleased;
	}

	public void beginSpawn(int finger)
	{
		this._spawning[finger] = true;
		this._anySpawning = true;
		this.spawnUnit(finger, false);
	}

	public void finishAllSpawn()
	{
		for (int i = 0; i < this._maxFingers; i++)
		{
			this.finishSpawn(i, true);
		}
		this.setEnable(false);
	}

	/// <summary>
	/// Without cancel it places a unit only for a finger that never reached repeat mode. In both
	/// cases it then resets the finger's timer and repeat state. It always returns true.
	/// </summary>
	public bool finishSpawn(int finger, bool cancel = false)
	{
		if (!cancel && !this._spawning[finger])
		{
			this.spawnUnit(finger, cancel);
		}
		this._spawning[finger] = false;
		this._timeStamps[finger] = 0f;
		return true;
	}

	private bool canSpawn(int finger)
	{
		return this._spawnArea.isTouching(this._touchPosition[finger], 0f);
	}

	private bool checkContinueSpawning(int finger)
	{
		if (!this._touching[finger])
		{
			this.finishSpawn(finger, true);
			return false;
		}
		return true;
	}

	public void spawnUnit(int finger, bool cancel = false)
	{
		// When the finger is no longer touching, this returns before the timer is reset. The timer
		// stays at zero or below, so Update counts the finger as idle.
		if (!this.checkContinueSpawning(finger))
		{
			return;
		}
		if (this.canSpawn(finger))
		{
			// The world position is snapped to a grid cell, and BattleMap decides whether a unit
			// can actually go there.
			Point p = GridExtensions.worldSpaceToGridSpace(this._touchPosition[finger], Constants.BATTLE_MAP_GRID_SPACE);
			SingletonMono<BattleMap>.Instance.tryToSpawnUnit(p);
		}
		// A point outside the area still reschedules the timer, so a finger that slides back
		// inside resumes spawning.
		if (!cancel)
		{
			this._timeStamps[finger] = this._frequencySpawnUnit;
		}
	}

	private void Update()
	{
		if (!this._enable)
		{
			return;
		}
		this._fingerNoUsed = 0;
		this._finger = 0;
		while (this._finger < this._maxFingers)
		{
			// Example with the defaults: a held finger counts 1.0 down to zero, beginSpawn places
			// a unit and sets 0.1, and then the else branch below places another unit every 0.1 s.
			if (this._timeStamps[this._finger] > 0f)
			{
				this._timeStamps[this._finger] -= Time.deltaTime;
				if (!this._spawning[this._finger])
				{
					if (this._timeStamps[this._finger] <= 0f)
					{
						this.beginSpawn(this._finger);
					}
				}
				else if (this._timeStamps[this._finger] <= 0f)
				{
					this._timeStamps[this._finger] = 0f;
					this.spawnUnit(this._finger, false);
				}
			}
			else
			{
				this._fingerNoUsed++;
			}
			// The count reaches _maxFingers only on the last pass and only when every finger is
			// idle. Update then stops working until a new touch lands inside the area.
			if (this._fingerNoUsed >= this._maxFingers)
			{
				this.setEnable(false);
			}
			this._finger++;
		}
	}

	public void setEnable(bool enable)
	{
		this._enable = enable;
		if (!this._enable)
		{
			this._anySpawning = false;
		}
	}

	public void checkAnySpawning()
	{
		this._anySpawning = false;
		this._finger = 0;
		while (!this._anySpawning && this._finger < this._maxFingers)
		{
			this._anySpawning |= this._spawning[this._finger];
			this._finger++;
		}
	}
}
