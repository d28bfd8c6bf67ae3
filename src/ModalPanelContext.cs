/*
 * What a ModalPanel shows: header, question, the text of the accept button, whether the dimmed background
 * is drawn, and the action the accept button runs.
 */
using UnityEngine.Events;

public class ModalPanelContext
{
	public string title;
	public string question;
	public string okButtonText;
	public bool showBG;
	public UnityAction okEvent;
}
