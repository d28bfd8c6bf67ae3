/*
 * The leaderboard of a tournament (the rank dialog's tournament tab and the tournament dialog).
 * Init binds it to the player's TournamentLeaderboard; Open shows the current tournament, or the one
 * of the history given, asking the server for its leaderboard (TournamentLeaderboard command). While
 * the answer is on its way a loading wheel turns; an answer asked for again within seconds is shown
 * from the last one. Each row shows the place, the player's name and level, the crowns won in the
 * tournament and the gems of the first three places; the player's own row is highlighted and
 * scrolled to. The header shows the league and the time left (or how long ago it finished).
 */
using System.Collections.Generic;
using Cocos2D;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TournamentLeaderboardView : MonoBehaviour
{
	public GameObject RegisterPrefab;
	public ScrollRect ScrollRect;
	public TextMeshProUGUI CompleteTimeText;
	public TextMeshProUGUI CompletedTimeTitle;
	public TextMeshProUGUI LeagueText;
	public Image LeagueImage;
	public Image LoadingWheelImage;

	private TournamentLeaderboard _board;
	private TournamentData _data;
	private int _mainPlayerAt;

	//---------------------------------------------------------------------
	public void Init(TournamentLeaderboard board)
	{
		findWidgets();
		_board = board;
		LoadingWheelImage.enabled = false;
	}

	public void Close()
	{
		enabled = false;
		stopLoadingWheel();
		gameObject.SetActive(false);
	}

	//---------------------------------------------------------------------
	public void Open(TournamentData data)
	{
		gameObject.SetActive(true);
		enabled = true;

		_data = data != null ? data : _board.Parent.Current;
		RectTransform content = ScrollRect.content;
		for (int i = 0; i < content.childCount; i++)
		{
			content.GetChild(i).gameObject.SetActive(false);
		}

		if (_data == null)
		{
			return;
		}

		updateHeader();

		bool delayed = _board.Request(_data.Id, OnRequestComplete);
		if (delayed)
		{
			UpdateRegisters();
		}
		else
		{
			LoadingWheelImage.enabled = true;
			CCRepeatForever turn = new CCRepeatForever(new CCRotateBy(1.0f, 360f));
			Singleton<CCActionManager>.Instance.AddAction(turn, LoadingWheelImage.transform, false);
		}
	}

	//---------------------------------------------------------------------
	private void updateHeader()
	{
		LeaguesModel league = BaseModel<LeaguesModel>.getByTID(_data.LeagueTid, _data.LeagueLevel);
		if (league != null)
		{
			LeagueText.text = TextModel.findByNameAndReplaceLbs(league.LeagueName);
			LeagueImage.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(league.ExportName);
		}

		GlobalTimePlanner timePlanner = SingletonMono<GlobalTimePlanner>.Instance;
		if (timePlanner.isComplete(_data.CompleteCt))
		{
			double ago = -timePlanner.remainingTimeSec((double)_data.CompleteCt);
			CompletedTimeTitle.text = "Completed:";
			CompleteTimeText.text = TimeUtils.getTimeString(ago, false, 2) + " Ago";
		}
		else
		{
			CompletedTimeTitle.text = "Time Remaining:";
			CompleteTimeText.text = TimeUtils.getTimeString(timePlanner.remainingTimeSec((double)_data.CompleteCt), false, 2);
		}
	}

	//---------------------------------------------------------------------
	private void OnRequestComplete()
	{
		stopLoadingWheel();
		if (!enabled || !gameObject.activeInHierarchy)
		{
			return;
		}
		UpdateRegisters();
	}

	private void stopLoadingWheel()
	{
		if (LoadingWheelImage != null)
		{
			LoadingWheelImage.enabled = false;
			Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(LoadingWheelImage.transform);
		}
	}

	//---------------------------------------------------------------------
	private void UpdateRegisters()
	{
		TournamentLeaderboardData leaderboardData = _board.TournamentLeaderboardData;
		if (leaderboardData == null)
		{
			return;
		}

		string playerId = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
		LeaguesModel league = BaseModel<LeaguesModel>.getByTID(leaderboardData.TournamentData.LeagueTid, leaderboardData.TournamentData.LeagueLevel);

		RectTransform content = ScrollRect.content;
		int childCount = content.childCount;
		List<TournamentPlayerData> players = leaderboardData.TournamentPlayers;
		_mainPlayerAt = -1;

		int i = 0;
		for (; i < players.Count; i++)
		{
			Transform row;
			if (i < childCount)
			{
				row = content.GetChild(i);
				row.gameObject.SetActive(true);
			}
			else
			{
				GameObject instance = Instantiate(RegisterPrefab, content);
				instance.SetActive(true);
				instance.transform.localScale = Vector3.one;
				row = instance.transform;
			}

			bool isMainPlayer = players[i].Id == playerId;
			if (isMainPlayer)
			{
				_mainPlayerAt = i;
			}
			fillRow(row, i, players[i], isMainPlayer, league);
		}

		for (; i < childCount; i++)
		{
			content.GetChild(i).gameObject.SetActive(false);
		}

		snapToPlayer(players.Count);
	}

	private static void fillRow(Transform row, int position, TournamentPlayerData player, bool isMainPlayer, LeaguesModel league)
	{
		row.name = "Register" + position;
		row.Find("PositionText").GetComponent<TextMeshProUGUI>().text = "#" + (position + 1);
		row.Find("NameText").GetComponent<TextMeshProUGUI>().text = player.Empty ? "-" : player.Name;
		row.Find("LevelText").GetComponent<TextMeshProUGUI>().text = player.Empty ? string.Empty : player.Level.ToString();
		row.Find("ScoreText").GetComponent<TextMeshProUGUI>().text = player.Empty ? string.Empty : player.Score.ToString();

		int gems = 0;
		if (league != null)
		{
			switch (position)
			{
				case (int)TournamentFinishedPosition.FIRST:
					gems = league.TournamentGemsRewardFirst;
					break;
				case (int)TournamentFinishedPosition.SECOND:
					gems = league.TournamentGemsRewardSecond;
					break;
				case (int)TournamentFinishedPosition.THIRD:
					gems = league.TournamentGemsRewardThird;
					break;
			}
		}
		TextMeshProUGUI gemsText = row.Find("GemsRewardText").GetComponent<TextMeshProUGUI>();
		gemsText.gameObject.SetActive(gems > 0);
		gemsText.text = gems.ToString();

		Image background = row.Find("BackgroundImage").GetComponent<Image>();
		background.color = isMainPlayer ? ColorExtensions.skyBlue : (player.Empty ? ColorExtensions.lightGray : Color.white);
	}

	/// <summary>
	/// Scrolls the list so that the player's own row is in view.
	/// </summary>
	private void snapToPlayer(int count)
	{
		if (_mainPlayerAt < 0 || count <= 1)
		{
			ScrollRect.verticalNormalizedPosition = 1f;
			return;
		}
		ScrollRect.verticalNormalizedPosition = 1f - _mainPlayerAt / (float)(count - 1);
	}

	//---------------------------------------------------------------------
	/// <summary>
	/// The widgets not set on the view are its children of the same names.
	/// </summary>
	private void findWidgets()
	{
		ScrollRect = findIfMissing(ScrollRect, "ScrollRect");
		CompleteTimeText = findIfMissing(CompleteTimeText, "CompleteTimeText");
		CompletedTimeTitle = findIfMissing(CompletedTimeTitle, "CompletedTimeTitle");
		LeagueText = findIfMissing(LeagueText, "LeagueText");
		LeagueImage = findIfMissing(LeagueImage, "LeagueImage");
		LoadingWheelImage = findIfMissing(LoadingWheelImage, "LoadingWheelImage");
		if (RegisterPrefab == null)
		{
			RegisterPrefab = Resources.Load<GameObject>("gui/Dialogs/TournamentDialog/TournamentRegisterView");
		}
	}

	private T findIfMissing<T>(T current, string path) where T : Component
	{
		return current != null ? current : transform.Find(path).GetComponent<T>();
	}
}
