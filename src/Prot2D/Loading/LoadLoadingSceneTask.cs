using EvtaDor;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Prot2D.Loading
{
    /// <summary>
    /// Loads the loading screen's scene over the logo scene, with the scenes' transition (closed: the
    /// first battle map is loaded behind the loading screen; made here when the scenes do not hold it,
    /// it registers itself with SceneManager). The player's input is off until the start flow has
    /// finished (or failed).
    /// </summary>
    public class LoadLoadingSceneTask : Task
    {
        public const string SCENES_TRANSITION_NAME = "ScenesTransition";

        public LoadLoadingSceneTask(StartGameFlow startGameFlow, Task[] startTaskDependences, Task[] endTaskDependences)
        : base(TaskID.LoadLoadScene, startGameFlow, startTaskDependences, endTaskDependences)
        {
        }

        public override void execute()
        {
            _Start_Watch();

            state = Task.State.Doing;

            if (SingletonEntity<GameInput>.Instance != null)
            {
                SingletonEntity<GameInput>.Instance.setState(InputState.Inactive);
            }

            UnityEngine.SceneManagement.SceneManager.sceneLoaded += onSceneLoaded;
            Application.LoadLevelAdditive(global::SceneManager.LoadingScene);
        }

        void onSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (scene.name != global::SceneManager.LoadingScene)
                return;

            UnityEngine.SceneManagement.SceneManager.sceneLoaded -= onSceneLoaded;

            if (SingletonMono<global::SceneManager>.Instance.getTransition() == null)
            {
                new GameObject(SCENES_TRANSITION_NAME).AddComponent<ScenesTransition>();
            }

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
