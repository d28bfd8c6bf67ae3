/*
 * Decides whether the start has to sign up. If the social platform reports a successful sign-in,
 * it asks the server for the account linked to it. When a token and uid come back, they are set on
 * the shared game client; otherwise the flow is marked to sign up. Every path ends in decide,
 * which sets the flag and readies the task.
 */
using Prot2D.Game;
using SimpleJSON;
using UnityEngine;
using Warlanders.Networking;

namespace Prot2D.Loading
{
    /// <summary>
    /// For a start without credentials: a player signed in to the platform's games service gets back
    /// the account linked to it (RequestCredentials); anyone else has to sign up (hasToSignUp).
    /// </summary>
    public class DecideToSignUpOrLogingTask : Task
    {
        public DecideToSignUpOrLogingTask(StartGameFlow startGameFlow, Task[] startTaskDependences, Task[] endTaskDependences)
        : base(TaskID.DecideToSignUpOrLoging, startGameFlow, startTaskDependences, endTaskDependences)
        {
        }

        public override void execute()
        {
            _Start_Watch();

            state = Task.State.Doing;

            if (SingletonMono<SocialPlatform>.Instance.IsAuthenticatedSuccess())
            {
                new RequestCredentials(new GameClient(), onActionComplete).send();
            }
            else
            {
                decide(true);
            }
        }

        void onActionComplete(ClientAction action)
        {
            bool found = false;
            if (action.success())
            {
                // The null checks below treat a missing parse result as no account.
                JSONNode credentials = JSONNode.Parse(action.Response.Result);
                string token = credentials != null ? credentials["token"].Value : string.Empty;
                string uid = credentials != null ? credentials["uid"].Value : string.Empty;
                // Both values are needed: a reply with a token but no uid counts as no account and
                // leads to sign-up.
                if (!string.IsNullOrEmpty(token) && !string.IsNullOrEmpty(uid))
                {
                    Client.GameClient.setCredentials(token, uid);
                    found = true;
                    Debug.Log("DecideToSignUpOrLogingTask: the account " + uid + " of " + SingletonMono<SocialPlatform>.Instance.PlatformName() + " is back");
                }
            }

            // A failed request, an unreadable reply and missing fields all lead here with found
            // false, meaning sign-up.
            decide(!found);
        }

        private void decide(bool signUp)
        {
            // The flag is set before the state becomes ReadyToComplete, so it is already in place
            // when the task completes.
            startGameFlow.hasToSignUp = signUp;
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
