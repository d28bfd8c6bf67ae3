using Cocos2D;
using UnityEngine;

public class BallisticLocomotion : ProjectileLocomotion
{
	public CCBezierConfig bezConfig;

	public BallisticLocomotion(Projectile proj)
		: base(proj)
	{
		Point point = GridExtensions.worldSpaceToGridSpace(proj.targetPos, Constants.BATTLE_MAP_GRID_SPACE);
		Point point2 = GridExtensions.worldSpaceToGridSpace(proj.origin, Constants.BATTLE_MAP_GRID_SPACE);
		Point delta = point - point2;
		bezConfig = proj.battleMap.getTPS().getBezierConfig(proj.projModel.Name, delta);
		duration = bezConfig.nPointsLen / proj.projModel.Speed;
	}

	public override void update(float dt)
	{
		elapsed += dt;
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
		Vector2 b = proj.targetPos - proj.origin;
		if (proj.projModel.LifeTime == 0f)
		{
			desplacement = b;
		}
		else
		{
			float num = proj.projModel.Speed * proj.projModel.LifeTime;
			desplacement = b.normalized * num;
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
