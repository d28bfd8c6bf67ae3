/*
 * Base lifecycle for effects, driven by a status value. An effect starts inactive, or paused when
 * created paused. Its first process call runs activate through activateIfInactive. From there it
 * moves to completed or failed, or toggles to paused and back. The pausedWhenInactive flag records
 * whether a pause hit an effect that had not yet activated. That flag decides whether resuming
 * restores active or returns the effect to inactive so it activates later. Argument updates write
 * into the shared effectArgs before notifying the subclass.
 */
using UnityEngine;

namespace EvtaDor.Effects
{
    public abstract class EffectSimple
    {
        protected EffectModel effectModel;
        protected EffectArgs effectArgs;
        protected EffectStatus status;
        protected int id;
        protected bool pausedWhenInactive;

        public enum EffectStatus
        {
            active,
            inactive,
            completed,
            failed,
            paused
        }

        // On description, but must get activated if inactive
        public abstract void activate();

        // Do the effect, the job
        public abstract EffectStatus process();

        // Terminate the effect
        public abstract void terminate();

        // Window or cell or person press pause or play
        public abstract void onEffectPause(bool pause);
        
        // Used to update feature values (like all mana bottle event, gains 3, 5 or 10 mana depending on range)
        public abstract void onEffectArgsPairUpdated(EffectArgsPair argsPair);

        // CONSTRUCTORS
        public EffectSimple(int id, EffectModel effectModel, EffectArgs args, bool paused)
        {
            this.effectModel = effectModel;
            // An effect created paused counts as paused-while-inactive, so resuming sends it to
            // inactive rather than active.
            this.status = paused ? EffectStatus.paused : EffectStatus.inactive;
            pausedWhenInactive = paused;
            this.id = id;
            this.effectArgs = args;
        }

        protected void activateIfInactive()
        {
            if (status == EffectStatus.inactive)
            {
                activate();
            }
        }

        // Should be called base first since this one inactivates if the effect is failed
        protected void reactivateIfFailed()
        {
            if (status == EffectStatus.failed)
            {
                // The next activateIfInactive call will run activate again.
                status = EffectStatus.inactive;
            }
        }

        //--------------------- DO NOT USE ------------------------------------
        virtual public bool handleMessage(Telegram msg)
        {
            return false;
        }

        //------------------------- DO NOT USE -------------------------------------
        virtual public void addSubeffect(EffectSimple g)
        {
            // Effects that do not override this reject children by throwing.
            throw new UnityException("Cannot add effects to atomic goals");
        }

        //----------------------- IS METHODS ---------------------------------------
        public bool isComplete()
        {
            return status == EffectStatus.completed;
        }

        public bool isActive()
        {
            return status == EffectStatus.active;
        }

        public bool isInactive()
        {
            return status == EffectStatus.inactive;
        }

        public bool isPaused()
        {
            return status == EffectStatus.paused;
        }

        public bool hasFailed()
        {
            return status == EffectStatus.failed;
        }

        public EffectModel getEffectModel()
        {
            return effectModel;
        }

        public int getId()
        {
            return id;
        }

        public int getTag()
        {
            float tagValue;
            // Returns -1 when there are no arguments or no tag key. Otherwise the float tag is
            // truncated, so 3.9 gives 3.
            if (effectArgs != null && effectArgs.TryGetValue(EffKey.tag, out tagValue))
            {
                return (int)tagValue;
            }

            return -1;
        }

        //----------------------- SET METHODS --------------------------------------
        public virtual void render(){}

        public void setEffectArgs(EffectArgs args)
        {
            effectArgs = args;
        }

        //----------------------- RENDER METHODS -----------------------------------
        public virtual void renderAtPos(ref Vector2 pos)
        {
            // Each effect drawn moves the cursor 20 units down. The label colour follows status:
            // green when complete, grey when inactive, red when failed and white when active. A
            // paused effect keeps the default colour.
            pos.y -= 20;

            GUIStyle label = new GUIStyle(UnityEngine.GUI.skin.label);
            label.fontSize = 15;
            label.fontStyle = FontStyle.Bold;
            if (isComplete())
            {
                label.normal.textColor = Color.green;
            }

            if (isInactive())
            {
                label.normal.textColor = Color.grey;
            }

            if (hasFailed())
            {
                label.normal.textColor = Color.red;
            }

            if (isActive())
            {
                label.normal.textColor = Color.white;
            }
        }

        //----------------------- GENERAL METHODS ----------------------------------
        public void updateEffectArgsPair(EffectArgsPair args)
        {
            for(int i=0; i<args.keyPairs.Count; i++)
            {
                // Pairs are written in list order, so for a repeated key the later pair is written
                // last. The subclass callback runs only after every pair is stored, so it can read
                // effectArgs directly.
                effectArgs[args.keyPairs[i].Key] = args.keyPairs[i].Value;
            }
            onEffectArgsPairUpdated(args);
        }

        public void resumeEffect()
        {
            if (status == EffectStatus.paused)
            {
                // An effect paused before activation goes back to inactive, so activate runs on
                // its next process call. onEffectPause(false) is not called in that case.
                if (pausedWhenInactive)
                {
                    inactivate();
                } else
                {
                    // The status is set to active before the callback, so the subclass sees itself
                    // as active while resuming.
                    status = EffectStatus.active;
                    onEffectPause(false);
                }
            }
        }

        public void pauseEffect()
        {
            // Nothing has been set up yet, so only the flag and status change. The subclass is not
            // notified.
            if (status == EffectStatus.inactive)
            {
                pausedWhenInactive = true;
                status = EffectStatus.paused;
            }
            else if (status == EffectStatus.active)
            {
                pausedWhenInactive = false;
                // Pause everything like actions
                onEffectPause(true);
                status = EffectStatus.paused;
            }
        }

        public virtual void inactivate()
        {
            status = EffectStatus.inactive;
        }

        public bool wasPauseWhenInactive()
        {
            return pausedWhenInactive;
        }
    }
}
