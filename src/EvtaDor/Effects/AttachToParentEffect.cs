/*
 * A composite effect that makes an animation object follow a battle entity and runs its subeffects
 * while the entity lives. On activation it resolves the entity from the attach_to_parent argument.
 * Each process call then moves the animation's transform to the entity's blocking center and steps
 * the subeffects. The effect completes when the entity dies or when no subeffects remain. Pause
 * and argument updates are forwarded to every subeffect.
 */
using EvtaDor.Effects;
using UnityEngine;

namespace EvtaDor.Effects
{
    public class AttachToParentEffect : EffectComposite
    {
        private BattleMapGameEntity parent;
        private AnimationEffect animEffParent;

        public AttachToParentEffect(int id, EffectModel effectModel, EffectArgs args, bool paused, AnimationEffect animEffParent) 
            : base(id, effectModel, args, paused)
        {
            this.animEffParent = animEffParent;
        }

        public override void activate()
        {
            // The entity id is stored as a float argument and truncated to an int.
            int entityId = (int) effectArgs[EffKey.attach_to_parent];
            parent = (BattleMapGameEntity) Singleton<EntityManager>.Instance.getEntityFromID(entityId);

            status = EffectStatus.active;
        }

        public override EffectStatus process()
        {
            // This runs before the death check so that parent is resolved on the first call.
            activateIfInactive();
            if (parent.isDead())
            {
                // The subeffects are not stepped here. Removing them is left to terminate.
                return EffectStatus.completed;
            }

            // Just to avoid passing arguments over and over
            UnityEngine.Vector2 pos = parent.getBlockingCenter();
            CSTransform.setPosition(animEffParent.AEOb.transAE, pos);

            return processSubeffects();
        }

        public override void terminate()
        {
            // Subeffects are terminated according to their pause state, and then the list is
            // cleared.
            removeAllSubeffects();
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
