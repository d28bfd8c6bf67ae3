/*
 * An effect of the older effect stack drawn with one sprite player (AnimEffectComp, AEOb): its
 * subeffects (beam, lighting, circle, mind control ...) animate that sprite, and it places it:
 * setPos stretches the sprite from one point to another, setSortingOrder puts it above or behind
 * the map. It is complete when its subeffects are; terminating it hides the sprite.
 */
using Cocos2D;
using UnityEngine;

namespace EvtaDor.Effects
{
	public class AnimationEffect : EffectComposite
	{
		public AnimEffectComp AEOb;

		public AnimationEffect(int id, EffectModel effectModel, EffectArgs args, bool paused, AnimEffectComp aeOb)
			: base(id, effectModel, args, paused)
		{
			AEOb = aeOb;
		}

		public override void activate()
		{
			if (AEOb != null)
			{
				AEOb.sprAE.enabled = true;
			}
			status = EffectStatus.active;
		}

		public override EffectStatus process()
		{
			activateIfInactive();
			status = processSubeffects();
			return status;
		}

		public override void terminate()
		{
			removeAllSubeffects();
			if (AEOb != null)
			{
				Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(AEOb.sprAE);
				AEOb.sprAE.enabled = false;
			}
		}

		public override void onEffectPause(bool pause)
		{
			pauseAllSubEffects(pause);
		}

		public override void onEffectArgsPairUpdated(EffectArgsPair argsPair)
		{
			updateAllSubEffectsArgsPair(argsPair);
		}

		// Places the sprite half way between from and to, turned towards to and stretched along x
		// to the distance (the sprite is one world unit long at scale 1).
		public void setPos(Vector2 from, Vector2 to)
		{
			Vector2 dif = to - from;
			Vector2 center = from + dif / 2f;
			CSTransform.setPosition(AEOb.transAE, center);
			CSTransform.setRotationZ(AEOb.transAE, Vector2Utils.angleDegree(to, from));
			CSTransform.setScale(AEOb.transAE, Utils.fastMagnitude(dif.x, dif.y), 1f);
		}

		public void setSortingOrder(int order)
		{
			AEOb.sprAE.sortingOrder = order;
		}
	}
}
