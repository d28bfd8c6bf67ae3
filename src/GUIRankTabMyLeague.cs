/*
 * Runs the league tab, packing three consecutive leagues into each scroll element. init sizes the
 * scroll to the league count divided by 3 and initialises the pooled children. updateData reads
 * the player's crowns and scrolls near their league. The scroll calls updateCrownElement, which
 * maps element pos to the league at index pos*3.
 */
using TMPro;
using UnityEngine;

public class GUIRankTabMyLeague : MonoBehaviour
{
	private TextMeshProUGUI _currentCrownText;

	private int _currentCrowns;

	private LeaguesModel _currentLeague;

	private LeaguesModel[] _allLeagues;

	private Transform _list;

	public bool _DEBUG_Enable;

	public int _DEBUG_Crowns;

	public GUIRankMyLeagueCard _cardsPrefab;

	public void init(GUIRankDialog parent)
	{
		_currentCrownText = base.transform.Find("Top/CurrentCrowns/CrownText").GetComponent<TextMeshProUGUI>();
		_list = base.transform.Find("Top/Scroll/Content");
		_allLeagues = BaseModel<LeaguesModel>.getAllExcelRows();
		// Integer division drops leftovers. For example, 10 leagues give 3 elements, starting at
		// indices 0, 3 and 6, so league index 9 is never the first of an element.
		_list.parent.GetComponent<UIInfiniteScroll>().SetNumElements(_allLeagues.Length / 3);
		foreach (Transform item in _list)
		{
			GUIRankMyLeagueElement element = item.GetComponent<GUIRankMyLeagueElement>();
			element.init(this);
		}
	}

	public void updateData()
	{
		_currentCrowns = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getCrowns();
		_currentCrownText.text = _currentCrowns.ToString();
		updateDataBar();
	}

	private void updateDataBar()
	{
		_currentLeague = BaseModel<LeaguesModel>.getByTID(Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getLeague(), Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getLeagueLevel());
		UIInfiniteScroll scroll = base.transform.Find("Top/Scroll").GetComponent<UIInfiniteScroll>();
		// The target is the league before the player's, clamped so the pooled children still fill
		// the view. For example, if getIndexLeague returns 7, the index is 6, which is element 6/3
		// = 2.
		int leagueIndex = -1 + LeaguesModel.getIndexLeague(_currentLeague);
		leagueIndex = Mathf.Clamp(leagueIndex, 0, BaseModel<LeaguesModel>.getAllExcelRows().Length - _list.childCount);
		float offsetY = 175f;
		float offsetX = -666f;
		// Below 200 crowns the horizontal offset is 0 instead of -666.
		if (_currentCrowns < 200)
		{
			offsetX = 0f;
		}
		scroll.moveToPos(leagueIndex / 3, offsetY, offsetX);
	}

	public void updateCrownElement(GameObject rankElement, int pos)
	{
		int leagueIndex = pos * 3;
		rankElement.GetComponent<GUIRankMyLeagueElement>().updateData(_currentCrowns, _allLeagues[leagueIndex], forceShowInitialIcon: false);
	}

	public void hide()
	{
	}

	public void onDisable()
	{
	}
}
