/*
 * An effect that turns active on its first process call and then reports active until its owner
 * terminates it. Its private helpers drive the effect's sprite through the battle action manager.
 * One tints the sprite. One schedules completion after a delay. One blinks the sprite's alpha near
 * the end of a duration and then marks the effect completed.
 */
using Cocos2D;
using EvtaDor.Effects;
using UnityEngine;

namespace EvtaDor.Effects
{
    public class AffectPropsAnimEffect : EffectSimple
    {
        Color startColor;

        public AffectPropsAnimEffect(int id, EffectModel effectModel, EffectArgs args, bool paused, AnimationEffect parent) : base(id, effectModel, args, paused)
        {
        }

        public override void activate()
        {
            status = EffectStatus.active;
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

        private void color(Color c, SpriteRenderer spR)
        {
            spR.color = c;
        }

        private void completeAt(float duration, SpriteRenderer spR)
        {
            CCCallFunc f = new CCCallFunc(effectComplete);
            CCSequence seq = new CCSequence(new CCDelayTime(duration), f);
            // The delay-then-complete sequence carries the effect id as its tag.
            seq.Tag = id;

            Singleton<CCActionManagerBattle>.Instance.AddAction(seq, spR);
        }

        private void fadeOutColor(float duration, SpriteRenderer spR)
        {
            
        }

        private void blink(float duration, SpriteRenderer spR)
        {
            // The blink takes 3 seconds with 10 blinks and is placed at the end of the duration.
            // For example, a duration of 5 gives 2 seconds of waiting and then 3 seconds of
            // blinking before completion.
            float toalToBlink = 3;
            uint numBlinks = 10;
            CCAlphaBlink blink = new CCAlphaBlink(toalToBlink, numBlinks);
            CCFiniteTimeAction waitUntilDuration = new CCDelayTime(duration-toalToBlink);
            CCCallFunc f = new CCCallFunc(effectComplete);

            Singleton<CCActionManagerBattle>.Instance.AddAction(new CCSequence(waitUntilDuration, blink, f), spR);
        }
    }
}
