/*
 * Loads the pre-debug scene additively as a start-up task with no start or end dependencies. It
 * becomes ready to complete right after the load call.
 */
using UnityEngine;

namespace Prot2D.Loading
{
    public class PreDebugTask : Task
    {
        public PreDebugTask(StartGameFlow sgf)
            : base(TaskID.LoadPreDebug, sgf, null, null)
        {
        }

        public override void execute()
        {
            _Start_Watch();

            Application.LoadLevelAdditive("PreDebugScene");

            state = Task.State.ReadyToComplete;
        }

        public override void executeComplete()
        {
            state = Task.State.Completed;
            _Stop_Watch();
        }
    }
}
