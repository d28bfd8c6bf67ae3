/*
 * A blocking question panel that stays above the rest of the GUI (server mismatch, tampered device, the
 * choice between two saved games). Choice shows one accept button, ChoiceTwoButton an accept and a cancel
 * button; a button runs its action, and the panel closes unless the caller asked to keep it open.
 * The widgets are the panel's children: Background, Panel/Title, Panel/Question, Panel/OkButton (with
 * Text) and Panel/CancelButton (with Text). When the panel is created by code, they are the children of
 * its prefab.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

public class ModalPanel : SingletonMono<ModalPanel>
{
	private const string PREFAB_PATH = "gui/ModalPanel";

	public GameObject _background;
	public GameObject _panel;
	public TextMeshProUGUI _title;
	public TextMeshProUGUI _question;
	public Button _okButton;
	public Button _cancelButton;
	public TextMeshProUGUI _okButtonText;
	public TextMeshProUGUI _cancelButtonText;

	private bool _closeOnOk;
	private UnityAction _okEvent;
	private UnityAction _cancelEvent;

	public override void Awake()
	{
		base.Awake();
		findWidgets();
		ClosePanel();
	}

	//---------------------------------------------------------------
	// PUBLIC

	public void Choice(ModalPanelContext context)
	{
		open(context.showBG, context.title, context.question, context.okButtonText, null, context.okEvent, null, true);
	}

	public void Choice(bool showBG, string title, string question, string okButtonText, UnityAction okEvent, bool closeOnOk)
	{
		open(showBG, title, question, okButtonText, null, okEvent, null, closeOnOk);
	}

	public void ChoiceTwoButton(bool showBG, string title, string question, string okButtonText, string cancelButtonText,
		UnityAction okEvent, UnityAction cancelEvent)
	{
		open(showBG, title, question, okButtonText, cancelButtonText, okEvent, cancelEvent, true);
	}

	public void ClosePanel()
	{
		_okEvent = null;
		_cancelEvent = null;

		if(_panel != null)
		{
			_panel.SetActive(false);
		}
		if(_background != null)
		{
			_background.SetActive(false);
		}
	}

	public bool isOpen()
	{
		return _panel != null && _panel.activeSelf;
	}

	//---------------------------------------------------------------
	// PRIVATE

	private void open(bool showBG, string title, string question, string okButtonText, string cancelButtonText,
		UnityAction okEvent, UnityAction cancelEvent, bool closeOnOk)
	{
		findWidgets();

		_okEvent = okEvent;
		_cancelEvent = cancelEvent;
		_closeOnOk = closeOnOk;

		_title.text = title != null ? title : string.Empty;
		_question.text = question != null ? question : string.Empty;
		_okButtonText.text = okButtonText != null ? okButtonText : string.Empty;

		bool twoButtons = cancelButtonText != null;
		_cancelButton.gameObject.SetActive(twoButtons);
		if(twoButtons)
		{
			_cancelButtonText.text = cancelButtonText;
		}

		_background.SetActive(showBG);
		_panel.SetActive(true);
		transform.SetAsLastSibling();
	}

	private void clickInOk()
	{
		UnityAction action = _okEvent;
		if(_closeOnOk)
		{
			ClosePanel();
		}
		if(action != null)
		{
			action();
		}
	}

	private void clickInCancel()
	{
		UnityAction action = _cancelEvent;
		ClosePanel();
		if(action != null)
		{
			action();
		}
	}

	/// <summary>
	/// Fills the widget fields that the scene did not set, from the panel's children (those of a blank prefab
	/// when the panel was made by code), and wires the two buttons once.
	/// </summary>
	private void findWidgets()
	{
		if(_panel != null && _okButton != null)
		{
			return;
		}

		Transform root = transform;
		if(root.Find("Panel") == null)
		{
			GameObject prefab = Resources.Load<GameObject>(PREFAB_PATH);
			if(prefab != null)
			{
				GameObject content = Object.Instantiate(prefab, transform);
				content.name = "Content";
				root = content.transform;
			}
		}

		if(_background == null) _background = root.Find("Background").gameObject;
		if(_panel == null) _panel = root.Find("Panel").gameObject;
		if(_title == null) _title = root.Find("Panel/Title").GetComponent<TextMeshProUGUI>();
		if(_question == null) _question = root.Find("Panel/Question").GetComponent<TextMeshProUGUI>();
		if(_okButton == null) _okButton = root.Find("Panel/OkButton").GetComponent<Button>();
		if(_cancelButton == null) _cancelButton = root.Find("Panel/CancelButton").GetComponent<Button>();
		if(_okButtonText == null) _okButtonText = root.Find("Panel/OkButton/Text").GetComponent<TextMeshProUGUI>();
		if(_cancelButtonText == null) _cancelButtonText = root.Find("Panel/CancelButton/Text").GetComponent<TextMeshProUGUI>();

		_okButton.onClick.RemoveAllListeners();
		_okButton.onClick.AddListener(clickInOk);
		_cancelButton.onClick.RemoveAllListeners();
		_cancelButton.onClick.AddListener(clickInCancel);
	}
}
