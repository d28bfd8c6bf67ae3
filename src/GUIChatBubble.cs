/*
 * Shows a bubble of action buttons beside a clicked chat message and forwards the chosen action to
 * the GUIChat stored by init, which must run before any click. updateData stores the message,
 * positions the bubble, shows each button the main player's data and the message allow, labels up
 * to three coordinate buttons, then calls show to fade the bubble in. hide fades the bubble out
 * and schedules hideDelayed after _timeAnimation to deactivate it. While that fade-out runs,
 * _fading is set, and show retries updateData later instead of opening at once.
 */
using System.Collections.Generic;
using Cocos2D;
using TMPro;
using UnityEngine;


public class GUIChatBubble : MonoBehaviour
{

public float _timeAnimation = 0.2f;

public GameObject _scoutBtn;

public GameObject _viewClanButton;

public GameObject _donateButton;

public GameObject _pos1Button;

public GameObject _pos2Button;

public GameObject _pos3Button;

public GameObject _reportButton;

private int _invokeIdShow;

public CanvasGroup _canvas;

private bool _fading;

private GUIChat _chat;

private GUIChatFullMessage _messageClicked;

private bool _canClick;

public void init(GUIChat chat)
{
	this._chat = chat;
	this.hide();
}

private bool hasViewClanButton(GUIChatFullMessage messageClicked)
{
	// The unlock level is read from global settings by name, and the main player's level is
	// compared against it.
	int clanUnlockLevel = BaseModel<GlobalsModel>.FindByName("TID_UNLOCK_CLANS_LEVEL", 1).NumberValue;
	return Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel() >= clanUnlockLevel && messageClicked.getMessage().hasClan();
}

private bool hasScoutBtn(GUIChatFullMessage messageClicked)
{
	string playerID = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
	bool isOwnMessage = messageClicked.getMessage().playerId == playerID;
	return !isOwnMessage;
}

private bool hasDonateBtn(GUIChatFullMessage messageClicked)
{
	return Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().belongsToMyClan(messageClicked.getMessage().getClanId());
}

/// <summary>
/// The report button is hidden for the player's own messages and for messages from a sender with a
/// clan that belongs to the player's clan; every other message shows it.
/// </summary>
private bool hasReportBtn(GUIChatFullMessage messageClicked)
{
	bool result;
	if (Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID() != messageClicked.getMessage().playerId)
	{
		if (messageClicked.getMessage().hasClan() && Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().belongsToMyClan(messageClicked.getMessage().playerData.clanId))
		{
			result = false;
		}
		else
		{
			result = true;
		}
	}
	else
	{
		result = false;
	}
	return result;
}

/// <summary>
/// Only the four action buttons are checked here; coordinate buttons are ignored.
/// </summary>
public bool willHaveBubbleButtons(GUIChatFullMessage messageClicked)
{
	return this.hasViewClanButton(messageClicked) || this.hasScoutBtn(messageClicked) || this.hasDonateBtn(messageClicked) || this.hasReportBtn(messageClicked);
}

public void updateData(GUIChatFullMessage messageClicked)
{
	this._messageClicked = messageClicked;
	// updatePos reads _messageClicked, so the field is set before it.
	this.updatePos();
	this._viewClanButton.SetActive(this.hasViewClanButton(messageClicked));
	this._donateButton.SetActive(this.hasDonateBtn(messageClicked));
	this._scoutBtn.SetActive(this.hasScoutBtn(messageClicked));
	this._reportButton.SetActive(this.hasReportBtn(messageClicked));
	// For example, with two points, the first two buttons get the "go" text with "<current>"
	// replaced by "x,y" and the third is hidden. Points beyond the third get no button.
	List<Point> allPoints = messageClicked.getAllPoints();
	if (allPoints.Count > 0)
	{
		this._pos1Button.SetActive(true);
		KeyValuePair<string, string> kv = new KeyValuePair<string, string>("<current>", allPoints[0].x + "," + allPoints[0].y);
		string text = TextModel.findByNameAndReplaceLbs(TID.TID_CHAT_BUBBLE_GO_BUTTON, new KeyValuePair<string, string>[]
		{
			kv
		});
		this._pos1Button.GetComponentInChildren<TextMeshProUGUI>().text = text;
		if (allPoints.Count > 1)
		{
			this._pos2Button.SetActive(true);
			kv = new KeyValuePair<string, string>("<current>", allPoints[1].x + "," + allPoints[1].y);
			text = TextModel.findByNameAndReplaceLbs(TID.TID_CHAT_BUBBLE_GO_BUTTON, new KeyValuePair<string, string>[]
			{
				kv
			});
			this._pos2Button.GetComponentInChildren<TextMeshProUGUI>().text = text;
			if (allPoints.Count > 2)
			{
				this._pos3Button.SetActive(true);
				kv = new KeyValuePair<string, string>("<current>", allPoints[2].x + "," + allPoints[2].y);
				text = TextModel.findByNameAndReplaceLbs(TID.TID_CHAT_BUBBLE_GO_BUTTON, new KeyValuePair<string, string>[]
				{
					kv
				});
				this._pos3Button.GetComponentInChildren<TextMeshProUGUI>().text = text;
			}
			else
			{
				this._pos3Button.SetActive(false);
			}
		}
		else
		{
			this._pos2Button.SetActive(false);
			this._pos3Button.SetActive(false);
		}
	}
	else
	{
		this._pos1Button.SetActive(false);
		this._pos2Button.SetActive(false);
		this._pos3Button.SetActive(false);
	}
	this.show();
}

public void updatePosNextFrame()
{
	// Runs updatePos through GlobalTimePlanner after a delay of about 0.02 seconds instead of
	// immediately.
	SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 0.019999999552965164, new InvokeTimeFinish(this.updatePos), 0.02f, 1f);
}

public void updatePos()
{
	Vector3 position = this._messageClicked.transform.position;
	base.transform.position = position;
	// Shifts the bubble from the message's position by half the message's sizeDelta, scaled by the
	// bubble's x lossy scale; a 400x100 message at scale 1 moves it by (200, 50).
	base.transform.position += (Vector3)(this._messageClicked.GetComponent<RectTransform>().sizeDelta * 0.5f * base.transform.lossyScale.x);
	// Once the bubble's anchored y goes past 1080 it is hidden.
	if (base.transform.GetComponent<RectTransform>().anchoredPosition.y > 1080f)
	{
		this.hide();
	}
}

public void clickInScout()
{
	if (this._canClick)
	{
		this._chat.clickInScout(this._messageClicked.getMessage().playerId);
	}
	// The flag is cleared after any click, so only the first click after a show reaches GUIChat;
	// the next show sets it again. The other click handlers follow the same rule.
	this._canClick = false;
}

public void clickInViewClan()
{
	if (this._canClick)
	{
		this._chat.clickInViewClan(this._messageClicked.getMessage().getClanId());
	}
	this._canClick = false;
}

public void clickInDonate()
{
	if (this._canClick)
	{
		this._chat.clickInDonate(this._messageClicked.getMessage().playerName, this._messageClicked.getMessage().playerId);
	}
	this._canClick = false;
}

public void clickInReport()
{
	if (this._canClick)
	{
		this._chat.clickInReport(this._messageClicked.getMessage());
	}
	this._canClick = false;
}

public void show()
{
	// While fading out, show schedules updateData to run again after _timeAnimation. The planner
	// id is kept so hide can cancel that retry.
	if (this._fading)
	{
		this._invokeIdShow = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), this._timeAnimation, new InvokeTimeFinish(() => this.updateData(this._messageClicked)), this._timeAnimation, 1f).id;
		return;
	}
	this._canClick = true;
	// Pending fade actions on the canvas are removed so a running fade-out does not compete with
	// this fade-in.
	Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(this._canvas);
	base.gameObject.SetActive(true);
	this._canvas.alpha = 0f;
	Singleton<CCActionManager>.Instance.AddAction(new CCActionFadeInCanvasGroup(this._timeAnimation, 0f, 1f), this._canvas, false);
}

public void hide()
{
	this._canClick = false;
	this._fading = true;
	Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(this._canvas);
	Singleton<CCActionManager>.Instance.AddAction(new CCActionFadeOutCanvasGroup(this._timeAnimation, 1f, 0f), this._canvas, false);
	// Cancels any retry scheduled by show, so a bubble being hidden is not reopened by it.
	SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(this._invokeIdShow);
	SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), this._timeAnimation, new InvokeTimeFinish(this.hideDelayed), this._timeAnimation, 1f);
}

public void hideDelayed()
{
	// Clearing _fading lets the next show open the bubble directly; the coordinate buttons are
	// also switched off until updateData runs again.
	this._fading = false;
	base.gameObject.SetActive(false);
	this._pos1Button.SetActive(false);
	this._pos2Button.SetActive(false);
	this._pos3Button.SetActive(false);
}

public bool isHidden()
{
	return !base.gameObject.activeSelf;
}

public bool isFading()
{
	return this._fading;
}

public bool isOpen()
{
	// A bubble that is active but still fading out counts as not open.
	return base.gameObject.activeSelf && !this.isFading() && !this.isHidden();
}

public GUIChatFullMessage getChatMessage()
{
	return this._messageClicked;
}
}
