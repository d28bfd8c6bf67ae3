/*
 * Sends an opponent request and forwards the reply to the handler, unless the scene transition is
 * cancelled first. A cancel detaches the completion callback from the pending action, so the
 * handler is never called. Both paths unsubscribe from the cancel event.
 */
using System;
using SimpleJSON;

public class OpponentRequestDispatcher {
        #region Data
        OpponentRequestHandler handler;
        Prot2D.Game.ClientAction cl;
        #endregion

        #region Constructors
        public OpponentRequestDispatcher() {

        }
        #endregion

        public void dispatch(JSONNode req, OpponentRequestHandler handler) {
            this.handler = handler;
            SceneManager.Instance.getTransition().OnTransitionCanceled += HandleOnTransitionCanceled;
            // The returned action is kept so that a cancel can detach oncomplete from it.
            cl = Prot2D.Game.Client.sendCmd(Prot2D.Game.CMD.GetAttackGameState, oncomplete, req.ToString());
        }

        private void oncomplete(Prot2D.Game.ClientAction cl) {
            SceneManager.Instance.getTransition().OnTransitionCanceled -= HandleOnTransitionCanceled;
            // The cancel subscription is removed before forwarding, so a later cancel does not
            // touch this finished request.
            handler.oncomplete(cl);
        }

        private void HandleOnTransitionCanceled(object sender, EventArgs e) {
            cl.OnActionComplete -= oncomplete;
            SceneManager.Instance.getTransition().OnTransitionCanceled -= HandleOnTransitionCanceled;
        }
    }
