using System.Collections;
using UnityEngine;

namespace Prot2D.Loading
{
    /// <summary>
    /// The new player's tutorial. Before anything loads, needToPlayTutorial tells from the values kept
    /// on the device whether the tutorial may have to be played (it has not been finished here); the
    /// task, once the player's values came from the server, decides with them: when the tutorial is
    /// not finished, it loads the tutorial's scene and starts the TutorialManager, which plays it on
    /// the village. Its end is kept by the TutorialManager (TUTORIAL_FINISHED, on the device and the server).
    /// </summary>
    public class CheckPlayTutorialTask : Task
    {
        public const string TUTORIAL_FINISHED_KEY = "TUTORIAL_FINISHED";

        public CheckPlayTutorialTask(StartGameFlow startGameFlow, Task[] startTaskDependences, Task[] endTaskDependences)
        : base(TaskID.CheckTutorial, startGameFlow, startTaskDependences, endTaskDependences)
        {
        }

        public static bool needToPlayTutorial()
        {
            return !isTutorialFinished();
        }

        private static bool isTutorialFinished()
        {
            return Singleton<SaveSys>.Instance.getString(TUTORIAL_FINISHED_KEY, "0", SaveSys.Mode.LocalAndServer) == "1";
        }

        public override void execute()
        {
            _Start_Watch();

            state = Task.State.Doing;

            if (isTutorialFinished())
            {
                setProgress(1);
                state = Task.State.ReadyToComplete;
                return;
            }

            startGameFlow.StartCoroutine(loadTutorial());
        }

        public override void executeComplete()
        {
            state = Task.State.Completed;
            _Stop_Watch();
        }

        IEnumerator loadTutorial()
        {
            Application.LoadLevelAdditive(global::SceneManager.TutorialScene);
            yield return null;

            if (GameApplication.reLoading)
                yield break;

            SingletonMono<TutorialManager>.Instance.enabled = true;   // it starts, and plays from the village on
            Debug.Log("CheckPlayTutorialTask: the tutorial starts");

            setProgress(1);
            state = Task.State.ReadyToComplete;
        }
    }
}
