/*
 * execute posts an empty JSON object to the login route. onLoginComplete keeps the Response, reads
 * the attack time and the player id from a successful answer, and sets ReadyToComplete whether the
 * login succeeded or not. executeComplete then decides from the kept response: a success completes
 * the task, a 401 clears the credentials and shows one dialog, and any other failure shows the
 * connection dialog. Both failures set Fail, so the dialogs are shown only in executeComplete and
 * never in the callback.
 */
using System.Net;
using Prot2D.Game;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Events;
using Warlanders.Networking;

namespace Prot2D.Loading
{
    /// <summary>
    /// Logs the player in with the kept credentials and learns whether the village is being attacked
    /// now (startGameFlow.underAttackCt = when the attack ends, 0 = not under attack). Credentials that
    /// the server does not know are forgotten (the user-not-found dialog; the next start signs up);
    /// without an answer the start stops with the connection-error dialog. Both buttons start the game
    /// again.
    /// </summary>
    public class LoginTask : Task
    {
        public const string LOGIN_ROUTE = "/login";

        /// <summary>
        /// Written by onLoginComplete and read by executeComplete, so executeComplete needs the
        /// answer to have arrived first.
        /// </summary>
        private Response response;

        public LoginTask(StartGameFlow startGameFlow, Task[] startTaskDependences, Task[] endTaskDependences)
        : base(TaskID.Login, startGameFlow, startTaskDependences, endTaskDependences)
        {
        }

        public override void execute()
        {
            _Start_Watch();

            state = Task.State.Doing;

            new GameClient().POST(URL.getServer() + LOGIN_ROUTE, null, "{}", onLoginComplete);
        }

        void onLoginComplete(Response response)
        {
            this.response = response;

            if (response.Succeeded)
            {
                JSONNode login = JSONNode.Parse(response.Result);
                // A missing "ua" reads as 0 through AsInt, which is the same value as not under
                // attack.
                startGameFlow.underAttackCt = login != null ? login["ua"].AsInt : 0;

                string uid = login != null ? login["uid"].Value : string.Empty;
                // A different uid only logs a warning, and the login still counts as a success.
                if (uid != Client.GameClient.getID())
                {
                    Debug.LogWarning("LoginTask: logged in as " + uid + ", the credentials are of " + Client.GameClient.getID());
                }
                Debug.Log("LoginTask: player " + uid + " logged in" + (startGameFlow.underAttackCt != 0 ? ", under attack until " + startGameFlow.underAttackCt : string.Empty));
            }
            else
            {
                Debug.LogWarning("LoginTask: log-in failed (" + (int)response.Metadata.StatusCode + " " + response.Result + ")");
            }

            setProgress(1);
            // A failure also reaches ReadyToComplete here, and executeComplete turns it into a
            // dialog and Fail.
            state = Task.State.ReadyToComplete;
        }

        public override void executeComplete()
        {
            _Stop_Watch();

            if (response.Succeeded)
            {
                state = Task.State.Completed;
                return;
            }

            // For example, a 401 answer clears the token and the uid, so the next start has no
            // credentials. A 500 answer goes to the else branch and keeps them.
            if (response.Metadata.StatusCode == HttpStatusCode.Unauthorized)
            {
                Client.GameClient.setCredentials(string.Empty, string.Empty);
                showDialog(TID.TID_NOTIFICATION_USER_NOT_FOUND_TITLE_TEXT, TID.TID_NOTIFICATION_USER_NOT_FOUND_BODY_TEXT, TID.TID_NOTIFICATION_USER_NOT_FOUND_BTN_TEXT);
            }
            else
            {
                showDialog(TID.TID_NOTIFICATION_CONNECTION_ERROR_TITLE_TEXT, TID.TID_NOTIFICATION_CONNECTION_ERROR_BODY_TEXT, TID.TID_NOTIFICATION_CONNECTION_ERROR_BTN_TEXT);
            }
            state = Task.State.Fail;
        }

        private void showDialog(TID title, TID body, TID button)
        {
            SingletonMono<ModalPanel>.Instance.Choice(true,
                TextModel.findByNameAndReplaceLbs(title),
                TextModel.findByNameAndReplaceLbs(body),
                TextModel.findByNameAndReplaceLbs(button),
                new UnityAction(SingletonMono<GameApplication>.Instance.doReload), true);
        }
    }
}
