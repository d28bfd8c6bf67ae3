/*
 * The tournament tab when the player is in no tournament. It shows the league whose tournament the
 * player would join (name and icon), how many players it holds, the gems of its first three places,
 * and the stars won towards entering (EnterStarsTournament of MaxEnterStarsTournament, as text and as
 * a fill bar). Stars are won in multiplayer battles, so the find opponent button goes to a battle;
 * with all the stars won the start button joins the tournament (Tournament.TournamentJoin).
 * Init must run before Open; Close only hides the view.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EnterTournamentView : MonoBehaviour
{
	public TextMeshProUGUI LeagueText;
	public Image LeagueImage;
	public TextMeshProUGUI PlayersText;
	public TextMeshProUGUI FirstRewardText;
	public TextMeshProUGUI SecondRewardText;
	public TextMeshProUGUI ThirdRewardText;
	public TextMeshProUGUI StarsText;
	public Image FillBar;
	public Button StartButton;
	public Button FindOpponentButton;

	private Tournament _tournament;

	public void Init(Tournament tournament)
	{
		findWidgets();
		_tournament = tournament;
	}

	public void Open()
	{
		gameObject.SetActive(true);

		PlayerInfo playerInfo = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo();
		LeaguesModel league = BaseModel<LeaguesModel>.getByTID(playerInfo.getLeague(), playerInfo.getLeagueLevel());
		if (league != null)
		{
			LeagueText.text = TextModel.findByNameAndReplaceLbs(league.LeagueName);
			LeagueImage.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(league.ExportName);
			PlayersText.text = league.MaxTournamentPlayers.ToString();
			FirstRewardText.text = league.TournamentGemsRewardFirst.ToString();
			SecondRewardText.text = league.TournamentGemsRewardSecond.ToString();
			ThirdRewardText.text = league.TournamentGemsRewardThird.ToString();
		}

		int stars = _tournament.EnterStarsTournament;
		int maxStars = _tournament.MaxEnterStarsTournament;
		StarsText.text = stars + "/" + maxStars;
		FillBar.fillAmount = maxStars > 0 ? stars / (float)maxStars : 0f;

		StartButton.gameObject.SetActive(_tournament.CanEnterTournament);
		StartButton.onClick.RemoveAllListeners();
		StartButton.onClick.AddListener(_tournament.TournamentJoin);

		FindOpponentButton.gameObject.SetActive(!_tournament.CanEnterTournament);
		FindOpponentButton.onClick.RemoveAllListeners();
		FindOpponentButton.onClick.AddListener(ClickInFindOpponent);
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Goes to a multiplayer battle, where the stars won count to enter the tournament.
	/// </summary>
	public void ClickInFindOpponent()
	{
		if (SingletonMono<GUIManager>.Instance.checkAttackConditions(false, false))
		{
			SingletonMono<GUIManager>.Instance.goToAttack();
		}
	}

	//---------------------------------------------------------------------
	/// <summary>
	/// The widgets not set on the view are its children of the same names.
	/// </summary>
	private void findWidgets()
	{
		LeagueText = findIfMissing(LeagueText, "LeagueText");
		LeagueImage = findIfMissing(LeagueImage, "LeagueImage");
		PlayersText = findIfMissing(PlayersText, "PlayersText");
		FirstRewardText = findIfMissing(FirstRewardText, "FirstRewardText");
		SecondRewardText = findIfMissing(SecondRewardText, "SecondRewardText");
		ThirdRewardText = findIfMissing(ThirdRewardText, "ThirdRewardText");
		StarsText = findIfMissing(StarsText, "StarsText");
		FillBar = findIfMissing(FillBar, "FillBar");
		StartButton = findIfMissing(StartButton, "StartButton");
		FindOpponentButton = findIfMissing(FindOpponentButton, "FindOpponentButton");
	}

	private T findIfMissing<T>(T current, string path) where T : Component
	{
		return current != null ? current : transform.Find(path).GetComponent<T>();
	}
}
