/*
 * Shows a stack of alert lines in which each new message pushes the existing ones up by a fixed
 * spacing and appears at the manager's own position. The list is kept oldest-first and capped at
 * _maxMessages. Once the list is full, the oldest line is reused as the newest instead of taking
 * another from the pool. Lines go back to the pool through removeMessage, and a reset of the
 * Cocos2D action manager clears them all.
 */
using System.Collections.Generic;
using Cocos2D;
using UnityEngine;

public class GUIAlertMessageManager : MonoBehaviour {

        #region Config vars
        public int _maxMessages = 10;
        public float _timeToDisapear;
        public float _distance;
        #endregion

        #region Data
        BothGUIManager _bothGUIManager;
        List<GUIAlertMessage> _alertMessages;

        Vector3 _distBetweenMessages;
        Transform _transform;
        #endregion

        #region Start
        private void Start() {
            _bothGUIManager = BothGUIManager.Instance;

            _bothGUIManager.setAlertMessages(this);

            _transform = transform;

            // Lines are spaced vertically by _distance units each.
            _distBetweenMessages = Vector2.up * _distance;

            _alertMessages = new List<GUIAlertMessage>();
            // Unsubscribing first keeps the handler from being attached twice.
            CCActionManager.Instance.onReset -= clearAllMessages;
            CCActionManager.Instance.onReset += clearAllMessages;
        }
        #endregion

        #region Add / Remove messages
        public void addMessage(string text, Color color) {
            // Existing lines are shifted before the new one is placed, so the new line starts at
            // the base position and is not moved itself.
            moveAllTop();

            GUIAlertMessage messageToAdd;
            if (_alertMessages.Count < _maxMessages) {
                messageToAdd = PoolSystem.guiMessagesPrefabPool.newObject().GetComponent<GUIAlertMessage>();
                messageToAdd.transform.SetParent(_transform);
                messageToAdd.transform.localScale = Vector3.one;

                messageToAdd.init(this, _timeToDisapear, transform.position, text, color);

                _alertMessages.Add(messageToAdd); // Not necessary to free the element, as we are still using it
            }
            else {
                messageToAdd = _alertMessages[0];

                // We should reset all actions applied to this element in the invoker
                messageToAdd.removeEffects();

                // Enqueue this element because the time of the invoke is larger than the older one. We simulate a queue with the list
                _alertMessages.RemoveAt(0);
                // Moving the line to the last sibling draws it above the others, which matches its
                // new place at the end of the list.
                messageToAdd.transform.SetAsLastSibling();

                messageToAdd.init(this, _timeToDisapear, transform.position, text, color);

                _alertMessages.Add(messageToAdd);
            }
            // Only messages whose colour is exactly red play the error sound.
            if(color == Color.red) {
                Locator.getEffectSys().playEffect("Error Msg", null, false);
            }
        }

        public void moveAllTop() {
            for (int i = 0; i < _alertMessages.Count; i++) {
                _alertMessages[i].modifyPosition(_distBetweenMessages);
            }
        }

        public void removeMessage(GUIAlertMessage alertMessage) {
            _alertMessages.Remove(alertMessage);
            PoolSystem.guiMessagesPrefabPool.free(alertMessage.gameObject);
        }
        #endregion

        public void clearAllMessages() {
            // The loop walks backwards because removeMessage deletes from the same list it is
            // reading.
            for (int i = _alertMessages.Count -1; i >= 0; i--) {
                removeMessage(_alertMessages[i]);
            }
            _alertMessages.Clear();
        }
    }
