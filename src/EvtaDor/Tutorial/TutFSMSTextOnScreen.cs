/*
 * A tutorial state that either shows a floating text with the stored position, font size, color
 * and optional Cocos2D action, or hides the current floating text, depending on the flag given to
 * the constructor.
 */
using UnityEngine;
using Cocos2D;

namespace EvtaDor.Tutorial
{
	/**
	 * Shows or hides a floating text on the screen. 
	 */
	public class TutFSMSTextOnScreen : TutorialFSMState
	{
		private bool _show;
		private string _text;
		private Vector3 _position;
		private int _fontSize;
		private Color _color;
		private CCAction _action;
		
		public TutFSMSTextOnScreen(UserHelperStateMachine machine, bool show, string text, Vector3 position, 
			int fontSize = 0, Color color = default(Color), CCAction action = null)
			: base(machine)
		{
			_show = show;
			_text = text;
			_position = position;
			_fontSize = fontSize;
			_color = color;
			_action = action;
		}

		
		public override void init()
		{
			if (_show)
			{
				SingletonMono<TutorialManager>.Instance.showFloatingText(_text, _position, _fontSize, _color, _action);
			}
			else
			{
				SingletonMono<TutorialManager>.Instance.hideFloatingText(true);
			}
		}
		
		/// <summary>
		/// Nothing is undone here, so a text shown by init stays until another state hides it.
		/// </summary>
		public override void finish()
		{
		}
	}
}
