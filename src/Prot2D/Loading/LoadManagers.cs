using EvtaDor.Effects;
using UnityEngine;

namespace Prot2D.Loading
{
    /// <summary>
    /// Once the scenes are loaded: gives the Locator its services, the effect system of the scene's
    /// "EvtaDorEM" object (made here when the scenes do not hold it) with its audio and particle
    /// systems and the AudioConfig that keeps the sound settings.
    /// </summary>
    public class LoadManagers : Task
    {
        public const string EFFECT_MANAGER_NAME = "EvtaDorEM";

        public LoadManagers(StartGameFlow startGameFlow, Task[] startTaskDependences, Task[] endTaskDependences)
        : base(TaskID.LoadManagers, startGameFlow, startTaskDependences, endTaskDependences)
        {
        }

        public override void execute()
        {
            _Start_Watch();

            state = Task.State.Doing;

            GameObject effectManagerObj = GameObject.Find(EFFECT_MANAGER_NAME);
            if (effectManagerObj == null)
            {
                effectManagerObj = new GameObject(EFFECT_MANAGER_NAME);
            }
            SXEffectSystem effectSys = effectManagerObj.GetComponent<SXEffectSystem>();
            if (effectSys == null)
            {
                effectSys = effectManagerObj.AddComponent<SXEffectSystem>();
            }
            // the sound settings (music and effects on/off) are kept and restored by the AudioConfig beside the audio system
            if (effectManagerObj.GetComponent<AudioConfig>() == null)
            {
                effectManagerObj.AddComponent<AudioConfig>();
            }

            Locator.initialize();
            Locator.provideEffectsM(effectSys);
            Locator.provideAudioM(effectManagerObj.GetComponent<SXAudioSys>());
            Locator.providePartSys(effectManagerObj.GetComponent<SXPartSys>());

            setProgress(1);
            state = Task.State.ReadyToComplete;
        }

        public override void executeComplete()
        {
            state = Task.State.Completed;
            _Stop_Watch();
        }
    }
}
