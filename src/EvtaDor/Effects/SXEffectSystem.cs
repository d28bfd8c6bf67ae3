/*
 * Runs the effects of a game object. playEffect looks up the EffectModels for an effect name,
 * takes an SXEffect from a static pool or creates one, initialises it with a fresh id and keeps it
 * in a list. Each frame Update steps the running effects and returns completed ones to the pool;
 * removals by id, tag or name take the same path. Awake fetches the audio, particle and visual
 * services from sibling components, and creates the list and the Inactive holder, so it must run
 * before any effect is played. The SXEffect pool and the id counter are static and shared by every
 * instance; OnDestroy empties that pool and SXEffectComponentPool.
 */
using Cocos2D;
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace EvtaDor.Effects
{
    [RequireComponent(typeof(SXAudioSys))]
    [RequireComponent(typeof(SXPartSys))]
    [RequireComponent(typeof(SXVisualSys))]
    public sealed class SXEffectSystem : MonoBehaviour, IEffectSys
    {
        public const bool DEBUG_EFFECTS_ON = false;
        #region SXEffect Pool

        // increase this number if there is more flexible structure, or we need to break this down into multiple stacks
        private static Stack<SXEffect> pool = new Stack<SXEffect>(10);
        #endregion

        #region Fields
        public static EffectArgs emptyArgs = new EffectArgs();

        public readonly EffectMaster EffectMaster = new EffectMaster();

        private List<SXEffect> effects;
        /// <summary>
        /// getNextValidId pre-increments, so ids start at 1 and -1 stays free as the failure value.
        /// </summary>
        private static int nextValidId = 0;
        #endregion

        #region SXBases accessors or properties
        public SXAudioSys AudioSys { get; set; }
        public SXPartSys PartSys { get; set; }
        public SXVisualSys AnimEffSys { get; set; }
        #endregion

        /// <summary>
        /// Holder under this object; ResetNEffectComponent reparents pooled components here.
        /// </summary>
        public Transform Inactive { get; set; }

        void Awake()
        {
            AudioSys = GetComponent<SXAudioSys>();
            PartSys = GetComponent<SXPartSys>();
            AnimEffSys = GetComponent<SXVisualSys>();

            effects = new List<SXEffect>(10);
            Inactive = new GameObject("Inactive").transform;
            Inactive.SetParent(transform);
        }
        bool _destroyed = false;
        /// <summary>
        /// Play an effect. For example visual, audio, or particle effect for given object.
        /// </summary>
        public int playEffect(string effectId, EffectArgs args = null, bool paused = false)
        {
            // An empty name gives -1, the same value callers get when Init fails.
            if (string.IsNullOrEmpty(effectId) || _destroyed) return -1;

            EffectModel[] models = EffectModel.FindByNameAll(effectId);


            SXEffect effect;
            if (pool.Count == 0)
            {
                effect = new GameObject().AddComponent<SXEffect>();
                // Parent is set only when the effect is created; a popped effect keeps the Parent
                // it was created with.
                effect.Parent = this;
            }
            else
                effect = pool.Pop();

            // The id is used up even if Init fails below.
            int id = getNextValidId();

            // A failed Init sends the effect straight back to the pool, so it is never tracked and
            // the caller gets -1.
            if (!effect.Init(id, models, args, paused))
            {
                pool.Push(effect);
                return -1;
            }

            effects.Add(effect);

            return id;
        }
        public void removeEffect(int id, EffectArgs args = null)
        {
            // An unknown id gives -1, which removeAt ignores.
            int indx = idIndxOf(id);
            removeAt(indx, args);
        }

        public void removeEffectByTag(int tag, EffectArgs args = null)
        {
            int indx = tagIndxOf(tag);
            removeAt(indx, args);
        }

        public void removeAllEffectByName(string name, EffectArgs args = null)
        {
            int i = effects.Count;
            // Walks backwards, so removing entry i leaves the indexes still to be visited
            // unchanged.
            while (i-- > 0)
            {
                if (effects[i].EffectName == name)
                    removeAt(i, args);
            }
        }

        /// <summary>
        /// With null args the effect is unlisted, reset and pooled at once. With args it stays
        /// listed and only receives them, so it leaves the list when Update later sees it report
        /// Completed.
        /// </summary>
        private void removeAt(int index, EffectArgs args = null)
        {
            if (index == -1)
                return;

            if(args == null)
            {
                var effect = effects[index];
                // The effect leaves the list before it is reset and pushed, so the list never
                // holds a pooled effect.
                effects.RemoveAt(index);
                effect.ResetEffect();
                pool.Push(effect);
            }
            else
            {
                effects[index].UpdateEffectArgs(args);
            }
        }

        public void removeAllEffects()
        {
            while (effects.Count > 0)
            {
                // Taking the last entry each time avoids shifting the list; null args make each
                // removal immediate.
                removeAt(effects.Count - 1);
            }
        }
        public void updateEffectArgs(int id, EffectArgs args)
        {
            int indx = idIndxOf(id);
            if (indx == -1)
                return;
            var effect = effects[indx];
            effect.UpdateEffectArgs(args);
        }

        public void resumeEffect(int id)
        {
            int indx = idIndxOf(id);
            if (indx == -1)
                return;
            effects[indx].PauseEffect(false);
        }

        public void pauseEffect(int id)
        {
            int indx = idIndxOf(id);
            if (indx == -1)
                return;
            effects[indx].PauseEffect(true);
        }

        public bool hasAnyEffect(string effectName)
        {
            return -1 != nameIndxOf(effectName);
        }

        public void setSpeed(byte speed)
        {
        }

        public byte getSpeed()
        {
            return 0;
        }

        void Update()
        {
            // Backward iteration lets removeAt(i) run inside the loop; paused effects are skipped
            // and not advanced.
            int i = effects.Count;
            while (i-- > 0)
            {
                var effect = effects[i];

                if (effect.State == EState.Running)
                    if (effect.UpdateEffect() == EState.Completed)
                    {
                        removeAt(i);
                    }
            }

        }
        int getNextValidId()
        {
            return ++nextValidId;
        }

        /// <summary>
        /// Linear search from the end, returning -1 when absent; tagIndxOf and nameIndxOf work the
        /// same way and return the last match.
        /// </summary>
        int idIndxOf(int id)
        {
            int i = effects.Count;
            while (i-- > 0)
            {
                if (effects[i].ID == id)
                    return i;
            }
            return -1;
        }
        int tagIndxOf(int tag)
        {
            int i = effects.Count;
            while (i-- > 0)
            {
                if (effects[i].EffectTag == tag)
                    return i;
            }
            return -1;
        }
        int nameIndxOf(string name)
        {
            int i = effects.Count;
            while (i-- > 0)
            {
                if (effects[i].EffectName == name)
                    return i;
            }
            return -1;
        }

        private void OnDestroy()
        {
            // Both pools are static, so this empties them for every other SXEffectSystem too.
            SXEffectComponentPool.Clear();
            pool.Clear();
        }
    }
}
