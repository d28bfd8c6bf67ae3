/*
 * An effect of the older effect stack shown with a particle system: its subeffect spawns the
 * emitter and hands it over in PSEOb; the effect lasts while the emitter plays and stops and
 * removes it when terminated.
 */
using UnityEngine;

namespace EvtaDor.Effects
{
	public class ParticleEffect : EffectComposite
	{
		public PSEffectComp PSEOb;

		public ParticleEffect(int id, EffectModel effectModel, EffectArgs args, bool paused)
			: base(id, effectModel, args, paused)
		{
		}

		public override void activate()
		{
			status = EffectStatus.active;
		}

		public override EffectStatus process()
		{
			activateIfInactive();
			status = processSubeffects();
			if (status == EffectStatus.completed && PSEOb != null && PSEOb.psAE != null && PSEOb.psAE.isPlaying)
			{
				// the emitter keeps the effect alive until it stops
				status = EffectStatus.active;
			}
			return status;
		}

		public override void terminate()
		{
			removeAllSubeffects();
			if (PSEOb != null)
			{
				if (PSEOb.psAE != null)
				{
					PSEOb.psAE.Stop();
				}
				Object.Destroy(PSEOb.gameObAE);
				PSEOb = null;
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
	}
}
