/*
 * Runs the actions. AddAction starts an action on a target (a Component); every Update(dt) steps
 * each running action of each target that is not paused, in the order they were added, and drops
 * an action once it is done (after its Stop). A target that has been destroyed is dropped with
 * its actions. A removed action is stopped too, so it does nothing more even when it is removed
 * by a callback in its own step (the rest of a sequence is not run); the callers put the target's
 * other state (colour, scale) back themselves.
 *
 * Nothing ticks the manager until scheduleUpdate is called (the start flow does so once loading
 * is over): it makes a hidden object whose Update calls the manager's Update with the frame's
 * Time.deltaTime. The object survives scene loads; when it is destroyed all the same (a reload
 * destroys every object), the next scheduleUpdate makes a new one. reset drops every action and
 * tells the listeners of onReset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cocos2D
{
    public class CCActionManager : Singleton<CCActionManager>
    {
        // The actions of one target.
        private class HashElement
        {
            public Component target;
            public List<CCAction> actions = new List<CCAction>(2);
            public bool paused;
            public bool removed;
        }

        // The hidden component that ticks the manager once a frame.
        private class UpdateDriver : MonoBehaviour
        {
            public CCActionManager manager;

            void Update()
            {
                if (manager != null)
                {
                    manager.Update(Time.deltaTime);
                }
            }

            void OnDestroy()
            {
                if (manager != null && manager.m_pDriver == this)
                {
                    manager.m_pDriver = null;
                }
            }
        }

        // Targets in the order they got their first action; the map finds them by reference
        // (a destroyed target compares equal to null but is still found).
        private readonly List<HashElement> m_pTargets = new List<HashElement>();
        private readonly Dictionary<Component, HashElement> m_pTargetMap =
            new Dictionary<Component, HashElement>(ReferenceEqualityComparer.Instance);

        // Reused by Update so that a tick allocates nothing.
        private readonly List<HashElement> m_pElementsToStep = new List<HashElement>();
        private readonly List<CCAction> m_pActionsToStep = new List<CCAction>();

        private UpdateDriver m_pDriver;

        public event Action onReset;

        // Adding and removing

        /// <summary>
        /// Starts the action on the target. paused applies only when the target has no running
        /// action yet; otherwise the target keeps its paused state.
        /// </summary>
        public void AddAction(CCAction action, Component target, bool paused = false)
        {
            if (action == null || target == null)
            {
                Debug.LogError("CCActionManager.AddAction: the action or the target is null (target: " + target + ")");
                return;
            }

            HashElement element;
            if (!m_pTargetMap.TryGetValue(target, out element))
            {
                element = new HashElement();
                element.target = target;
                element.paused = paused;
                m_pTargetMap.Add(target, element);
                m_pTargets.Add(element);
            }
            if (element.actions.Contains(action))
            {
                Debug.LogError("CCActionManager.AddAction: the action is already running on " + target);
                return;
            }
            element.actions.Add(action);
            action.StartWithTarget(target);
        }

        public void RemoveAllActionsFromTarget(Component target)
        {
            if ((object)target == null)
            {
                return;
            }
            HashElement element;
            if (m_pTargetMap.TryGetValue(target, out element))
            {
                removeElement(element);
            }
        }

        /// <summary>
        /// Removes the first running action of the target with this tag.
        /// </summary>
        public void RemoveActionByTag(int tag, Component target)
        {
            if ((object)target == null)
            {
                return;
            }
            HashElement element;
            if (!m_pTargetMap.TryGetValue(target, out element))
            {
                return;
            }
            for (int i = 0; i < element.actions.Count; i++)
            {
                CCAction action = element.actions[i];
                if (action.Tag == tag)
                {
                    element.actions.RemoveAt(i);
                    action.Stop();
                    break;
                }
            }
            if (element.actions.Count == 0)
            {
                removeElement(element);
            }
        }

        public int NumberOfRunningActionsInTarget(Component target)
        {
            if ((object)target == null)
            {
                return 0;
            }
            HashElement element;
            if (m_pTargetMap.TryGetValue(target, out element))
            {
                return element.actions.Count;
            }
            return 0;
        }

        // Pausing

        public void PauseTarget(Component target)
        {
            HashElement element;
            if ((object)target != null && m_pTargetMap.TryGetValue(target, out element))
            {
                element.paused = true;
            }
        }

        public void ResumeTarget(Component target)
        {
            HashElement element;
            if ((object)target != null && m_pTargetMap.TryGetValue(target, out element))
            {
                element.paused = false;
            }
        }

        // Ticking

        /// <summary>
        /// Makes the manager tick every frame; calling it again while it ticks changes nothing.
        /// </summary>
        public void scheduleUpdate()
        {
            if (m_pDriver != null)
            {
                return;
            }
            GameObject go = new GameObject(GetType().Name);
            UnityEngine.Object.DontDestroyOnLoad(go);
            m_pDriver = go.AddComponent<UpdateDriver>();
            m_pDriver.manager = this;
        }

        /// <summary>
        /// Steps every running action of every target that is not paused by dt seconds. Actions
        /// added during the tick are first stepped on the next one.
        /// </summary>
        public void Update(float dt)
        {
            m_pElementsToStep.Clear();
            m_pElementsToStep.AddRange(m_pTargets);
            for (int i = 0; i < m_pElementsToStep.Count; i++)
            {
                HashElement element = m_pElementsToStep[i];
                if (element.removed)
                {
                    continue;
                }
                if (element.target == null)
                {
                    // Destroyed.
                    removeElement(element);
                    continue;
                }
                if (element.paused)
                {
                    continue;
                }

                m_pActionsToStep.Clear();
                m_pActionsToStep.AddRange(element.actions);
                for (int j = 0; j < m_pActionsToStep.Count; j++)
                {
                    CCAction action = m_pActionsToStep[j];
                    // An action removed by an earlier one's callback is not stepped.
                    if (element.removed || !element.actions.Contains(action))
                    {
                        continue;
                    }
                    action.Step(dt);
                    if (action.IsDone && !element.removed && element.actions.Remove(action))
                    {
                        action.Stop();
                    }
                }
                m_pActionsToStep.Clear();

                if (!element.removed && element.actions.Count == 0)
                {
                    removeElement(element);
                }
            }
            m_pElementsToStep.Clear();
        }

        private void removeElement(HashElement element)
        {
            if (element.removed)
            {
                return;
            }
            element.removed = true;
            CCAction[] actions = element.actions.ToArray();
            element.actions.Clear();
            m_pTargets.Remove(element);
            m_pTargetMap.Remove(element.target);
            for (int i = 0; i < actions.Length; i++)
            {
                actions[i].Stop();
            }
        }
    }
}
