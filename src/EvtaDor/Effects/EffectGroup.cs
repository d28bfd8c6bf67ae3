/*
 * Composite effect that keeps child effects in subEffects. It forwards pause, argument updates,
 * processing and termination to them, and its own status comes from processSubeffects. Children
 * are found by id, tag or model name with linear scans from the end of the list, so the match with
 * the highest index wins when values repeat. Removal either passes the child to mayTerminateEffect
 * and drops it at once, or, when removal arguments are given, sends it a Msg_RemoveEffectWithArgs
 * telegram and leaves it in the list.
 */
using System;
using System.Runtime.CompilerServices;
using Cocos2D;
using EvtaDor.Messages;
using UnityEngine;

namespace EvtaDor.Effects
{
    public class EffectGroup : EffectComposite
    {
        public EffectGroup(int id,
                           EffectModel em,
                           EffectArgs args,
                           bool paused) : base(id, em, args, paused)
        {
        }

        /// <summary>
        /// Nothing to set up here; the group only drives its children.
        /// </summary>
        public override void activate() { }

        public override void terminate() {
            removeAllSubeffects();
        }

        public override void onEffectPause(bool pause) 
        {
            pauseAllSubEffects(pause);
        }

        public override void onEffectArgsPairUpdated(EffectArgsPair args) {
            updateAllSubEffectsArgsPair(args);
        }


        public override EffectStatus process() {
            // The group's status is whatever the children's combined processing reports.
            status = processSubeffects();
            return status;
        }

        public bool isPresent(int id) {
            return indxOf(id) != -1;
        }

        public bool hasAnyEffect(string effectName) {
            // The loop `i-- > 0` visits Count-1 down to 0, and an empty list returns false without
            // entering it.
            for (int i = subEffects.Count; i-- > 0;) {
                if (subEffects[i].getEffectModel().Name == effectName) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns null when no child has this id, so callers must check before use.
        /// </summary>
        public EffectSimple getEffect(int id)
        {
            int indx = indxOf(id);
            if (indx != -1) {
                return subEffects[indx];
            }
            return null;
        }

        /// <summary>
        /// Returns -1 as a not-found sentinel, which every caller tests before indexing.
        /// </summary>
        private int indxOf(int id) {
            for (int i = subEffects.Count; i-- > 0;) {
                if (subEffects[i].getId() == id) {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Same scan as indxOf but matches getTag, so the highest-index child with the tag is
        /// chosen.
        /// </summary>
        private int tagIndxOf(int tag) {
            for (int i = subEffects.Count; i-- > 0;) {
                if (subEffects[i].getTag() == tag) {
                    return i;
                }
            }
            return -1;
        }

        public void updateEffectArgs(int id, EffectArgsPair args) {
            int indx = indxOf(id);
            if (indx != -1) {
                subEffects[indx].updateEffectArgsPair(args);
            }
        }

        public void resumeEffect(int id) {
            int indx = indxOf(id);
            if (indx != -1) {
                subEffects[indx].resumeEffect();
            }
        }

        public void pauseEffect(int id) {
            int indx = indxOf(id);
            if (indx != -1) {
                subEffects[indx].pauseEffect();
            }
        }

        public void removeEffect(int id, EffectArgs effectArgs = null)
        {
            int indx = indxOf(id);
            if(indx != -1)
            {
                // With no arguments, the child goes through mayTerminateEffect before RemoveAt
                // drops it from the list.
                if (effectArgs == null) {
                    mayTerminateEffect(subEffects[indx]);
                    subEffects.RemoveAt(indx);
                }
                else {
                    // With arguments, removal is left to the child: it receives the telegram with
                    // zero header values and stays in subEffects.
                    Telegram tel = new Telegram(0, 0, 0, MessageType.Msg_RemoveEffectWithArgs, effectArgs);
                    subEffects[indx].handleMessage(tel);
                }
            }
        }


        public void removeEffectByTag(int tag, EffectArgs effectArgs = null) {
            int indx = tagIndxOf(tag);
            if (indx != -1) {
                if (effectArgs == null) {
                    mayTerminateEffect(subEffects[indx]);
                    subEffects.RemoveAt(indx);
                }
                else {
                    Telegram tel = new Telegram(0, 0, 0, MessageType.Msg_RemoveEffectWithArgs, effectArgs);
                    subEffects[indx].handleMessage(tel);
                }
            }
        }


        public void removeAllEffectByName(string name, EffectArgs args = null) 
        {
            // Iterating backwards keeps indices valid after RemoveAt. With matches at 2 and 0,
            // removing 2 does not shift 0.
            for (int i = subEffects.Count; i-- > 0;) 
            {
                if (subEffects[i].getEffectModel().Name.Equals(name)) 
                {
                    if (args == null) 
                    {
                        mayTerminateEffect(subEffects[i]);
                        subEffects.RemoveAt(i);
                    }
                    else {
                        Telegram tel = new Telegram(0, 0, 0, MessageType.Msg_RemoveEffectWithArgs, args);
                        subEffects[i].handleMessage(tel);
                    }
                }
            }
        }


    }
}
