/*
 * A one-shot effect that starts a sprite action on its owner unit. The action is keyed by this
 * effect's model, and the effect completes inside the same first process call. Terminate, pause
 * and argument updates do nothing.
 */
using EvtaDor.Effects;

namespace EvtaDor.Effects
{
    public class HeroScaleAnimEffect : EffectSimple
    {
        UnityEngine.Color startColor;
        UnityEngine.SpriteRenderer spRenderer;

        public HeroScaleAnimEffect(int id, EffectModel effectModel, EffectArgs args, bool paused, AnimationEffect parent) : base(id, effectModel, args, paused)
        {
        }

        public override void activate()
        {
            int ownerId = (int)effectArgs[EffKey.owner_id];
            // The owner id argument is truncated to an int, and the entity it resolves to is cast
            // to Unit.
            Unit u = (Unit)Singleton<EntityManager>.Instance.getEntityFromID(ownerId);
            // The action gets a fresh, empty argument set rather than this effect's arguments.
            u.spriteActionTool.addAction(effectModel.Effect, new EffectArgs());
            status = EffectStatus.completed;
        }

        public override EffectStatus process()
        {
            activateIfInactive();
            return status;
        }

        public override void terminate()
        {
        }

        private void effectComplete()
        {
            status = EffectStatus.completed;
        }

        public override void onEffectPause(bool pause)
        {
        }

        public override void onEffectArgsPairUpdated(EffectArgsPair argsPair)
        {
        }
    }
}
