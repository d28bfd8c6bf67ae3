/*
 * A reusable confirmation popup, configured on each call by a GUIConfirmationDialogInfo. init
 * registers it with BothGUIManager and caches its child objects by hierarchy path. open stores the
 * info, builds the header and body text and picks a layout: one button, showing a gem amount or a
 * custom label and refreshed every two seconds, or two buttons for accept and cancel. It then
 * shows itself. Accept and reject clicks are ignored while hiding or after the first click;
 * otherwise they close the dialog and then run the info's callback. Flags in the info decide
 * whether background and exit clicks count as reject or just hide.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIConfirmationDialog : GUIElement
{
	public delegate int UpdateButtonAmount();

	public delegate void AcceptButton();

	public delegate void CancelButton();

	private GameObject _oneButton;

	private GameObject _twoButton;

	private GameObject _exitButton;

	private Button _acceptButton;

	private Button _cancelButton;

	private string _textFirst;

	private string _textSecond;

	private TextMeshProUGUI _headerText;

	private TextMeshProUGUI _text;

	private TextMeshProUGUI _textButtonAmount;

	private TextMeshProUGUI _textButton;

	private GameObject _gemSymbol;

	private bool _updateAlsoText;

	private TextMeshProUGUI _rateUsText;

	private GameObject _rateUsImage;

	private GameObject _bg;

	/// <summary>
	/// Set by the first accept or reject after open, and cleared only by the next open, so a second
	/// click cannot run a callback.
	/// </summary>
	private bool _clickAlready;

	/// <summary>
	/// Info from the latest open; the timed refresh and the click handlers read it.
	/// </summary>
	private GUIConfirmationDialogInfo _data;

	public override void init()
	{
		base.init();
		Transform transform = base.transform;
		SingletonMono<BothGUIManager>.Instance.setConfirmationDialog(this);
		// These paths must match the prefab hierarchy; if a child is renamed, Find returns null
		// and the member access throws.
		_exitButton = transform.Find("Dialog/Header/Exit").gameObject;
		_oneButton = transform.Find("Dialog/Content/OneButton").gameObject;
		_twoButton = transform.Find("Dialog/Content/TwoButtons").gameObject;
		_acceptButton = transform.Find("Dialog/Content/TwoButtons/ButtonAccept").GetComponent<Button>();
		_cancelButton = transform.Find("Dialog/Content/TwoButtons/ButtonDecline").GetComponent<Button>();
		_headerText = transform.Find("Dialog/Header/Text/Text").GetComponent<TextMeshProUGUI>();
		_text = transform.Find("Dialog/Content/Text/Text").GetComponent<TextMeshProUGUI>();
		_textButtonAmount = transform.Find("Dialog/Content/OneButton/Button/AmountText").GetComponent<TextMeshProUGUI>();
		_textButton = transform.Find("Dialog/Content/OneButton/Button/Text").GetComponent<TextMeshProUGUI>();
		_gemSymbol = transform.Find("Dialog/Content/OneButton/Button/Gems").gameObject;
		_rateUsImage = transform.Find("Dialog/Content/RateUsImage").gameObject;
		_rateUsText = transform.Find("Dialog/Content/Text/RateUsText").GetComponent<TextMeshProUGUI>();
		_bg = transform.Find("Background").gameObject;
	}

	public void open(GUIConfirmationDialogInfo data)
	{
		_clickAlready = false;
		_data = data;
		updateHeaderText();
		updateText();
		_rateUsImage.SetActive(data.isRateUs);
		_bg.SetActive(data.bgEnable);
		_bg.GetComponent<Button>().interactable = data.bgClickable;
		if (data.oneButton)
		{
			_twoButton.SetActive(false);
			_oneButton.SetActive(true);
			// A custom accept label hides the gem icon and amount. With TID_NONE the button shows
			// the amount from buttonAmountMethod, filled in by updateTexts.
			if (_data.buttonAcceptText != TID.TID_NONE)
			{
				_gemSymbol.SetActive(false);
				_textButtonAmount.gameObject.SetActive(false);
				_textButton.gameObject.SetActive(true);
				_textButton.text = TextModel.findByNameAndReplaceLbs(_data.buttonAcceptText);
			}
			else
			{
				_gemSymbol.SetActive(true);
				_textButtonAmount.gameObject.SetActive(true);
				_textButton.gameObject.SetActive(false);
			}
			// updateTexts runs at once and then every 2 seconds until hide cancels it; only the
			// one-button layout starts this timer.
			InvokeRepeating("updateTexts", 0f, 2f);
			// The one-button layout always shows the exit button; showExitButton applies only to
			// the two-button layout.
			if (!_exitButton.activeSelf)
			{
				_exitButton.gameObject.SetActive(true);
			}
		}
		else
		{
			_oneButton.SetActive(false);
			_twoButton.SetActive(true);
			TextMeshProUGUI label = base.transform.Find("Dialog/Content/TwoButtons/ButtonAccept/Text").GetComponent<TextMeshProUGUI>();
			// TID_NONE falls back to the default confirm and cancel labels.
			TID labelTid = ((_data.buttonAcceptText == TID.TID_NONE) ? TID.TID_DIALOG_CONFIRM : _data.buttonAcceptText);
			label.text = TextModel.findByNameAndReplaceLbs(labelTid);
			label = base.transform.Find("Dialog/Content/TwoButtons/ButtonDecline/Text").GetComponent<TextMeshProUGUI>();
			labelTid = ((_data.buttonCancelText == TID.TID_NONE) ? TID.TID_DIALOG_CANCEL : _data.buttonCancelText);
			label.text = TextModel.findByNameAndReplaceLbs(labelTid);
			// getBgColor turns the default white into the red cancel sprite.
			_cancelButton.image.sprite = getBgColor(_data.buttonCancelColor, true);
			if (_data.buttonCancelDisabled)
			{
				// Disabled buttons are only greyed here; the click handlers are what ignore them.
				_cancelButton.image.color = Color.gray;
			}
			else
			{
				_cancelButton.image.color = Color.white;
			}
			if (_data.buttonAcceptDisabled)
			{
				_acceptButton.image.color = Color.gray;
			}
			else
			{
				_acceptButton.image.color = Color.white;
			}
			if (_data.showExitButton)
			{
				if (!_exitButton.activeSelf)
				{
					_exitButton.gameObject.SetActive(true);
				}
			}
			else if (_exitButton.activeSelf)
			{
				_exitButton.gameObject.SetActive(false);
			}
		}
		show();
	}

	public override void hide()
	{
		CancelInvoke();
		base.hide();
	}

	private void updateHeaderText()
	{
		if (_data.updateHeader)
		{
			string key = string.Empty;
			// Values under "<number>" or "<current>" keys are replaced with methodUpdateHeader's
			// result, in the stored list itself: ("<current>","3") becomes ("<current>","5") when
			// the method returns 5. methodUpdateHeader must be set when such a key exists.
			for (int i = _data.headerParameters.Count - 1; i >= 0; i--)
			{
				key = _data.headerParameters[i].Key;
				if (key.CompareTo("<number>") == 0 || key.CompareTo("<current>") == 0)
				{
					_data.headerParameters[i] = new KeyValuePair<string, string>(key, _data.methodUpdateHeader().ToString());
				}
			}
		}
		string header = TextModel.findByNameAndReplaceLbs(_data.headerText, _data.headerParameters.ToArray());
		_headerText.text = header;
	}

	private void updateText()
	{
		if (_data.updateText)
		{
			string key = string.Empty;
			for (int i = _data.mainTextParameters.Count - 1; i >= 0; i--)
			{
				key = _data.mainTextParameters[i].Key;
				// Only "<numberToUpdate>" keys are refreshed, from methodUpdateText, which must
				// then be set.
				if (key.CompareTo("<numberToUpdate>") == 0)
				{
					_data.mainTextParameters[i] = new KeyValuePair<string, string>(key, _data.methodUpdateText().ToString());
				}
			}
		}
		string message = TextModel.findByNameAndReplaceLbs(_data.mainText, _data.mainTextParameters.ToArray());
		// Rate-us prompts put the message in a separate label and hide the normal one.
		if (_data.isRateUs)
		{
			_rateUsText.text = message;
			_rateUsText.gameObject.SetActive(true);
			_text.gameObject.SetActive(false);
		}
		else
		{
			_rateUsText.gameObject.SetActive(false);
			_text.gameObject.SetActive(true);
			_text.text = message;
		}
	}

	private void updateButtonText()
	{
		// An amount of zero or less shows the localized word for free instead of a number.
		// buttonAmountMethod must be set whenever the accept text is TID_NONE.
		if (_data.buttonAmountMethod() <= 0)
		{
			_textButtonAmount.text = TextModel.findByNameAndReplaceLbs(TID.TID_WORD_FREE);
			return;
		}
		string amount = _data.buttonAmountMethod().ToString();
		_textButtonAmount.text = amount;
	}

	private void updateTexts()
	{
		if (_data != null)
		{
			if (_data.updateHeader)
			{
				updateHeaderText();
			}
			if (_data.updateText)
			{
				updateText();
			}
		}
		// Only the gem-amount form of the one-button layout needs its amount refreshed.
		if (_data.buttonAcceptText == TID.TID_NONE)
		{
			updateButtonText();
		}
	}

	public void clickInAccept()
	{
		// The hiding check and _clickAlready together allow at most one accept or reject callback
		// per open.
		if (isHiding() || _clickAlready)
		{
			return;
		}
		if (_data.buttonAcceptDisabled)
		{
			return;
		}
		_clickAlready = true;
		// The dialog is hidden before the callback runs.
		hide();
		if (_data.acceptMethod != null)
		{
			_data.acceptMethod();
		}
	}

	public void clickInReject()
	{
		if (isHiding() || _clickAlready)
		{
			return;
		}
		if (_data.buttonCancelDisabled)
		{
			return;
		}
		_clickAlready = true;
		hide();
		if (_data.cancelMethod != null)
		{
			_data.cancelMethod();
		}
	}

	public void clickInBackground()
	{
		// Background clicks do nothing unless backGroundIsReject is set; then they go through
		// reject, with its guards and cancel callback.
		if (_data.backGroundIsReject)
		{
			clickInReject();
		}
	}

	public void clickInExit()
	{
		// When exitIsReject is false, exit closes the dialog without running any callback.
		if (_data.exitIsReject)
		{
			clickInReject();
		}
		else
		{
			hide();
		}
	}

	public Sprite getBgColor(Color color, bool isButtonCancel)
	{
		// White means the default color: red for cancel, green otherwise. Any color other than
		// green gets the red sprite.
		if (color == Color.white)
		{
			color = ((!isButtonCancel) ? Color.green : Color.red);
		}
		if (color == Color.green)
		{
			return SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite("gui_long_green_button");
		}
		return SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite("gui_long_red_button");
	}

	/// <summary>
	/// Whenever this object is disabled, GUIManager is told to hide its dialog, if the manager
	/// exists.
	/// </summary>
	private void OnDisable()
	{
		if (SingletonMono<GUIManager>.Instance != null)
		{
			SingletonMono<GUIManager>.Instance.hideDialog();
		}
	}
}
