/*
 * Asks the server selector for the game server's address and sets it with URL.setServer as the
 * base for later routes. The callback records whether the answer succeeded and always readies the
 * task. executeComplete then completes the task. On a failed answer it shows the connection-error
 * dialog, whose button reloads, and marks the task failed.
 */
using Prot2D.Game;
using UnityEngine;
using UnityEngine.Events;
using Warlanders.Networking;

namespace Prot2D.Loading
{
    /// <summary>
    /// Asks the server selector which game server to use and points every route at it. Without an
    /// answer the start stops with the connection-error dialog (once the texts are loaded); its
    /// button starts the game again.
    /// </summary>
    public class GetDomain : Task
    {
        /// <summary>
        /// True only after a successful selector answer; executeComplete reads it to choose between
        /// completing and failing.
        /// </summary>
        private bool answered;

        public GetDomain(StartGameFlow startGameFlow, Task[] startTaskDependences, Task[] endTaskDependences)
        : base(TaskID.GetDomain, startGameFlow, startTaskDependences, endTaskDependences)
        {
        }

        public override void execute()
        {
            _Start_Watch();

            state = Task.State.Doing;

            new GetDomainAction(new GameClient(), onActionComplete).send();
        }

        void onActionComplete(ClientAction action)
        {
            GetDomainAction domainAction = (GetDomainAction)action;
            answered = domainAction.success();

            if (answered)
            {
                string url = domainAction.getURL();
                if (string.IsNullOrEmpty(url) && !string.IsNullOrEmpty(domainAction.getHost()))
                {
                    url = "http://" + domainAction.getHost();
                    if (!string.IsNullOrEmpty(domainAction.getPort()))
                    {
                        url += ":" + domainAction.getPort();
                    }
                }
                // If the answer has neither a URL nor a host, the empty value is passed on as it
                // is.
                URL.setServer(url);
                Debug.Log("GetDomain: game server " + URL.getServer() + (domainAction.isProductionServer() ? " (production)" : string.Empty));
            }
            else
            {
                // The status code is cast to int so it is logged as a number, not as the enum's
                // name.
                Debug.LogWarning("GetDomain: no answer from the server selector (" + (int)action.Response.Metadata.StatusCode + ")");
            }

            setProgress(1);
            // Reached on both branches, so the task leaves Doing whether or not the selector
            // answered.
            state = Task.State.ReadyToComplete;
        }

        public override void executeComplete()
        {
            _Stop_Watch();

            if (!answered)
            {
                SingletonMono<ModalPanel>.Instance.Choice(true,
                    TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_CONNECTION_ERROR_TITLE_TEXT),
                    TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_CONNECTION_ERROR_BODY_TEXT),
                    TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_CONNECTION_ERROR_BTN_TEXT),
                    new UnityAction(SingletonMono<GameApplication>.Instance.doReload), true);
                // Returning here keeps the Fail state from being overwritten by Completed below.
                state = Task.State.Fail;
                return;
            }

            state = Task.State.Completed;
        }
    }
}
