/*
 * Plain settings object passed to GUIConfirmationDialog.open, holding texts, parameter lists,
 * callbacks and button behaviour. The constructor sets the defaults: one button and a clickable
 * background that counts as reject, like the exit button. TID_NONE button texts and a white cancel
 * color let the dialog pick its default labels, the gem amount and the red cancel sprite.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIConfirmationDialogInfo
{
	public bool oneButton;

	public TID headerText;

	public List<KeyValuePair<string, string>> headerParameters;

	public bool updateHeader;

	/// <summary>
	/// Supplies the value written into "&lt;number&gt;" and "&lt;current&gt;" header parameters
	/// when updateHeader is set.
	/// </summary>
	public GUIConfirmationDialog.UpdateButtonAmount methodUpdateHeader;

	public TID mainText;

	public List<KeyValuePair<string, string>> mainTextParameters;

	public bool updateText;

	public GUIConfirmationDialog.UpdateButtonAmount methodUpdateText;

	public GUIConfirmationDialog.AcceptButton acceptMethod;

	public GUIConfirmationDialog.CancelButton cancelMethod;

	/// <summary>
	/// Required when a one-button dialog keeps TID_NONE as its accept text; a result of zero or
	/// less is shown as free.
	/// </summary>
	public GUIConfirmationDialog.UpdateButtonAmount buttonAmountMethod;

	public TID buttonAcceptText;

	public bool buttonAcceptDisabled;

	public TID buttonCancelText;

	public bool buttonCancelDisabled;

	/// <summary>
	/// White means default: the dialog maps it to the red cancel sprite.
	/// </summary>
	public Color buttonCancelColor;

	public bool backGroundIsReject;

	public bool isRateUs;

	public bool bgEnable;

	public bool bgClickable;

	public bool showExitButton;

	public bool exitIsReject;

	public GUIConfirmationDialogInfo()
	{
		oneButton = true;
		headerParameters = new List<KeyValuePair<string, string>>();
		mainTextParameters = new List<KeyValuePair<string, string>>();
		acceptMethod = null;
		cancelMethod = null;
		buttonAmountMethod = null;
		buttonAcceptText = TID.TID_NONE;
		buttonCancelText = TID.TID_NONE;
		buttonCancelColor = Color.white;
		bgEnable = true;
		bgClickable = true;
		isRateUs = false;
		showExitButton = false;
		backGroundIsReject = true;
		exitIsReject = true;
	}
}
