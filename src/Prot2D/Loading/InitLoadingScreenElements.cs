using UnityEngine;

namespace Prot2D.Loading
{
    /// <summary>
    /// The loading screen's progress: every task done moves it on (reported in the log as
    /// "Loading: done/total"). Once the texts are loaded it shows the loading hint.
    /// </summary>
    public class InitLoadingScreenElements : Task
    {
        public InitLoadingScreenElements(StartGameFlow startGameFlow, Task[] startTaskDependences, Task[] endTaskDependences)
        : base(TaskID.Empty, startGameFlow, startTaskDependences, endTaskDependences)
        {
        }

        public override void execute()
        {
            _Start_Watch();

            startGameFlow.OnTaskCountChanged += handleOnTaskCountChanged;
            handleOnTaskCountChanged(startGameFlow.getTaskDoneCount(), startGameFlow.getTotalTasksToDoCount());

            state = Task.State.ReadyToComplete;
        }

        public override void executeComplete()
        {
            Debug.Log(TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_LOADING_HINT));

            state = Task.State.Completed;
            _Stop_Watch();
        }

        void handleOnTaskCountChanged(short taskDone, short taskTotal)
        {
            Debug.Log("Loading: " + taskDone + "/" + taskTotal);

            if (taskDone >= taskTotal)
            {
                startGameFlow.OnTaskCountChanged -= handleOnTaskCountChanged;
            }
        }
    }
}
