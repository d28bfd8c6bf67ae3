/*
 * Starts authentication with the social platform as a start-up task and marks itself ready to
 * complete straight away.
 */
using UnityEngine;

namespace Prot2D.Loading
{
    public class LoadSpecialCredentials : Task
    {
        public LoadSpecialCredentials(StartGameFlow stf, Task[] startTaskDependences, Task[] endTaskDependences)
            : base(TaskID.LoadSpecialCredential, stf, startTaskDependences, endTaskDependences)
        {
        }

        public override void execute()
        {
            _Start_Watch();

            SingletonMono<SocialPlatform>.Instance.Authenticate(true);
            // Readiness does not wait for authentication to finish; it follows as soon as the call
            // returns.
            state = Task.State.ReadyToComplete;
        }

        public override void executeComplete()
        {
            state = Task.State.Completed;
            _Stop_Watch();
        }
    }
}
