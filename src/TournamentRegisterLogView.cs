/*
 * One finished tournament in the tournament history (TournamentLogView): the place the player
 * finished in, the league it was played in, the crowns won and how long ago it finished. The row is
 * green for the gem places when promotions and demotions were on. Its view details button shows the
 * tournament's leaderboard (TournamentLogView.ViewDetails).
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TournamentRegisterLogView : MonoBehaviour
{
	public TextMeshProUGUI PositionText;
	public TextMeshProUGUI LeagueText;
	public TextMeshProUGUI ScoreText;
	public TextMeshProUGUI TimeAgoText;
	public Image LeagueImage;
	public Image BackgroundImage;
	public Button ViewDetailsButton;

	public TournamentLogView Parent;

	private int _index;

	//---------------------------------------------------------------------
	/// <summary>
	/// Shows the index-th tournament of the history. expireCt is the time its details expire at
	/// (below 0: they do not expire).
	/// </summary>
	public void Refresh(int index, int position, int completeCt, int score, int expireCt, bool promotionDemotionEnabled, LeaguesModel league)
	{
		findWidgets();
		_index = index;

		PositionText.text = "#" + (position + 1);
		ScoreText.text = score.ToString();
		if (league != null)
		{
			LeagueText.text = TextModel.findByNameAndReplaceLbs(league.LeagueName);
			LeagueImage.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(league.ExportName);
		}

		bool rewarded = position <= (int)TournamentFinishedPosition.THIRD;
		BackgroundImage.color = promotionDemotionEnabled && rewarded ? ColorExtensions.promotedColor : Color.white;

		double ago = -SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec((double)completeCt);
		TimeAgoText.text = TimeUtils.getTimeString(ago) + " Ago";

		bool expired = expireCt >= 0 && SingletonMono<GlobalTimePlanner>.Instance.isComplete(expireCt);
		ViewDetailsButton.gameObject.SetActive(!expired);
		ViewDetailsButton.onClick.RemoveAllListeners();
		ViewDetailsButton.onClick.AddListener(ClickInViewDetails);
	}

	//---------------------------------------------------------------------
	public void ClickInViewDetails()
	{
		if (Parent != null)
		{
			Parent.ViewDetails(_index);
		}
	}

	//---------------------------------------------------------------------
	/// <summary>
	/// The widgets not set on the view are its children of the same names.
	/// </summary>
	private void findWidgets()
	{
		PositionText = findIfMissing(PositionText, "PositionText");
		LeagueText = findIfMissing(LeagueText, "LeagueText");
		ScoreText = findIfMissing(ScoreText, "ScoreText");
		TimeAgoText = findIfMissing(TimeAgoText, "TimeAgoText");
		LeagueImage = findIfMissing(LeagueImage, "LeagueImage");
		BackgroundImage = findIfMissing(BackgroundImage, "BackgroundImage");
		ViewDetailsButton = findIfMissing(ViewDetailsButton, "ViewDetailsButton");
	}

	private T findIfMissing<T>(T current, string path) where T : Component
	{
		return current != null ? current : transform.Find(path).GetComponent<T>();
	}
}
