/*
 * Fills a league info dialog. init looks up the header widgets and the five star images, then
 * builds four chest rows once. updateData runs on each refresh: it writes the current league's
 * name, image and star count, scrolls back to the start and passes that league's chest probability
 * rows into the rows built earlier.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

public class GUIChestInfoDialog : GUIDialogContent
{
	public GUIChestInfoElement _prefab;

	private UIList _list;
	private ScrollRect _scroll;

    private TextMeshProUGUI _leagueName;
    private Image _leagueImage;
    private List<GameObject> _stars;
	
	private List<GUIChestInfoElement> _chestInfoElements;

    private const int NUM_STARS = 5;


	protected override void init()
	{
		base.init();

        _leagueName = transform.Find("Top/LeagueNameText").GetComponent<TextMeshProUGUI>();
        _leagueImage = transform.Find("Top/LeagueImage").GetComponent<Image>();
        _stars = new List<GameObject>();

        for (int i = 0; i < NUM_STARS; i++)
        {
            // Star paths are one-based and zero-padded by hand, so i = 0 finds
            // "Top/Bar/Star01Bg/Star01"; the padding only holds while NUM_STARS stays below 10.
            _stars.Add(transform.Find("Top/Bar/Star0" + (i + 1) + "Bg/Star0" + (i + 1)).gameObject);
        }

        _list = transform.Find("Bot/Scroll/UIList").GetComponent<UIList>();
        _scroll = transform.Find("Bot/Scroll").GetComponent<ScrollRect>();

		generateChestInfoElements();
	}

	void generateChestInfoElements()
	{
		// Rows are created once here and reused by every updateData, which writes into them by
		// index.
		int countToCreate = 4;
		_chestInfoElements = new List<GUIChestInfoElement>();
		for (int i = 0; i < countToCreate; i++)
		{
			GUIChestInfoElement newElement = GameObject.Instantiate(_prefab);

			newElement.transform.SetParent(_list.transform);
			newElement.transform.localScale = Vector3.one;
			
			newElement.init();

			_chestInfoElements.Add(newElement);
		}
        
		// Layout runs once, after all four rows are parented, so the UIList positions and sizes
		// itself around the complete set.
		_list.Reposition();
		_list.resize();
	}

    protected override void updateData()
	{
        LeaguesModel modelLeague = Singleton<DataPersistent>.Instance.getMainPlayer().getLeagues().getCurrent();

        updateTop(modelLeague);

        // Each refresh resets the horizontal scroll so the first chest row is visible.
        _scroll.horizontalNormalizedPosition = 0.0f; //Reset to left side

		updateChestData(modelLeague);
	}

	void updateTop(LeaguesModel leagueModel)
	{
        _leagueName.text = TextModel.findByNameAndReplaceLbs(leagueModel.LeagueName);
        _leagueImage.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(leagueModel.ExportName);

        // The star count is the player's daily-chest quality value. For example, 3 turns on stars
        // 0 to 2 and hides stars 3 and 4, and any value of 5 or more shows all five.
        int starsToShow = Singleton<DataPersistent>.Instance.getMainPlayer().getSingleChestController().getQualityChest(ChestSequenceQuality.dailyChest).getValue();
        
        for (int i = 0; i < NUM_STARS; i++)
        {
            if (i < starsToShow) 
            {
                _stars[i].SetActive(true);
            }
            else
            {
                _stars[i].SetActive(false);
            }
        }
	}

	void updateChestData(LeaguesModel leagueModel)
	{
        List<ChestProbabilityModel> chests = ChestProbabilityModel.getChestProbabilityByLeague(leagueModel.Name);
        // Row i gets the league's i-th probability model; running the loop backwards gives the
        // same result as running it forwards.
        for (int i = chests.Count - 1; i >= 0; i--)
        {
            _chestInfoElements[i].updateData(chests[i]);
        }
	}
}
