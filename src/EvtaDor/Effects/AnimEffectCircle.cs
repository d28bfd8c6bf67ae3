/*
 * Draws a tinted circle sprite for an animation effect at a position and radius taken from the
 * effect arguments. On first process, activate sets the sprite, its position and its scale. It
 * then looks up per-model props in AEL.circleEffects and schedules one of three endings on the
 * battle action manager. Each ending finishes by calling effectComplete, which is what moves the
 * effect from active to completed. Terminating while still active removes every scheduled action
 * from the sprite.
 */
using Cocos2D;
using UnityEngine;

namespace EvtaDor.Effects
{
    /// <summary>
    /// Per-circle settings: how long it lasts, how it ends (none, blink or fade_out) and its tint.
    /// </summary>
    public struct StaticCircleProps
    {
        public float duration;
        public EffKey endEff;
        public Color c;

        public StaticCircleProps(float duration, EffKey endEff, Color c)
        {
            this.duration = duration;
            this.endEff = endEff;
            this.c = c;
        }
    }
    public class AnimEffectCircle : EffectSimple
    {
        private AnimationEffect parent;

        public AnimEffectCircle(int id, EffectModel effectModel, EffectArgs args, bool paused, AnimationEffect parent) 
            : base(id, effectModel, args, paused)
        {
            this.parent = parent;
        }

        public override void activate()
        {
            parent.AEOb.sprAE.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getBuildingSprite("circle");

            // The radius is truncated to an int before scaling, so 2.7 becomes 2.
            int radius = (int)effectArgs[EffKey.radius];
            float orgX = effectArgs[EffKey.origin_x];
            float orgY = effectArgs[EffKey.origin_y];

            // The scale is twice the ellipse radius from TileUtils for that tile radius.
            Vector2 scale = TileUtils.elipseRadius(radius, 1) * 2;

            CSTransform.setPosition(parent.AEOb.transAE, orgX, orgY);
            CSTransform.setScale(parent.AEOb.transAE, scale);

            AEL.StaticCircleProps scp = AEL.circleEffects[effectModel.Effect];
            // A duration of 0 in the props table means the duration comes from the effect
            // arguments instead.
            if (scp.duration == 0)
            {
                scp.duration = effectArgs[EffKey.duration];
            }

            color(scp.c, parent.AEOb.sprAE);

            // An end key other than these three schedules nothing, so the effect stays active
            // until terminated.
            switch (scp.endEff)
            {
                case EffKey.none:
                    completeAt(scp.duration, parent.AEOb.sprAE);
                    break;
                case EffKey.blink:
                    blink(scp.duration, parent.AEOb.sprAE);
                    break;
                case EffKey.fade_out:
                    fadeOut(scp.duration, parent.AEOb.sprAE);
                    break;
            }

            status = EffectStatus.active;
        }

        public override EffectStatus process()
        {
            activateIfInactive();
            return status;
        }

        public override void terminate()
        {
            // Only an active effect has scheduled actions on the sprite. An inactive or paused one
            // is skipped.
            if (status == EffectStatus.active)
            {
                Singleton<CCActionManagerBattle>.Instance.RemoveAllActionsFromTarget(parent.AEOb.sprAE);
            }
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

        private void color(Color c, SpriteRenderer spR)
        {
            spR.color = c;
        }

        private void completeAt(float duration, SpriteRenderer spR)
        {
            CCCallFunc f = new CCCallFunc(effectComplete);
            CCSequence seq = new CCSequence(new CCDelayTime(duration), f);
            seq.Tag = id;

            Singleton<CCActionManagerBattle>.Instance.AddAction(seq, spR);
        }

        private void fadeOut(float duration, SpriteRenderer spR)
        {
            CCCallFunc f = new CCCallFunc(effectComplete);
            // Waits the full duration, fades to zero opacity over 1 second, and then completes.
            // The visible time is therefore duration plus 1.
            Singleton<CCActionManagerBattle>.Instance.AddAction(new CCSequence(
                new CCDelayTime(duration),
                new CCFadeTo(1, 0),
                f    
            ), spR);
        }

        private void blink(float duration, SpriteRenderer spR)
        {
            float toalToBlink = 3;
            uint numBlinks = 10;
            // The 3-second, 10-blink phase is fitted to end at the duration. For example, a
            // duration of 4 waits 1 second first.
            CCAlphaBlink blink = new CCAlphaBlink(toalToBlink, numBlinks);
            CCFiniteTimeAction waitUntilDuration = new CCDelayTime(duration-toalToBlink);
            CCCallFunc f = new CCCallFunc(effectComplete);

            Singleton<CCActionManagerBattle>.Instance.AddAction(new CCSequence(waitUntilDuration, blink, f), spR);
        }
    }
}
