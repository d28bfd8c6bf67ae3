/*
 * Draws an animated beam from an owner entity to a target entity. The beam is tinted by a phase
 * value and kept at the top sorting order. Activation fixes the start point, starts a looping
 * "beam" animation on the sprite, and applies the current target and phase. Later argument updates
 * can switch the target or recolour the beam. Process re-stretches the beam toward the target's
 * current center only when the regulator is ready. Pausing freezes the animation and moves the
 * sprite off screen. The effect never completes on its own.
 */
using Cocos2D;
using UnityEngine;

namespace EvtaDor.Effects
{
    public class BeamEffect : EffectSimple
    {
        private BattleMapGameEntity target;
        private int phase;
        private Regulator regulator;
        private UnityEngine.Vector2 from;
        private AnimationEffect parent;

        public BeamEffect(int id, EffectModel effectModel, EffectArgs args, bool paused, AnimationEffect parent) 
            : base(id, effectModel, args, paused)
        {
            this.parent = parent;
        }

        public override void activate()
        {
            regulator = new Regulator(100, Regulator.RegulatorType.REGULATOR_TIME, true);

            int ownerId = (int)effectArgs[EffKey.owner_id];

            BattleMapGameEntity owner = (BattleMapGameEntity) Singleton<EntityManager>.Instance.getEntityFromID(ownerId);
            // The start point is fixed at activation, 0.9 units above the owner's blocking center.
            // Owner movement afterwards is not followed.
            from = owner.getBlockingCenter();
            from.y += 0.9f;

            loadAnimation();
            // A phase of -1 makes the next call apply the colour unless the phase argument is
            // itself -1. That call runs with null because it reads only effectArgs.
            phase = -1;
            onEffectArgsPairUpdated(null);

            status = EffectStatus.active;
            // 32767 is the largest sorting order Unity accepts, so the beam draws above other
            // sprites in its layer.
            parent.setSortingOrder(32767);
        }

        public override EffectStatus process()
        {
            activateIfInactive();
            if (regulator.isReady())
            {
                // The target's center is re-read each time, so the beam end tracks a moving
                // target.
                parent.setPos(from, target.getCenter());
            }

            return status;
        }

        public override void terminate()
        {
            Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(parent.AEOb.sprAE);
        }

        private void loadAnimation()
        {
            Prot2DSpriteCache sC = SpriteCache<Prot2DSpriteCache>.Instance;
            SpriteInfo si = sC.spriteInfo("units_projectiles_carts");
            SpriteInfo.AnimationInfo ai = si.animationsDic["beam"];
            string[] animNames = ai.animFrameNames;
            Sprite[] newAnimFrames = new UnityEngine.Sprite[animNames.Length];
            for (int i = 0; i < animNames.Length; i++)
            {
                newAnimFrames[i] = sC.spriteFrameByName(animNames[i], si.virtualName);
            }

            SpriteAnimation actStandAnimation = new SpriteAnimation(newAnimFrames, true, 0.3f
                , 60, -1);

            CCAnimate act = new CCAnimate(actStandAnimation, 0);
            CCRepeatForever effectAnim = new CCRepeatForever(act);

            Singleton<CCActionManager>.Instance.AddAction(effectAnim, parent.AEOb.sprAE);
        }

        public override void onEffectArgsPairUpdated(EffectArgsPair args)
        {
            int targetId = (int)effectArgs[EffKey.target_id];
            // The cached entity is kept when the id is unchanged, which avoids a lookup on every
            // update.
            target = target != null && target.getID() == targetId ? target :
            (BattleMapGameEntity)Singleton<EntityManager>.Instance.getEntityFromID(targetId);

            // Update color if necessary
            int newPhase = (int)effectArgs[EffKey.phase];
            if (phase != newPhase)
            {
                parent.AEOb.sprAE.color = ColorExtensions.getManaChargePhaseColor(newPhase);
                phase = newPhase;
            }
        }

        public override void onEffectPause(bool pause)
        {
            if (pause)
            {
                Singleton<CCActionManager>.Instance.PauseTarget(parent.AEOb.sprAE);
                // Moving the sprite to (-1000, -1000) hides it while paused.
                parent.AEOb.transAE.position = new UnityEngine.Vector2(-1000,-1000);
            } else
            {
                Singleton<CCActionManager>.Instance.ResumeTarget(parent.AEOb.sprAE);
                // Forces the regulator ready so the next process call puts the beam back in place
                // at once.
                regulator.setReady();
            }
        }
    }
}
