/*
 * Runs the older league tab, which uses one scroll element per league. init sizes the scroll to
 * the league count. updateData reads crowns, finds the player's league, re-inits each pooled child
 * and scrolls to the league just before it. updateCrownElement fills element pos from league pos
 * and flags it when it is the player's league.
 */
using TMPro;
using UnityEngine;

public class GUIRankTabMyLeagueOld : MonoBehaviour
{
	private TextMeshProUGUI _currentCrownText;

	private int _currentCrowns;

	private LeaguesModel _currentLeague;

	private LeaguesModel[] _allLeagues;

	private Transform _list;

	public bool _DEBUG_Enable;

	public int _DEBUG_Crowns;

	public void init(GUIRankDialog parent)
	{
		_currentCrownText = base.transform.Find("Top/CurrentCrowns/CrownText").GetComponent<TextMeshProUGUI>();
		_list = base.transform.Find("Top/Scroll/Content");
		_allLeagues = BaseModel<LeaguesModel>.getAllExcelRows();
		_list.parent.GetComponent<UIInfiniteScroll>().SetNumElements(_allLeagues.Length);
	}

	public void updateData()
	{
		_currentCrowns = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getCrowns();
		_currentCrownText.text = _currentCrowns.ToString();
		updateDataBar();
		updateDataBot();
	}

	private void updateDataBar()
	{
		_currentLeague = BaseModel<LeaguesModel>.getByTID(Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getLeague(), Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getLeagueLevel());
		UIInfiniteScroll scroll = base.transform.Find("Top/Scroll").GetComponent<UIInfiniteScroll>();
		int scrollPos = -1 + LeaguesModel.getIndexLeague(_currentLeague);
		// The clamp keeps the last three leagues in view. For example, with 12 leagues and
		// getIndexLeague returning 12, the position is 11, clamped to 9.
		scrollPos = Mathf.Clamp(scrollPos, 0, BaseModel<LeaguesModel>.getAllExcelRows().Length - 3);
		foreach (Transform child in _list)
		{
			GUIRankMyLeagueElementOld element = child.GetComponent<GUIRankMyLeagueElementOld>();
			element.init(this);
		}
		scroll.moveToPos(scrollPos, 0f, 0f);
	}

	private void updateDataBot()
	{
	}

	public void updateCrownElement(GameObject rankElement, int pos)
	{
		// Rows are matched by LeagueName. _currentLeague is set only in updateDataBar, so
		// updateData must run before the scroll requests elements.
		rankElement.GetComponent<GUIRankMyLeagueElementOld>().updateData(_currentCrowns, _allLeagues[pos], _allLeagues[pos].LeagueName == _currentLeague.LeagueName);
	}

	public void hide()
	{
	}

	public void onDisable()
	{
	}
}
