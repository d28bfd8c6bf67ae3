/*
 * Places one of four arrows around a building and moves it whenever the building's can-build state
 * changes. _pos picks the side. The offset is the direction from the blocking centre to the entity
 * position, rotated by _angle and scaled by half the width or height in tiles.
 */
using UnityEngine;
using UnityEngine.UI;

public class BHUDMoveArrow : BHUD
{
	public EARROW_POS _pos;
	public enum EARROW_POS : int
	{ 
		TOP = 0, 
		BOT = 1, 
		LEFT = 2, 
		RIGHT = 3
	};

	public float _angle = 30;
	public float _mod = 1.2f;

	//INIT
	public override void init()
	{
		base.init();

		setPositionInMiddleTop();
		show();
	}

	protected override void registerAllListeners()
	{
		_bmEntity.getController().getListeners().addCanBuildListener(moveBuilding, 0);
	}

	public override void unRegisterAllListeners()
	{
		if(_bmEntity != null)
		{
			_bmEntity.getController().getListeners().removeCanBuildListener(moveBuilding);
		}
	}
		
	public override void setPositionInMiddleTop()
	{
		Vector3 desp = Vector3.zero;

		//COGEMOS VECTOR DIRECCIÓN
		Vector3 dir = (Vector3)(_bmEntity.getPos() - _bmEntity.getBlockingCenter());
		// Because desp starts as -dir, the final position getPos() + desp begins at the blocking
		// centre, and the rotated offset is added to it.
		desp = -dir;
		// If the position equals the blocking centre, dir is zero and every arrow lands on the
		// centre.
		dir.Normalize();

		//GIRAMOS VECTOR DIRECCIÓN
		switch(_pos)
		{
		case EARROW_POS.TOP:
			dir = Quaternion.Euler(0, 0, -_angle) * dir;
			desp += dir * _bmEntity.getWidth() * 0.5f * Constants.HYPOTENUSE_TILE_SIZE * _mod;
			break;
		case EARROW_POS.BOT:
			// With the default _angle of 30, TOP turns the direction by -30 degrees and BOT by
			// -210, which puts BOT on the opposite side.
			dir = Quaternion.Euler(0, 0, -180 - _angle) * dir;
			desp += dir * _bmEntity.getWidth() * 0.5f * Constants.HYPOTENUSE_TILE_SIZE * _mod;
			break;
		case EARROW_POS.RIGHT:
			dir = Quaternion.Euler(0, 0, 180 + _angle) * dir;
			desp += dir * _bmEntity.getHeight() * 0.5f * Constants.HYPOTENUSE_TILE_SIZE * _mod;
			break;
		case EARROW_POS.LEFT:
			dir = Quaternion.Euler(0, 0, _angle) * dir;
			desp += dir * _bmEntity.getHeight() * 0.5f * Constants.HYPOTENUSE_TILE_SIZE * _mod;
			break;
		}

		//ACUTALIZAMOS POSICIÓN
		transform.position = (Vector3)_bmEntity.getPos() + desp;
	}

	//listeners
	private bool moveBuilding(bool canBuild)
	{
		setPositionInMiddleTop();
		return true;
	}

	public bool setShow(bool showSignal)
	{
		if(showSignal == true)
		{
			show();
		}
		else
		{
			hide();
		}
		return true;
	}
}
