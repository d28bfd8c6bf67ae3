/*
 * A tutorial state that shows a screen character described by a named tutorial event model, shows
 * the background when that model asks for it, and shows or hides the text-box button. The model is
 * looked up by name in both init and finish, so the name must resolve both times.
 */
using Cocos2D;

namespace EvtaDor.Tutorial
{
	/**
	 * Shows a character in the screen. The character is defined by a tutorial event model. 
	 */
	public class TutFSMScreenCharacter : TutorialFSMState
	{
		private string _eventModel;
		private bool _hideCharacterWhenFinish;
		private bool _hideBackgroundWhenFinish;
		private bool _forceHide;
		private bool _showButtonInText;
		private TID _buttonText;
		
		public TutFSMScreenCharacter(UserHelperStateMachine machine, string eventModel, bool hideCharacterWhenFinish,
		                               bool showButtonInText = false, TID buttonText = TID.TID_NONE,
		                               bool hideBackgroundWhenFinish = true, bool forceHide = true)
			: base(machine)
		{
			_eventModel = eventModel;
			_hideCharacterWhenFinish = hideCharacterWhenFinish;
			_hideBackgroundWhenFinish = hideBackgroundWhenFinish;
			_forceHide = forceHide;
			_showButtonInText = showButtonInText;
			_buttonText = buttonText;
		}
		
		public override void init()
		{
			TutorialEventModel model = BaseModel<TutorialEventModel>.FindByName(_eventModel);
			SingletonMono<TutorialManager>.Instance.showScreenCharacter(model);

			if(model.ShowBackground)
			{
				SingletonMono<TutorialManager>.Instance.showBackground();

			}
			if (_showButtonInText)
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

			// When the character stays, the background is hidden only if the model showed it and
			// the hide flag is set. forceHide defaults to true here but to false in the
			// update-screen variant.
			if (_hideCharacterWhenFinish)
			{
				SingletonMono<TutorialManager>.Instance.hideScreenCharacter(_hideBackgroundWhenFinish, _forceHide);
			}
			else
			{
				TutorialEventModel model = BaseModel<TutorialEventModel>.FindByName(_eventModel);
				if(model.ShowBackground && _hideBackgroundWhenFinish)
				{
					SingletonMono<TutorialManager>.Instance.hidebackground(false);
				}
			}

		}
	}
}
