/*
 * Loads the post-debug scene additively as a start-up task and marks itself ready to complete at
 * once. executeComplete sets it completed and stops the timer.
 */
using UnityEngine;

namespace Prot2D.Loading
{
    public class PostDebugTask : Task
    {
        public PostDebugTask(StartGameFlow sgf, Task[] startTaskDependences, Task[] endTaskDependences)
            : base(TaskID.LoadPostDebug, sgf, startTaskDependences, endTaskDependences)
        {
        }

        public override void execute()
        {
            _Start_Watch();

            Application.LoadLevelAdditive("PostDebugScene");

            // Readiness does not wait for the scene to finish loading.
            state = Task.State.ReadyToComplete;
        }

        public override void executeComplete()
        {
            state = Task.State.Completed;
            _Stop_Watch();
        }
    }
}
