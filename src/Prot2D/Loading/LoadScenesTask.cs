/*
 * Loads the start, battle map and village scenes additively as a start-up task, in a coroutine run
 * on the start game flow. The coroutine stops whenever the application is reloading. Otherwise it
 * hands the battle map and village objects to the scene manager and then marks the task ready to
 * complete.
 */
using UnityEngine;
using System.Collections;

namespace Prot2D.Loading
{
    public class LoadScenesTask : Task
    {
        public LoadScenesTask(StartGameFlow startGameFlow, Task[] startTaskDependences, Task[] endTaskDependences)
        : base(TaskID.LoadScenes, startGameFlow, startTaskDependences, endTaskDependences)
        {   
        }

        public override void execute()
        {
            _Start_Watch();

            state = Task.State.Doing;

            startGameFlow.StartCoroutine(loadScenes());
        }

        public override void executeComplete()
        {
            state = Task.State.Completed;
            _Stop_Watch();
        }

        IEnumerator loadScenes()
        {
            // A reload ends the coroutine with the state still at Doing, so the task never becomes
            // ready to complete.
            if (GameApplication.reLoading)
                yield break;

			startGameFlow.logoAndLoadingSceneCameraActive(false);
			
            Application.LoadLevelAdditive("StartScene");

            if (GameApplication.reLoading)
                yield break;

            Application.LoadLevelAdditive("BattleMapScene");

            if (GameApplication.reLoading)
                yield break;

            Application.LoadLevelAdditive("VillageScene");
			
			// Waiting one frame lets the additively loaded scenes' objects exist before they are
			// looked up below.
			yield return null;

            if (GameApplication.reLoading)
                yield break;

            // Without a scene manager the references are skipped, but the task still becomes ready
            // to complete.
            if (SingletonMono<SceneManager>.Instance != null)
            {
                SingletonMono<SceneManager>.Instance.battleMapScene = SingletonMono<BattleMap>.Instance.gameObject;
                SingletonMono<SceneManager>.Instance.villageObjs = GameObject.Find("VillageObjects");
            }

            state = Task.State.ReadyToComplete;
        }
    }
}
