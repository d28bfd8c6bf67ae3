/*
 * Runs the honor tab, which has a personal list on top and a clan list below. init caches child
 * nodes, then builds the bars either now or once the battle map scene has loaded if the game is
 * still starting. updateData refreshes the player's honor points and re-inits the top list, then
 * shows either the clan panel or the no-clan panel. When the player is in a clan, it also shows
 * clan honor and re-inits the clan list. Child elements receive this tab through init(this).
 */
using TMPro;
using UnityEngine;

public class GUIRankTabMyHonor : MonoBehaviour
{
	public GUIRankDialog _rankDialog;

	public GUIRankMyHonorElement _prefabElemnt;

	private int _currentHonor;

	private int _currentClanHonor;

	private Transform _topList;

	private Transform _botList;

	private GameObject _noClan;

	private GameObject _clan;

	private TextMeshProUGUI _currentHonorText;

	private TextMeshProUGUI _currentHonorClanText;

	private ClanInfo _clanInfo;

	public void init(GUIRankDialog parent)
	{
		_rankDialog = parent;
		_topList = base.transform.Find("Top/Scroll/Content");
		_currentHonorText = base.transform.Find("Top/CurrentHonor/HonorText").GetComponent<TextMeshProUGUI>();
		_clan = transform.Find("Bot/Clan").gameObject;
		_noClan = transform.Find("Bot/NoClan").gameObject;
		_botList = transform.Find("Bot/Clan/Scroll/Content");
		_currentHonorClanText = transform.Find("Bot/Clan/CurrentHonor/HonorText").GetComponent<TextMeshProUGUI>();
		// While the game is still starting, the bar builders are deferred to the battle-map-loaded
		// event instead of running against the current scene.
		if (SingletonMono<SceneManager>.Instance.isStartingTheGame())
		{
			SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += generateTopBar;
			SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += generateBotBar;
		}
		else
		{
			generateTopBar(SingletonMono<SceneManager>.Instance.getCurScene());
			generateBotBar(SingletonMono<SceneManager>.Instance.getCurScene());
		}
	}

	private void generateTopBar(GameScene gameScene)
	{
		// Removing itself first makes the handler run once. Removing a delegate that was never
		// added, as on the immediate path, does nothing in C#.
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= generateTopBar;
	}

	private void generateBotBar(GameScene gameScene)
	{
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= generateBotBar;
		// Every child of the bottom list's Content must carry GUIRankClanHonorElement, or
		// element.init throws on null.
		foreach (Transform item in _botList)
		{
			GUIRankClanHonorElement element = item.GetComponent<GUIRankClanHonorElement>();
			element.init(this);
		}
	}

	public void updateHonorElement(GameObject rankElement, int pos)
	{
	}

	public void updateHonorClanElement(GameObject rankElement, int pos)
	{
	}

	public void updateData()
	{
		updataTopData();
		updataBotData();
	}

	private void updataTopData()
	{
		_currentHonor = Singleton<DataPersistent>.Instance.getMainPlayer().getHonor().getPoints();
		_currentHonorText.text = _currentHonor.ToString();
		int count = 0;
		foreach (Transform item in _topList)
		{
			GUIRankMyHonorElement element = item.GetComponent<GUIRankMyHonorElement>();
			element.init(this);
			count++;
		}
		// After refreshing, the top scroll jumps back to its start.
		base.transform.Find("Top/Scroll").GetComponent<UIInfiniteScroll>().moveTop(Vector2.zero);
	}

	private void updataBotData()
	{
		// The clan and no-clan panels are exclusive. Whichever applies is activated and the other
		// is deactivated, and activeSelf checks avoid redundant calls.
		if (!Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().hasClan())
		{
			if (!_noClan.activeSelf)
			{
				_noClan.SetActive(true);
			}
			if (_clan.activeSelf)
			{
				_clan.SetActive(false);
			}
		}
		else
		{
			if (!_clan.activeSelf)
			{
				_clan.SetActive(true);
			}
			if (_noClan.activeSelf)
			{
				_noClan.SetActive(false);
			}
			// Clan honor is read from a ClanInfo built from the clan system's current info.
			_clanInfo = new ClanInfo(Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().getClanInfo());
			_currentClanHonor = _clanInfo.honor;
			_currentHonorClanText.text = _currentClanHonor.ToString();
			int count = 0;
			foreach (Transform item in _botList)
			{
				GUIRankClanHonorElement element = item.GetComponent<GUIRankClanHonorElement>();
				element.init(this);
				count++;
			}
			// The clan scroll is reset to the top only when a clan exists, because otherwise its
			// panel is hidden.
			base.transform.Find("Bot/Clan/Scroll").GetComponent<UIInfiniteScroll>().moveTop(Vector2.zero);
		}
	}

	public void hide()
	{
	}

	/// <summary>
	/// Returns the dialog assigned in init, or the one set on the public field if init has not run.
	/// </summary>
	public GUIRankDialog getRankDialog()
	{
		return _rankDialog;
	}
}
