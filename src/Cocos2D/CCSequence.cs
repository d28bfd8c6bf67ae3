/*
 * Runs actions one after the other; its duration is the sum of theirs. Update(time) maps the
 * sequence's time onto the actions: each action is started when the time reaches its slot, gets
 * Update(1) and Stop when the time passes the slot's end, and in between gets its own share of
 * the time. Instant actions (callbacks) run when the time reaches their place. Update(1) runs
 * every action not yet finished.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Cocos2D
{
    public class CCSequence : CCActionInterval
    {
        protected CCFiniteTimeAction[] m_pActions;

        // Start time of each action within the sequence, in seconds.
        private float[] m_pStarts;

        // Index of the action running now, and whether it was started.
        private int m_nCurrent;
        private bool m_bCurrentStarted;

        // Counts the starts, so that Update notices when a callback restarted this sequence.
        private int m_nRun;

        /// <summary>
        /// Two-action form; either may be typed only as a CCAction.
        /// </summary>
        public CCSequence(CCAction action1, CCAction action2)
        {
            InitWithActions(new CCAction[] { action1, action2 });
        }

        public CCSequence(params CCFiniteTimeAction[] actions)
        {
            InitWithActions(actions);
        }

        protected CCSequence(CCSequence sequence)
            : base(sequence)
        {
            CCAction[] copies = new CCAction[sequence.m_pActions.Length];
            for (int i = 0; i < copies.Length; i++)
            {
                copies[i] = sequence.m_pActions[i].Copy();
            }
            InitWithActions(copies);
        }

        protected bool InitWithActions(CCAction[] actions)
        {
            List<CCFiniteTimeAction> list = new List<CCFiniteTimeAction>(actions.Length);
            for (int i = 0; i < actions.Length; i++)
            {
                CCFiniteTimeAction action = actions[i] as CCFiniteTimeAction;
                if (action == null)
                {
                    Debug.LogError("CCSequence: action " + i + " is null or has no duration; it is left out");
                    continue;
                }
                list.Add(action);
            }
            m_pActions = list.ToArray();
            m_pStarts = new float[m_pActions.Length];
            float duration = 0f;
            for (int i = 0; i < m_pActions.Length; i++)
            {
                m_pStarts[i] = duration;
                duration += m_pActions[i].Duration;
            }
            return InitWithDuration(duration);
        }

        public override object Copy(ICCCopyable zone)
        {
            if (zone != null)
            {
                CCSequence sequence = (CCSequence)zone;
                base.Copy(zone);
                CCAction[] copies = new CCAction[m_pActions.Length];
                for (int i = 0; i < copies.Length; i++)
                {
                    copies[i] = m_pActions[i].Copy();
                }
                sequence.InitWithActions(copies);
                return sequence;
            }
            return new CCSequence(this);
        }

        protected internal override void StartWithTarget(Component target)
        {
            base.StartWithTarget(target);
            m_nCurrent = 0;
            m_bCurrentStarted = false;
            m_nRun++;
        }

        public override void Stop()
        {
            if (m_bCurrentStarted && m_nCurrent < m_pActions.Length)
            {
                m_pActions[m_nCurrent].Stop();
            }
            m_bCurrentStarted = false;
            base.Stop();
        }

        public override void Update(float time)
        {
            int run = m_nRun;
            float now = time * m_fDuration;
            while (m_nCurrent < m_pActions.Length)
            {
                CCFiniteTimeAction action = m_pActions[m_nCurrent];
                if (!m_bCurrentStarted)
                {
                    m_bCurrentStarted = true;
                    action.StartWithTarget(m_pTarget);
                }

                float start = m_pStarts[m_nCurrent];
                float duration = action.Duration;
                if (time >= 1f || now >= start + duration)
                {
                    // Example: actions of 0.2 and 0.3 s; at time 0.5 (0.25 s) the first has
                    // ended and the second gets Update(0.05 / 0.3).
                    m_nCurrent++;
                    m_bCurrentStarted = false;
                    action.Update(1f);
                    action.Stop();
                    if (run != m_nRun || m_pTarget == null)
                    {
                        // A callback stopped or restarted this sequence.
                        return;
                    }
                    continue;
                }

                action.Update(duration > 0f ? (now - start) / duration : 1f);
                break;
            }
        }

        public override CCFiniteTimeAction Reverse()
        {
            CCFiniteTimeAction[] reversed = new CCFiniteTimeAction[m_pActions.Length];
            for (int i = 0; i < m_pActions.Length; i++)
            {
                reversed[m_pActions.Length - 1 - i] = m_pActions[i].Reverse();
            }
            return new CCSequence(reversed);
        }
    }
}
