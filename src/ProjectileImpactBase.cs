/// <summary>
/// Plays the configured hit effect at the projectile's center once per damage ring. It always plays
/// for damageRadius, and again for damageRadius2 and damageRadius3 only when each is above zero.
/// Every call carries the projectile's id, that ring's radius and the center x and y, so radii of
/// 3, 0 and 5 trigger two effects, not three. Subclasses pass the effect name to the constructor
/// and may override impact.
/// </summary>
public abstract class ProjectileImpactBase
{
	protected string hitEffect;

	protected ProjectileImpactBase(string hitEffect)
	{
		this.hitEffect = hitEffect;
	}

	public virtual void impact(Projectile projectile)
	{
		Locator.getEffectSys().playEffect(hitEffect, new EffectArgs
		{
			{
				EffKey.owner_id,
				projectile.getID()
			},
			{
				EffKey.radius,
				projectile.damageRadius
			},
			{
				EffKey.origin_x,
				projectile.getCenter().x
			},
			{
				EffKey.origin_y,
				projectile.getCenter().y
			}
		}, false);
		if (projectile.damageRadius2 > 0)
		{
			Locator.getEffectSys().playEffect(hitEffect, new EffectArgs
			{
				{
					EffKey.owner_id,
					projectile.getID()
				},
				{
					EffKey.radius,
					projectile.damageRadius2
				},
				{
					EffKey.origin_x,
					projectile.getCenter().x
				},
				{
					EffKey.origin_y,
					projectile.getCenter().y
				}
			}, false);
		}
		if (projectile.damageRadius3 > 0)
		{
			Locator.getEffectSys().playEffect(hitEffect, new EffectArgs
			{
				{
					EffKey.owner_id,
					projectile.getID()
				},
				{
					EffKey.radius,
					projectile.damageRadius3
				},
				{
					EffKey.origin_x,
					projectile.getCenter().x
				},
				{
					EffKey.origin_y,
					projectile.getCenter().y
				}
			}, false);
		}
	}
}
