/*
 * Shows the showdown leagues as a scrollable list, one entry per ShowdownModel row, and sets the
 * top bar's league icon from the main player's bracket. init caches the bar and list parts and
 * builds the list once. It then runs updateLeagueInfo right away with the current scene, or, while
 * the game is still starting, later when the battle map scene has loaded. updateData repeats the
 * bar and league update on each refresh.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class GUIBracketDialog : GUIDialogContent
{
	public GUIBracketInfo _prefabLeagueInfo;

	private TextMeshProUGUI _crownsText;

	private Image _leagueBefore;

	private Image _leagueAfter;

	private Image _bar;

	private UIList _list;

	private string _lastLeague;

	private Dictionary<string, GUIBracketInfo> _leagues;

	protected override void init()
	{
		base.init();
		_crownsText = base.transform.Find("Top/Bar/Text").GetComponent<TextMeshProUGUI>();
		_leagueBefore = base.transform.Find("Top/Bar/LeagueBefore").GetComponent<Image>();
		_leagueAfter = base.transform.Find("Top/Bar/LeagueAfter").GetComponent<Image>();
		_bar = base.transform.Find("Top/Bar/Fill").GetComponent<Image>();
		_list = base.transform.Find("Bot/Scroll/UIList").GetComponent<UIList>();
		_leagues = new Dictionary<string, GUIBracketInfo>();
		generateLeagueInfo();
		if (SingletonMono<SceneManager>.Instance.isStartingTheGame())
		{
			SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += updateLeagueInfo;
		}
		else
		{
			updateLeagueInfo(SingletonMono<SceneManager>.Instance.getCurScene());
		}
	}

	public void generateLeagueInfo()
	{
		GUIBracketInfo gUIBracketInfo;
		foreach (ShowdownModel allExcelRow in BaseModel<ShowdownModel>.getAllExcelRows())
		{
			gUIBracketInfo = Object.Instantiate(_prefabLeagueInfo);
			gUIBracketInfo.init(allExcelRow);
			// Entries are keyed by row Name, and Dictionary.Add throws if two rows share a name.
			_leagues.Add(allExcelRow.Name, gUIBracketInfo);
			gUIBracketInfo.transform.SetParent(_list.transform);
			// Reset after reparenting, because SetParent keeps world scale by default and would
			// otherwise leave a compensating local scale.
			gUIBracketInfo.transform.localScale = Vector3.one;
		}
		// Repositioning and resizing run once, after every row has been parented to the list.
		_list.Reposition();
		_list.resize(0f, 0f);
	}

	protected override void updateData()
	{
		updateBarData();
		updateLeagueInfo(SingletonMono<SceneManager>.Instance.getCurScene());
	}

	public void updateBarData()
	{
		string bracket = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getBracket();
		ShowdownModel showdownModel = BaseModel<ShowdownModel>.FindByName(bracket);
		// The sprite comes from the ExportName of the row whose Name matches the player's bracket.
		_leagueBefore.sprite = (SpriteCache<Prot2DSpriteCache>.Instance).getGUISprite(showdownModel.ExportName);
	}

	public void updateLeagueInfo(GameScene gameScene)
	{
	}

	public override void hide()
	{
		base.hide();
		// A normalized position of 1 is the top, so the list reopens scrolled to its first entry.
		_list.transform.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
	}
}
