/*
 * The tournament tab when the player is in no tournament: the league whose tournament the player
 * would join (name and icon), how many players it holds and the gems of its first three places.
 * A player enters by winning stars in multiplayer battles (Tournament.AddStarsToEnterTournament), so
 * the find opponent button goes to a battle. Init must run before Open; Close only hides the view.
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
	public Button FindOpponentButton;

	private Tournament _tournament;

	public void Init(Tournament tournament)
	{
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

		FindOpponentButton.gameObject.SetActive(_tournament != null && !_tournament.IsJoininedTournament);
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
}
