/*
 * Casts a spell at the grid cell where a touch is released, unless the camera was panned during
 * the gesture. The world position is updated on began and on each move, and the pan flag is set
 * while moving. Every handler returns false, so other listeners still receive each touch.
 */
using UnityEngine;

public class TouchOnSpells : TouchDelegate
{
	private Vector3 _touchWorldPos;

    private bool _cameraMoved;

    void Start()
	{
		_touchWorldPos = Vector3.zero;
	}

    public override bool onTouchBegan(TouchData[] touch, TouchController.TouchState state, int numberTouches) {
        _touchWorldPos = Camera.main.ScreenToWorldPoint(touch[0].position);
        setCameraMoved(false);
        return false;
    }

    public override bool onTouchMoved(TouchData[] touch, TouchController.TouchState state, int numberTouches) {
        _touchWorldPos = Camera.main.ScreenToWorldPoint(touch[0].position);

        // Reads the controller's current state rather than the state passed in; once a pan is
        // seen, the flag stays set until the next touch begins.
        if (SingletonMono<TouchController>.Instance.getState() == TouchController.TouchState.MOVING_CAMERA)
        {
            setCameraMoved(true);
        }

        return false;
    }

    public override bool onTouchReleased(TouchData[] touch, TouchController.TouchState state, int numberTouches) {
		if (!cameraMoved())
		{
			// Spawns at the last position seen, converted to map grid space by castSpell.
			castSpell();
        }
        return false;
    }

	public void castSpell()
	{
		Point posMap = GridExtensions.worldSpaceToGridSpace(_touchWorldPos, Constants.BATTLE_MAP_GRID_SPACE);

		SingletonMono<BattleMap>.Instance.tryToSpawnSpell (posMap);
	}

    public void setCameraMoved(bool moved){ _cameraMoved = moved; }
    public bool cameraMoved(){ return _cameraMoved; }
}
