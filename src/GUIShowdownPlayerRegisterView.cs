/*
 * Fills one leaderboard row from a player's ShowdownPlayerData and takes the bracket from the
 * parent leaderboard's data. Init stores the data and draws once. Nothing is subscribed, so new
 * data needs another Init call. The player's promotion state sets the row tint, the arrow sprite
 * and the icon of the bracket the player would end up in. Reward texts and icons show only for
 * positive amounts.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;


// Used to show diferents players and their laderboard position
public class GUIShowdownPlayerRegisterView : MonoBehaviour
{
    // Views
	public TextMeshProUGUI PositionText;
	public TextMeshProUGUI LevelText;
	public TextMeshProUGUI NameText;
	public TextMeshProUGUI GemsRewardText;
	public TextMeshProUGUI CrownsRewardText;
	public TextMeshProUGUI EqualSignalText;
	public TextMeshProUGUI ScoreText;
	public Button Button;
	public Image BracketImage;
	public Image BackgroundImage;
	public Image ArrowImage;
	public Image GemsRewardImage;
	public Image CrownsRewardImage;

	// State
	private bool _mainPlayer;
	private ShowdownPlayerData _playerData;

	// Controller
	public GUIShowdownLeaderboardView _parent;

	// Init
	public void Init(ShowdownPlayerData playerData, GUIShowdownLeaderboardView parent, bool mainPlayer)
	{
		_parent = parent;
		_playerData = playerData;
		_mainPlayer = mainPlayer;

		// Just init
		Refresh();
	}

	// refresh ui
	private void Refresh()
	{
		ShowdownLeaderboardData leaderboardData = _parent.ShowdownLeaderboard.ShowdownLeaderboardData;
		ShowdownModel showdownModel = BaseModel<ShowdownModel>.FindByName(leaderboardData.ShowdownData.Bracket);
		// Promotion here uses the bracket's MaxShowdownPlayers, not a per-log player count.
		int promotionState = ShowdownModel.GemsPromotionStateAt(_playerData.Pos, showdownModel.MaxShowdownPlayers, true, showdownModel);
		int gems = showdownModel.GemsRewardAt(_playerData.Pos);
		int crowns = showdownModel.CrownsRewardAt(_playerData.Pos);

		bool showGreenArrow = true;
		ShowdownModel next;

		// Only state 0 clears showGreenArrow, so a row shows the equals sign instead of the arrow
		// only when the player stays in the bracket.
		switch (promotionState)
		{
			case 0:
				BackgroundImage.color = Color.white;
                ArrowImage.sprite = null;
				showGreenArrow = false;
				next = showdownModel;
				break;

			case 1:
				BackgroundImage.color = ColorExtensions.promotedColor;
				ArrowImage.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite("gui_green_arrow");
				next = showdownModel.Next();
				break;

			case -1:
				BackgroundImage.color = ColorExtensions.demotedColor;
				ArrowImage.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite("gui_red_arrow");
				next = showdownModel.Previous();
				break;

			default:
				next = showdownModel;
				break;
		}

		if (_mainPlayer)
		{
			// The main player's row is darkened by scaling the colour by 0.75 and then forcing
			// alpha back to 1; white becomes (0.75, 0.75, 0.75, 1).
			Color tmpColor = BackgroundImage.color * 0.75f;
			tmpColor.a = 1;
			BackgroundImage.color = tmpColor;
		}

		// Pos is zero-based, so Pos 0 is shown as "1.".
		PositionText.text = _playerData.Pos + 1 + ".";
		LevelText.text = _playerData.Level.ToString();
		NameText.text = _playerData.Name;
		GemsRewardText.text = (gems > 0) ? gems.ToString() : string.Empty;
		CrownsRewardText.text = crowns.ToString();
		ArrowImage.enabled = showGreenArrow;
		BracketImage.enabled = true;
		GemsRewardText.enabled = (gems > 0);
		CrownsRewardText.enabled = (crowns > 0);
		GemsRewardImage.enabled = (gems > 0);
		CrownsRewardImage.enabled = (crowns > 0);
		ScoreText.text = _playerData.Stars.ToString();
		EqualSignalText.enabled = !showGreenArrow;
		BracketImage.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(next.ExportName);
	}
}
