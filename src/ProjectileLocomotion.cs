/*
 * Moves a projectile from its origin toward its target, along a Bezier curve picked by grid offset
 * or along a straight line. Each constructor sets duration as path length divided by the model's
 * Speed. update adds frame time to elapsed, places the projectile and refreshes its grid cell, and
 * isDone reports completion once elapsed reaches duration.
 */
using Cocos2D;
using UnityEngine;

public class BallisticLocomotion : ProjectileLocomotion
{
	public CCBezierConfig bezConfig;

	public BallisticLocomotion(Projectile proj)
		: base(proj)
	{
		Point targetCell = GridExtensions.worldSpaceToGridSpace(proj.targetPos, Constants.BATTLE_MAP_GRID_SPACE);
		Point originCell = GridExtensions.worldSpaceToGridSpace(proj.origin, Constants.BATTLE_MAP_GRID_SPACE);
		Point delta = targetCell - originCell;
		bezConfig = proj.battleMap.getTPS().getBezierConfig(proj.projModel.Name, delta);
		// A curve 10 long at speed 5 gives a duration of 2.
		duration = bezConfig.nPointsLen / proj.projModel.Speed;
	}

	public override void update(float dt)
	{
		elapsed += dt;
		// Past the duration the projectile stays where the last in-range frame put it.
		if (elapsed < duration)
		{
			proj.setPos(bezConfig.lerp(elapsed / duration, proj.origin.x, proj.origin.y));
			proj.updateCellFromPos(Constants.BATTLE_MAP_GRID_SPACE);
		}
	}
}

public class LinealLocomotion : ProjectileLocomotion
{
	private Vector2 desplacement;

	public LinealLocomotion(Projectile proj)
		: base(proj)
	{
		Vector2 toTarget = proj.targetPos - proj.origin;
		// A LifeTime of zero flies exactly to the target; otherwise the path is Speed times
		// LifeTime along the same direction, so speed 4 and lifetime 2 give a path 8 long whatever
		// the target distance.
		if (proj.projModel.LifeTime == 0f)
		{
			desplacement = toTarget;
		}
		else
		{
			float range = proj.projModel.Speed * proj.projModel.LifeTime;
			desplacement = toTarget.normalized * range;
		}
		duration = Utils.fastMagnitude(desplacement.sqrMagnitude) / proj.projModel.Speed;
	}

	public override void update(float dt)
	{
		elapsed += dt;
		proj.setPos(proj.origin + desplacement * elapsed / duration);
		proj.updateCellFromPos(Constants.BATTLE_MAP_GRID_SPACE);
	}
}

public abstract class ProjectileLocomotion
{
	public float duration;

	public float elapsed;

	public Projectile proj;

	public ProjectileLocomotion(Projectile proj)
	{
		this.proj = proj;
	}

	public bool isDone()
	{
		return elapsed >= duration;
	}

	public abstract void update(float dt);
}
