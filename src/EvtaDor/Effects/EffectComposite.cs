/*
 * Base for effects that own an ordered list of subeffects. Processing, pausing, argument updates
 * and inactivation are all applied to every child. Each loop walks the list from the end toward
 * the start, so removing a finished child does not shift the children still to visit. A child that
 * completes or fails is terminated and dropped. The composite reports completed once the list is
 * empty. Messages and render go only to the first child.
 */
using UnityEngine;
using System.Collections.Generic;
using Cocos2D;

namespace EvtaDor.Effects
{
    /// ABSTRACT EFFECT COMPOSITE
    public abstract class EffectComposite : EffectSimple
    {
        // SUBGOAL QUEUE
        protected List<EffectSimple> subEffects;

        // CONSTRUCTORS
        public EffectComposite(int id, EffectModel type, EffectArgs args, bool paused) :
        base(id, type, args, paused)
        {
            subEffects = new List<EffectSimple>(1);
        }

        /// COMMON
        /// <summary>
        /// Adds a subeffect to the current effect's queue. 
        /// </summary>
        /// <param name="e">Effect.</param>
        public override void addSubeffect(EffectSimple e)
        { 
            subEffects.Add(e);
        }

        /// <summary>
        /// Cleans the subeffects queue by terminating all subeffects.
        /// </summary>
        public void removeAllSubeffects()
        {
            // This applies per-child termination rules and then empties the list. It does not
            // change this composite's own status.
            int i = subEffects.Count;
            while (i-- > 0)
            {
                mayTerminateEffect(subEffects[i]);
            }
            subEffects.Clear();
        }

        protected void mayTerminateEffect(EffectSimple e)
        {
            // A child that was paused before it ever activated has set up nothing, so terminate is
            // skipped for it. A child that was paused while active is terminated.
            if (e.isPaused())
            {
                if (!e.wasPauseWhenInactive())
                {
                    e.terminate();
                }
            } 
            else if (!e.isInactive())
            {
                e.terminate();
            }
        }

        protected EffectStatus processSubeffects()
        {
            int i = subEffects.Count;
            while(i-- > 0)
            {
                // Paused children are skipped but kept, so they still count toward the composite
                // staying active.
                if (!subEffects[i].isPaused())
                {
                    EffectStatus statuss = subEffects[i].process();
                    if (statuss == EffectStatus.completed || statuss == EffectStatus.failed)
                    {
                        subEffects[i].terminate();
                        subEffects.RemoveAt(i);
                    }
                }
            }

            // Anything left
            return subEffects.Count > 0 ? EffectStatus.active : EffectStatus.completed;
        }

        public override void inactivate()
        {
            // The composite is marked inactive first. Each child is then inactivated too, so all
            // of them re-run activate on their next process call.
            base.inactivate();

            inactivateAllSubEffects();
        }

        protected void inactivateAllSubEffects()
        {
            int i = subEffects.Count;
            while(i-- > 0)
            {
                subEffects[i].inactivate();
            }
        }

        protected void pauseAllSubEffects(bool pause)
        {
            int i = subEffects.Count;
            while(i-- > 0)
            {
                subEffects[i].onEffectPause(pause);
            }
        }

        protected void updateAllSubEffectsArgsPair(EffectArgsPair argsPair)
        {
            int i = subEffects.Count;
            while(i-- > 0)
            {
                subEffects[i].onEffectArgsPairUpdated(argsPair);
            }
        }

        protected bool forwardMessageToFrontMostSubgoal(Telegram msg)
        {
            if (subEffects.Count > 0)
            {
                // The front-most subeffect is the earliest one added, at index 0.
                return subEffects[0].handleMessage(msg);
            }

            return false;
        }

        public override bool handleMessage(Telegram msg)
        {
            return forwardMessageToFrontMostSubgoal(msg);
        }

        public override void renderAtPos(ref Vector2 pos)
        {
            base.renderAtPos(ref pos);

            // Children are drawn indented 12 units to the right, and the indent is undone
            // afterwards so siblings line up.
            pos.x += 12;
            for(int i=0; i != subEffects.Count; i++)
            {
                subEffects[i].renderAtPos(ref pos);
            }
            pos.x -= 12;
        }

        public override void render()
        {
            if (subEffects.Count > 0)
            {
                subEffects[0].render();
            }
        }
    }
}
