/*
 * Makes a named UI object clickable or not when this state starts, and leaves it that way after
 * finish. A standard Button has its interactable flag set; otherwise a GUIHoldElement is toggled
 * through setClickableInTutorial.
 */
using UnityEngine;
using UnityEngine.UI;
using Daldevo.CompactVersion;

namespace EvtaDor.Tutorial
{
    public class TutFSMSEnableOrDisableButton : TutorialFSMState
    {
        string _buttonName = string.Empty;
        bool _enable = false;

        public TutFSMSEnableOrDisableButton( UserHelperStateMachine machine, string buttonName, bool enable )
            : base( machine )
        {
            _buttonName = buttonName;
            _enable = enable;
        }

        public override void init()
        {
            GameObject buttonGO = GameObject.Find( _buttonName );
            // A missing or inactive object only logs a warning, and the state continues with
            // nothing changed.
            if( buttonGO == null )
            {
                Debug.LogWarning( "TutFSMSEnableOrDisableButton: Button " + _buttonName + " not found" );
                return;
            }
            // Button is checked before GUIHoldElement, so an object with both components only has
            // its Button changed.
            Button button = buttonGO.GetComponent<Button>();
            if( button != null )
            {
                button.interactable = _enable;
            }
            else
            {
                GUIHoldElement customButton = buttonGO.GetComponent<GUIHoldElement>();
                if( customButton != null )
                {
                    customButton.setClickableInTutorial( _enable );
                }
                else
                {
                    Debug.LogWarning( "TutFSMSEnableOrDisableButton: " + _buttonName + " is not a Button" );
                }
            }
           
        }

        public override void finish()
        {
        }
    }
}
