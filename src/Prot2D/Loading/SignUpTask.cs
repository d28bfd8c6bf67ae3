using Prot2D.Game;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Events;
using Warlanders.Networking;

namespace Prot2D.Loading
{
    /// <summary>
    /// Creates the player's account on the game server when the start has to sign up, and keeps its
    /// credentials (the next start logs in with them). A player signed in to the platform's games
    /// service gets the account linked to it (PutCredentials). When the server does not create the
    /// account, the start stops with the sign-up error dialog; its button starts the game again.
    /// </summary>
    public class SignUpTask : Task
    {
        public const string SIGN_UP_ROUTE = "/signup";

        private bool signedUp;

        public SignUpTask(StartGameFlow startGameFlow, Task[] startTaskDependences, Task[] endTaskDependences)
        : base(TaskID.SignUp, startGameFlow, startTaskDependences, endTaskDependences)
        {
        }

        public override void execute()
        {
            _Start_Watch();

            state = Task.State.Doing;

            if (!startGameFlow.hasToSignUp)
            {
                signedUp = true;
                state = Task.State.ReadyToComplete;
                return;
            }

            // The name is chosen later, in the tutorial
            JSONNode body = new JSONClass();
            body["name"] = string.Empty;
            new GameClient().POST(URL.getServer() + SIGN_UP_ROUTE, null, body.ToString(), onSignUpComplete);
        }

        void onSignUpComplete(Response response)
        {
            JSONNode credentials = response.Succeeded ? JSONNode.Parse(response.Result) : null;
            string token = credentials != null ? credentials["token"].Value : string.Empty;
            string uid = credentials != null ? credentials["uid"].Value : string.Empty;

            signedUp = !string.IsNullOrEmpty(token) && !string.IsNullOrEmpty(uid);
            if (!signedUp)
            {
                Debug.LogWarning("SignUpTask: no account created (" + (int)response.Metadata.StatusCode + " " + response.Result + ")");
                state = Task.State.ReadyToComplete;
                return;
            }

            Client.GameClient.setCredentials(token, uid);
            startGameFlow.hasToSignUp = false;
            Debug.Log("SignUpTask: new account " + uid);

            if (SingletonMono<SocialPlatform>.Instance.IsAuthenticatedSuccess())
            {
                new PutCredentials(new GameClient(), onLinkComplete).send();
                return;
            }

            setProgress(1);
            state = Task.State.ReadyToComplete;
        }

        void onLinkComplete(ClientAction action)
        {
            if (!action.success())
            {
                Debug.LogWarning("SignUpTask: the account could not be linked to " + SingletonMono<SocialPlatform>.Instance.PlatformName());
            }

            setProgress(1);
            state = Task.State.ReadyToComplete;
        }

        public override void executeComplete()
        {
            _Stop_Watch();

            if (!signedUp)
            {
                SingletonMono<ModalPanel>.Instance.Choice(true,
                    TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_SIGNUP_ERROR_TITLE_TEXT),
                    TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_SIGNUP_ERROR_BODY_TEXT),
                    TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_SIGNUP_ERROR_BTN_TEXT),
                    new UnityAction(SingletonMono<GameApplication>.Instance.doReload), true);
                state = Task.State.Fail;
                return;
            }

            state = Task.State.Completed;
        }
    }
}
