/*
 * Shows the waiting screen after the player joins a showdown that has not started yet. Open fills
 * in the bracket and the player count, starts an endless spin on the loading wheel through the
 * Cocos2D action manager, and binds the cancel button to leaving. Update shows the time since
 * joining on every frame. Close hides the screen and removes the spin. Init must come before Open,
 * because Open and Update read _showdown.Current.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Cocos2D;


public class GUIShowdownPrestartView : MonoBehaviour
{
	// View
	public TextMeshProUGUI NumberPlayersText;
	public TextMeshProUGUI JoinedTimeText;
	public TextMeshProUGUI BracketText;
	public Image BracketImage;
	public Image LoadingWheelImage;
	public Button CancelButton;

	// Data of this dialog
	private Showdown _showdown;

	// Init
	public void Init(Showdown showdown)
	{
		_showdown = showdown;
	}

	// Open Dialog
	public void Open()
	{
		string bracket = _showdown.Player.getPlayerInfo().getBracket();
		ShowdownModel showdownModel = BaseModel<ShowdownModel>.FindByName(bracket);
		BracketImage.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(showdownModel.ExportName);
		BracketText.text = TextModel.findByNameAndReplaceLbs(showdownModel.BracketName);

		// Number of players
		NumberPlayersText.text = (_showdown.Current.MaxPlayers - _showdown.Current.Data.OppenPositions) + "/" + _showdown.Current.MaxPlayers;

		// Show loading wheel
		LoadingWheelImage.enabled = true;

		// Keep the wheel spinning
		CCRotateBy rotateAround = new CCRotateBy(1f, 360);
		CCRepeatForever repeatForever = new CCRepeatForever(rotateAround);
		CCActionManager.Instance.AddAction(repeatForever, LoadingWheelImage.transform, false);

		// Show Dialog
		this.gameObject.SetActive(true);

		// Button
		CancelButton.onClick.RemoveAllListeners();
		CancelButton.onClick.AddListener(_showdown.ShowdownLeave);
	}

	// Update
	private void Update()
	{
		int joined = _showdown.Current.Data.Joined;
		// The remaining time to the join timestamp is negated, so the text counts up from the
		// moment of joining.
		int expireTime = -SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(joined);
		JoinedTimeText.text = TimeUtils.getTimeString(expireTime);
	}

	// for animation and coroutine
	public void Close()
	{
		StopAllCoroutines();
		this.gameObject.SetActive(false);

		// For animation
		LoadingWheelImage.enabled = false;
		// Removing the action keeps the repeat-forever spin from stacking on the wheel when the
		// dialog opens again.
		CCActionManager.Instance.RemoveAllActionsFromTarget(LoadingWheelImage.transform);
	}
}
