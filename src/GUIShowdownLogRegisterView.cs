/*
 * Draws one row of the showdown history list from a single past showdown log: finish position,
 * stars, bracket name and icon, time since completion, and whether the entry has expired. Init
 * binds the row to a log and subscribes to its PropertyChanged, so any change to the log redraws
 * the row through Refresh. Close undoes that subscription. The details button checks expiry again
 * at click time and either marks the row expired or asks the parent history view to open details
 * for the row's index.
 */
using System.ComponentModel;
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class GUIShowdownLogRegisterView : MonoBehaviour
{
    public TextMeshProUGUI PositionText;
	public TextMeshProUGUI BracketText;
	public TextMeshProUGUI ExpireText;
	public TextMeshProUGUI ScoreText;
	public TextMeshProUGUI TimeAgoText;
	public Image BraketImage;
	public Image BackgroundImage;
	public Button ViewDetailsButton;

	private int _index;
	private ShowdownLog _showdownLog;
	private GUIShowdownHistoryView _parent;

	public void Init(ShowdownLog showdownLog, GUIShowdownHistoryView parent, int index)
	{
		_parent = parent;
		// A reused row drops its handler on the previous log first, so it never redraws for a log
		// it no longer shows.
		if (_showdownLog != null)
			_showdownLog.PropertyChanged -= ShowdownLog_PropertyChanged;
		_showdownLog = showdownLog;
		_showdownLog.PropertyChanged += ShowdownLog_PropertyChanged;
		_index = index;

		Refresh();
	}

	private void ShowdownLog_PropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		// Refresh
		Refresh();
	}

	private void Refresh()
	{
		ShowdownLogData showdownLogData = _showdownLog.Data;
		ShowdownModel showdownModel = BaseModel<ShowdownModel>.FindByName(showdownLogData.Bracket);
		// Promotion state 1 tints the row green, -1 red and 0 white; any other value leaves the
		// tint from the last refresh.
		int promotionState = ShowdownModel.GemsPromotionStateAt(showdownLogData.Position, _showdownLog.MaxPlayers, true, showdownModel);

		switch (promotionState)
		{
			case 0:
				BackgroundImage.color = Color.white;
				break;

			case 1:
				BackgroundImage.color = Color.green;
				break;

			case -1:
				BackgroundImage.color = Color.red;
				break;
		}

		// Position is zero-based, so position 0 is shown as "#1".
		PositionText.text = "#" + (showdownLogData.Position + 1);
		ScoreText.text = showdownLogData.Stars.ToString();
		BracketText.text = TextModel.findByNameAndReplaceLbs(showdownModel.BracketName);
		BraketImage.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(showdownModel.ExportName);
		// The remaining time to CompleteCt is negated and shown with " Ago", treating it as
		// elapsed seconds.
		int timeAgo = -SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(showdownLogData.CompleteCt);
		bool isExpired = SingletonMono<GlobalTimePlanner>.Instance.isComplete(showdownLogData.ExpireCt);
		ViewDetailsButton.gameObject.SetActive(!SingletonMono<GlobalTimePlanner>.Instance.isComplete(showdownLogData.ExpireCt));
		ExpireText.enabled = isExpired;
		TimeAgoText.text = TimeUtils.getTimeString(timeAgo) + " Ago";
	}

	public void ClickInViewDetails(int resPos)
	{
		bool isExpired = SingletonMono<GlobalTimePlanner>.Instance.isComplete(_showdownLog.Data.ExpireCt);

		// The log can expire while the list stays open, so expiry is checked again here and the
		// row is switched to its expired look.
		if (isExpired)
		{
			SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_TOURNAMENT_EXPIRE, Color.red);
			ViewDetailsButton.gameObject.SetActive(false);
			ExpireText.enabled = true;
		}

		else
		{
			_parent.ViewDetails(_index);
		}
	}

	public void Close()
	{
		ViewDetailsButton.onClick.RemoveAllListeners();
		_showdownLog.PropertyChanged -= ShowdownLog_PropertyChanged;
	}
}
