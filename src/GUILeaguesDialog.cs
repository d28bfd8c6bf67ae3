/*
 * Builds a scrollable list with one row for each LeaguesModel row, and shows the player's current
 * league icon on a header bar. GUILeaguesDialog.init caches child references by path and creates
 * the rows. It then either subscribes to the battle map scene load or refreshes at once. Each row
 * fills its icon, name and crown requirement and hides reward groups whose amount is not positive.
 * The dialog's updateData sets the bar icon from the main player's league and level.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using TMPro;

using SimpleJSON;

/// <summary>
/// GUI League info for shop rankings.
/// </summary>
public class GUILeagueInfo : MonoBehaviour
{
	/// <summary>
	/// Children are found by fixed path names, so a renamed child in the prefab makes Find return
	/// null here.
	/// </summary>
	public void init(LeaguesModel model)
	{
		UnityEngine.UI.Image icon = transform.Find("Icon").GetComponent<UnityEngine.UI.Image>();
		icon.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(model.ExportName);

		TextMeshProUGUI txt = transform.Find("Name").GetComponent<TextMeshProUGUI>();
		txt.text = TextModel.findByNameAndReplaceLbs(model.LeagueName);

		txt = transform.Find("CrownAmount").GetComponent<TextMeshProUGUI>();
		txt.text = model.MinCrownReq.ToString();

		// A zero or negative reward hides its whole group, so a row shows only the rewards its
		// league gives; the same rule applies to stones and gems below.
		if (model.BattleBonusGold > 0)
		{
			txt = transform.Find("Resources/GoldReward/Amount").GetComponent<TextMeshProUGUI>();
			txt.text = "" + model.BattleBonusGold;
		}
		else
		{
			transform.Find("Resources/GoldReward").gameObject.SetActive(false);
		}

		if (model.BattleBonusStone > 0)
		{
			txt = transform.Find("Resources/StonesReward/Amount").GetComponent<TextMeshProUGUI>();
			txt.text = "" + model.BattleBonusStone;
		}
		else
		{
			transform.Find("Resources/StonesReward").gameObject.SetActive(false);
		}

		if (model.TournamentGemsRewardFirst > 0)
		{
			TextMeshProUGUI txt1 = transform.Find("GemsReward/Amount").GetComponent<TextMeshProUGUI>();
			txt1.text = "" + model.TournamentGemsRewardFirst;
		}
		else
		{
			transform.Find("GemsReward").gameObject.SetActive(false);
		}
	}

	public void updateData(bool selected=false)
	{
		// A gray background marks the selected row; any other call resets it to white.
		if (selected)
			transform.Find("BG").GetComponent<UnityEngine.UI.Image>().color = Color.gray;
		else
			transform.Find("BG").GetComponent<UnityEngine.UI.Image>().color = Color.white;
	}
}

/// <summary>
/// GUI League dialog - shows infor about all league rankings.
/// </summary>
public class GUILeaguesDialog : GUIDialogContent 
{
	public GUILeagueInfo _prefabLeagueInfo;

	TextMeshProUGUI _crownsText;
	UnityEngine.UI.Image _leagueBefore;
	UnityEngine.UI.Image _leagueAfter;
	UnityEngine.UI.Image _bar;
	UIList _list;

	string _lastLeague;
	/// <summary>
	/// Rows keyed by league name, filled in generateLeagueInfo.
	/// </summary>
	Dictionary<string, GUILeagueInfo> _leagues;

	protected override void init()
	{
		base.init();

		_crownsText = transform.Find("Top/Bar/Text").GetComponent<TextMeshProUGUI>();
		_leagueBefore = transform.Find("Top/Bar/LeagueBefore").GetComponent<UnityEngine.UI.Image>();
		_leagueAfter = transform.Find("Top/Bar/LeagueAfter").GetComponent<UnityEngine.UI.Image>();
		_bar = transform.Find("Top/Bar/Fill").GetComponent<UnityEngine.UI.Image>();

        _list = transform.Find("Bot/Scroll/UIList").GetComponent<UIList>();

		_leagues = new Dictionary<string, GUILeagueInfo>();
		generateLeagueInfo();

		//HACK: it adds event to refresh for next scene
		//if query start from another scene - need refresh now.
		if (SingletonMono<SceneManager>.Instance.isStartingTheGame())
			SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += updateLeagueInfo;
		else
			updateLeagueInfo(SingletonMono<SceneManager>.Instance.getCurScene());
	}

	public void generateLeagueInfo()
	{
		foreach (LeaguesModel model in BaseModel<LeaguesModel>.getAllExcelRows())
		{
			GUILeagueInfo info = Instantiate<GUILeagueInfo>(_prefabLeagueInfo);
			info.init(model);

			// Dictionary.Add throws if two rows share a LeagueName, which stops the rest of the
			// list from being built.
			_leagues.Add(model.LeagueName, info);
			info.transform.SetParent(_list.transform);
			// SetParent keeps world scale by default, so the local scale is reset to one to match
			// the list.
			info.transform.localScale = Vector3.one;
		}
		_list.Reposition(false); 
		_list.resize(0, 0);
	}

	/// <summary>
	/// Updates the header bar before the league rows.
	/// </summary>
	protected override void updateData()
	{
		updateBarData();
		updateLeagueInfo(SingletonMono<SceneManager>.Instance.getCurScene());
	}

	public void updateBarData()
	{
		long crowns = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getCrowns();
		TID curLeague = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getLeague();
		int curLeagueLevel = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getLeagueLevel();
		// The player's league TID and level together pick the model; its ExportName gives the
		// sprite for the icon before the bar.
		LeaguesModel franchiseInfo = BaseModel<LeaguesModel>.getByTID(curLeague, curLeagueLevel);

		_leagueBefore.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(franchiseInfo.ExportName);
	}

	public void updateLeagueInfo(GameScene gameScene)
	{
	}

	public override void hide()
	{
		base.hide();

		//HACK to make list to refresh when it is new dialog. List is awaking in next frame.
		transform.Find("Bot/Scroll/UIList").transform.parent.GetComponent<UnityEngine.UI.ScrollRect>().verticalNormalizedPosition = 1;
	}
}
