/*
 * Fills one leaderboard row from an LBEntry. It sets the rank position, league icon, level badge,
 * name, level, gem reward for the top three and crown count, and greys the row background when the
 * entry is the local player.
 */
using Prot2D.LeaderBoard;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIRankPlayerInfo : MonoBehaviour
{
	private bool _initialized;

	public TextMeshProUGUI _position;

	public Image _playerLeague;

	public Image _playerBadge;

	public TextMeshProUGUI _playerName;

	public TextMeshProUGUI _playerLevel;

	public Image _gemsSimbol;

	public TextMeshProUGUI _gemsReward;

	public TextMeshProUGUI _rankAmount;

	private LBEntry _playerData;

	private GUIRankTabTopPlayers _parent;

	public void init()
	{
		if (!_initialized)
		{
            _initialized = true;
        }
    }

    public void updateData(GUIRankTabTopPlayers parent, LBEntry playerData, int position)
	{
		_parent = parent;
		_playerData = playerData;
		_position.text = position + ".";
		// A leagueTID of 0 skips the league lookup, so the league image keeps whatever sprite it
		// had before.
		if (playerData.leagueTID != 0)
		{
			LeaguesModel league = BaseModel<LeaguesModel>.getByTID(playerData.leagueTID, playerData.leagueLevel);
			_playerLeague.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(league.ExportName);
		}
		_playerBadge.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite("gui_level_badge_00");
		_playerBadge.SetNativeSize();
		// Across these steps the badge ends at 1.2 times its native size. For example, a 50×50
		// sprite becomes 100×100 after doubling and then 60×60 after the 0.6 scale.
		_playerBadge.GetComponent<RectTransform>().sizeDelta = _playerBadge.GetComponent<RectTransform>().sizeDelta * 2f;
		RectTransform badgeRect = _playerBadge.GetComponent<RectTransform>();
		float scale = 0.6f;
		badgeRect.sizeDelta = new Vector2(badgeRect.sizeDelta.x * scale, badgeRect.sizeDelta.y * scale);
		_playerName.text = playerData.name;
		_playerLevel.text = playerData.level.ToString();
		// Only positions 1 to 3 read a gem reward from the global settings. Every other position
		// shows "-", and the gem symbol below is disabled for them.
		switch (position)
		{
		case 1:
			_gemsReward.text = BaseModel<GlobalsModel>.FindByName("SOLO_LEAGUE_GEMS_REWARD_FIRST", 1).NumberValue.ToString();
			break;
		case 2:
			_gemsReward.text = BaseModel<GlobalsModel>.FindByName("SOLO_LEAGUE_GEMS_REWARD_SECOND", 1).NumberValue.ToString();
			break;
		case 3:
			_gemsReward.text = BaseModel<GlobalsModel>.FindByName("SOLO_LEAGUE_GEMS_REWARD_THIRD", 1).NumberValue.ToString();
			break;
		default:
			_gemsReward.text = "-";
			break;
		}
		_gemsSimbol.enabled = (position > 0 && position <= 3);
		_rankAmount.text = playerData.crows.ToString();
		// Grey marks the local player's own row. The white branch resets a row that was grey from
		// an earlier call.
		if (Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID() == playerData.playerId)
		{
			base.transform.GetComponent<Image>().color = Color.gray;
		}
		else
		{
			base.transform.GetComponent<Image>().color = Color.white;
		}
	}

	public void click()
	{
	}
}
