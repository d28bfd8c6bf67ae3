/*
 * Shows the tutorial arrow on a UI object found by name and, optionally, a named screen character
 * while this state is active. init looks the object up, asking TutorialManager to show it if it is
 * missing. finish hides the arrow and, when a character was given, the character too.
 */
using UnityEngine;

namespace EvtaDor.Tutorial
{
    public class TutFSMSArrowOnTransform : TutorialFSMState
    {
        /// <summary>
        /// This is a GameObject name or path passed to GameObject.Find, so it must match the scene
        /// hierarchy.
        /// </summary>
        string _guiName = string.Empty;
        bool _isArrowGUI = false;
        Vector3 _arrowOffset;
        Vector2 _arrowMovement;
        float _arrowRotation = 0f;
        /// <summary>
        /// Passed to hideArrow and hideScreenCharacter in finish.
        /// </summary>
        bool _forceWhenHide  = false;
        string _characterToShow = string.Empty;
        bool _hideCharacterWhenFinish;

        public TutFSMSArrowOnTransform( UserHelperStateMachine machine, string guiName, bool isArrowGUI, Vector3 arrowOffset, Vector2 arrowMovement = default(Vector2), float arrowRotation = 0, bool forceWhenHide = false, string characterToShow = "", bool hideCharacterWhenFinish = true)
            : base( machine )
        {
            _guiName = guiName;
            _isArrowGUI = isArrowGUI;
            _arrowOffset = arrowOffset;
            _arrowMovement = arrowMovement;
            _arrowRotation = arrowRotation;
            _forceWhenHide = forceWhenHide;

            _characterToShow = characterToShow;
            _hideCharacterWhenFinish = hideCharacterWhenFinish;
        }

        public override void init()
        {
            // get Object
            GameObject elementTransform = GameObject.Find( _guiName );
            // The first lookup fails when the object is inactive, because GameObject.Find only
            // returns active objects. showGUIElement is then called before a single retry; if that
            // also fails, the error is logged and no arrow is shown.
            if( elementTransform == null )
            {
                SingletonMono<TutorialManager>.Instance.showGUIElement( _guiName ); // for Advance edition is necesary
                elementTransform = GameObject.Find( _guiName );
                if( elementTransform == null )
                {
                    Debug.LogError( "Object " + _guiName + " not found" );  
                    return;
                }
            }

            SingletonMono<TutorialManager>.Instance.showArrow( elementTransform.transform, _arrowOffset, _arrowMovement, _arrowRotation, _isArrowGUI);

            // A non-empty name shows that TutorialEventModel as the character, while an empty name
            // hides any character left by an earlier state.
            if( string.IsNullOrEmpty( _characterToShow ) == false )
            {
                TutorialEventModel characterModel = BaseModel<TutorialEventModel>.FindByName( _characterToShow );
                SingletonMono<TutorialManager>.Instance.showScreenCharacter( characterModel );
            }
            else
            {
                SingletonMono<TutorialManager>.Instance.hideScreenCharacter( true, true );
            }
        }

        public override void finish()
        {
            SingletonMono<TutorialManager>.Instance.hideArrow( _forceWhenHide );
            // The character is hidden only when this state showed one and hideCharacterWhenFinish
            // is true.
            if( _hideCharacterWhenFinish && string.IsNullOrEmpty( _characterToShow ) == false ) 
            {
                SingletonMono<TutorialManager>.Instance.hideScreenCharacter( false, _forceWhenHide );
            }
        }
    }
}
