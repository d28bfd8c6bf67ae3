/*
 * Drives the panel shown while a tournament round runs. Init must store the Showdown before Open.
 * Open shows the panel, loads the player's bracket sprite and name, wires the button to the
 * tournament dialog and sets the opponents badge once. While the panel is active, Update rewrites
 * the countdown every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIShowdownStarted : MonoBehaviour {

	public TextMeshProUGUI TimeRemainingToEnd;

	public TextMeshProUGUI		BracketText;
	public UnityEngine.UI.Image BracketImage;
	public UnityEngine.UI.Button ShowdownButton;
	
	public UnityEngine.UI.Image BadgeImage;
	public TextMeshProUGUI		BadgeText;



	private Showdown _showdown;
	
	/// <summary>
	/// Must run before Open or Update, since both read _showdown without a null check.
	/// </summary>
	public void Init(Showdown showdown) {
		_showdown = showdown;
	}
	
	public void Open() {
		gameObject.SetActive(true);
		
		//init bracket
		string bracketId = _showdown.Player.getPlayerInfo().getBracket();
		ShowdownModel bracket = ShowdownModel.FindByName(bracketId);
		BracketImage.sprite = Prot2DSpriteCache.Instance.getGUISprite(bracket.ExportName);
		BracketText.text = TextModel.findByNameAndReplaceLbs(bracket.BracketName);
		
		//init dialog open
		ShowdownButton.onClick.RemoveAllListeners();
		ShowdownButton.onClick.AddListener(() => {
			SingletonMono<GUIManager>.Instance.openDialog(GUIManager.EDialogs.ShowdownDialog);
		});

		UpdateBadge (_showdown);
	}

	void Update () {
		// CompleteCt is the round's end time ("ct"), which remainingTimeSec counts down to.
		int idx = _showdown.Current.Data.CompleteCt;
		int sec = SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(idx);
		TimeRemainingToEnd.text = TimeUtils.getTimeString(sec);
	}
	
	public void Close() {
		gameObject.SetActive(false);
	}

	void UpdateBadge(Showdown showdown) {
		var badgeOn = false;
		if (showdown.IsJoininedShowdown && showdown.Current.IsStarted) {
			// One slot is subtracted for the player. For example, MaxPlayers 8 with 3 opponents
			// attacked gives 8-1-3=4, so the badge shows "4".
			badgeOn = (showdown.Current.MaxPlayers - 1 - showdown.Current.Data.OpponentsAttackedArr.Length) >0;
		}

		BadgeImage.enabled = badgeOn;
		BadgeText.enabled = badgeOn;

		if (badgeOn) {
			BadgeText.text = (showdown.Current.MaxPlayers - 1 - showdown.Current.Data.OpponentsAttackedArr.Length).ToString ();
		}
	}

	/// <summary>
	/// Pulses the badge to scale 1.2 and back, 0.5 s each way, forever.
	/// </summary>
	void initNotificationFlickering()
	{
		if (Cocos2D.CCActionManager.Instance == null)
		{
			return;
		}

		float duration = 0.5f;
		float scale = 1.2f;
		
		Cocos2D.CCScaleTo scaleTo = new Cocos2D.CCScaleTo(duration, scale);
		Cocos2D.CCScaleTo scaleBack = new Cocos2D.CCScaleTo(duration, 1);
		Cocos2D.CCSequence seq = new Cocos2D.CCSequence(scaleTo, scaleBack);
		Cocos2D.CCRepeatForever actionFlick = new Cocos2D.CCRepeatForever(seq);
		
		
		Cocos2D.CCActionManager.Instance.AddAction(actionFlick, BadgeImage.transform,false);
	}

	void finishNotificationFlickering() 
	{
		if (Cocos2D.CCActionManager.Instance != null)
		{
			Cocos2D.CCActionManager.Instance.RemoveAllActionsFromTarget(BadgeImage.transform);
			// Removing the actions can leave the badge mid-pulse, so its scale is reset.
			BadgeImage.transform.localScale = Vector3.one;
		}
	}
}
