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
		_list.parent.GetComponent<UIInfiniteScroll>().SetNumElements(_allLeagues.Length / 3);
		foreach (Transform item in _list)
		{
			GUIRankMyLeagueElement component = item.GetComponent<GUIRankMyLeagueElement>();
			component.init(this);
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
		UIInfiniteScroll component = base.transform.Find("Top/Scroll").GetComponent<UIInfiniteScroll>();
		int num = -1 + LeaguesModel.getIndexLeague(_currentLeague);
		num = Mathf.Clamp(num, 0, BaseModel<LeaguesModel>.getAllExcelRows().Length - _list.childCount);
		float num2 = 175f;
		float num3 = -666f;
		if (_currentCrowns < 200)
		{
			num3 = 0f;
		}
		component.moveToPos(num / 3, num2, num3);
	}

	public void updateCrownElement(GameObject rankElement, int pos)
	{
		int num = pos * 3;
		rankElement.GetComponent<GUIRankMyLeagueElement>().updateData(_currentCrowns, _allLeagues[num], forceShowInitialIcon: false);
	}

	public void hide()
	{
	}

	public void onDisable()
	{
	}
}
