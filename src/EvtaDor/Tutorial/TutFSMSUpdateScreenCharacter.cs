/*
 * A tutorial state that shows the update-screen character and then either shows the text-box
 * button with the given label or hides it. On finish it can hide the character, the background, or
 * both.
 */
namespace EvtaDor.Tutorial
{
	/**
	 * Hides or show the screen update character.
	 */
	public class TutFSMSUpdateScreenCharacter : TutorialFSMState
	{
		private bool _hideCharacterWhenFinish;
		private bool _hideBackgroundWhenFinish;
		private bool _forceHide;
		private bool _showButton;
		private TID _buttonText;
		
		public TutFSMSUpdateScreenCharacter(UserHelperStateMachine machine, bool hideCharacterWhenFinish,
			bool showButton = false,
			TID buttonText = TID.TID_NONE,
			bool hideBackgroundWhenFinish = true,
			bool forceHide = false)
			: base(machine)
		{
			_hideCharacterWhenFinish = hideCharacterWhenFinish;
			_hideBackgroundWhenFinish = hideBackgroundWhenFinish;
			_showButton = showButton;
			_buttonText = buttonText;
			_forceHide = forceHide;
		}
		
		public override void init()
		{
			SingletonMono<TutorialManager>.Instance.showUpdateScreenCharacter();
			
			if (_showButton)
			{
				SingletonMono<TutorialManager>.Instance.showTextBoxButton(_buttonText);
			}
			else
			{
				SingletonMono<TutorialManager>.Instance.hideTextBoxButton();
			}
		}
		
		public override void finish()
		{
			// Hiding the character passes the background and force flags along. When only the
			// background flag is set, just the background is hidden, and with both flags false
			// nothing changes.
			if (_hideCharacterWhenFinish)
			{
				SingletonMono<TutorialManager>.Instance.hideScreenCharacter(_hideBackgroundWhenFinish, _forceHide);
			}
			else if (_hideBackgroundWhenFinish)
			{
				SingletonMono<TutorialManager>.Instance.hidebackground(false);
			}
		}
	}
}
