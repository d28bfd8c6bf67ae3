/*
 * A single pooled alert line. init fills in the text, colour and position and schedules a delay
 * followed by a fade on the text through the Cocos2D action manager, while the owning manager
 * moves the line and recycles it.
 */
using Cocos2D;
using TMPro;
using UnityEngine;

public class GUIAlertMessage : MonoBehaviour {

        #region Data
        GUIAlertMessageManager _messageManager;
        Transform _transform;
        TextMeshProUGUI _text;
        int _invokeId;

        public float _timeToFade = 1.0f;
        #endregion

        #region Constructors
        public void init(GUIAlertMessageManager messageManager, float time, Vector3 position, string text, Color color) {
            _transform = transform;

            _messageManager = messageManager;
            _text = transform.Find("Text").GetComponent<TextMeshProUGUI>();
            _text.text = text;
            _text.color = color;

            _transform.position = position;

            // A pooled line can be reinitialised while an earlier fade is still running, so
            // leftover actions on the text are dropped before the new sequence starts.
            if (CCActionManager.Instance.NumberOfRunningActionsInTarget(_text) > 0) {
                CCActionManager.Instance.RemoveAllActionsFromTarget(_text);
            }

            CCFiniteTimeAction delay = new CCDelayTime(time);
            CCFiniteTimeAction fade = new CCFadeOut(_timeToFade);

            CCSequence seq = new CCSequence(delay, fade);

            // The fade starts only after the delay ends, so the text stays fully visible for the
            // given time and then fades over _timeToFade seconds.
            CCActionManager.Instance.AddAction(seq, _text, false);
        }
        #endregion

        public void removeEffects() {
            CCActionManager.Instance.RemoveAllActionsFromTarget(_text);
        }

        public void removeMessage() {
            _messageManager.removeMessage(this);
        }

        public void modifyPosition(Vector3 modifyPos) {
            // Offsets add up, which lets the manager push each existing line up by one step
            // whenever a new one arrives.
            _transform.localPosition += modifyPos;
        }
    }
