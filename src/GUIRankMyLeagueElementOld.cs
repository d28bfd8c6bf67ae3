/*
 * Drives one league row in a rank list. init looks up the row's labels and images by fixed child
 * paths under this transform and caches them. Two private helpers then fill the battle-bounty and
 * daily-bounty areas from a LeaguesModel, showing or hiding optional entries to match the reward
 * values. Both helpers dereference the cached fields, so init must run first.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIRankMyLeagueElementOld : MonoBehaviour
{
    private Image _bar;
    private TextMeshProUGUI _barCrowns;
    private TextMeshProUGUI _leagueName;
    private Image _leagueImage;
    private TextMeshProUGUI _battleBountyGold;
    private TextMeshProUGUI _battleBountyFood;
    private TextMeshProUGUI _battleBountyStones;
    private TextMeshProUGUI _dailyBountyGold;
    private Image _dailyBountyGoldSymbol;
    private Image _dailyBountyGoldSymbolExtra;
    private TextMeshProUGUI _dailyBountyFood;
    private TextMeshProUGUI _dailyBountyStones;
    private TextMeshProUGUI _dailyBountyGems;

    public void init(GUIRankTabMyLeagueOld parent)
    {
        // transform.Find returns null for a missing path, and GetComponent on that null throws, so
        // each path must exist in the row's hierarchy.
        _bar = transform.Find("Bar").GetComponent<Image>();
        _barCrowns = transform.Find("CrownText").GetComponent<TextMeshProUGUI>();
        _leagueName = transform.Find("LeagueBot/LeagueNameText").GetComponent<TextMeshProUGUI>();
        _leagueImage = transform.Find("LeagueBot/LeagueIconImage").GetComponent<Image>();
        _battleBountyGold = transform.Find("LeagueBot/BattleBounty/GoldBounty").GetComponent<TextMeshProUGUI>();
        _battleBountyFood = transform.Find("LeagueBot/BattleBounty/FoodBounty").GetComponent<TextMeshProUGUI>();
        _battleBountyStones = transform.Find("LeagueBot/BattleBounty/StonesBounty").GetComponent<TextMeshProUGUI>();
        _dailyBountyGold = transform.Find("LeagueBot/DailyBounty/GoldBounty").GetComponent<TextMeshProUGUI>();
        _dailyBountyGoldSymbol = transform.Find("LeagueBot/DailyBounty/GoldBounty/Symbol").GetComponent<Image>();
        _dailyBountyGoldSymbolExtra = transform.Find("LeagueBot/DailyBounty/GoldBounty/SymbolExtra").GetComponent<Image>();
        _dailyBountyFood = transform.Find("LeagueBot/DailyBounty/FoodBounty").GetComponent<TextMeshProUGUI>();
        _dailyBountyStones = transform.Find("LeagueBot/DailyBounty/StonesBounty").GetComponent<TextMeshProUGUI>();
        _dailyBountyGems = transform.Find("LeagueBot/DailyBounty/GemsBounty").GetComponent<TextMeshProUGUI>();
    }

    public void updateData(int currentCrowns, LeaguesModel model, bool current)
    {
    }

    private void updateBattleBounty(LeaguesModel model)
    {
        // The gold and food labels both show the single BronzeBountyRewardGoldFood value.
        _battleBountyGold.text = model.BronzeBountyRewardGoldFood.ToString();
        _battleBountyFood.text = model.BronzeBountyRewardGoldFood.ToString();
        // The stones label is shown only for a positive reward. For example, a reward of 0 hides
        // it and a reward of 5 shows "5". Checking activeSelf first skips SetActive calls that
        // would change nothing.
        if (model.BronzeBountyRewardStones > 0)
        {
            if (!_battleBountyStones.gameObject.activeSelf)
            {
                _battleBountyStones.gameObject.SetActive(true);
            }
            _battleBountyStones.text = model.BronzeBountyRewardStones.ToString();
        }
        else if (_battleBountyStones.gameObject.activeSelf)
        {
            _battleBountyStones.gameObject.SetActive(false);
        }
    }

    private void updateDailyBounty(LeaguesModel model)
    {
        // A positive GoldFoodReward picks the combined layout. The gold label shows GoldFoodReward
        // with a food icon plus the extra gold icon, food is hidden, and stones shows
        // BattleBonusStone. Otherwise the gold label shows BattleBonusGold with the gold icon and
        // gold colour, food shows FoodReward, and stones and the extra icon are hidden.
        if (model.GoldFoodReward > 0)
        {
            if (_dailyBountyFood.gameObject.activeSelf)
            {
                _dailyBountyFood.gameObject.SetActive(false);
            }
            if (!_dailyBountyStones.gameObject.activeSelf)
            {
                _dailyBountyStones.gameObject.SetActive(true);
            }
            if (!_dailyBountyGoldSymbolExtra.gameObject.activeSelf)
            {
                _dailyBountyGoldSymbolExtra.gameObject.SetActive(true);
            }
            _dailyBountyGoldSymbolExtra.sprite = ResourceModel.getResourceIcon(EResource.GOLD);
            _dailyBountyGoldSymbol.sprite = ResourceModel.getResourceIcon(EResource.FOOD);
            // White overrides the gold tint the other branch sets, so a row that switches layout
            // does not keep the old colour.
            _dailyBountyGold.color = Color.white;
            _dailyBountyGold.text = model.GoldFoodReward.ToString();
            _dailyBountyStones.text = model.BattleBonusStone.ToString();
        }
        else
        {
            if (!_dailyBountyFood.gameObject.activeSelf)
            {
                _dailyBountyFood.gameObject.SetActive(true);
            }
            if (_dailyBountyStones.gameObject.activeSelf)
            {
                _dailyBountyStones.gameObject.SetActive(false);
            }
            if (_dailyBountyGoldSymbolExtra.gameObject.activeSelf)
            {
                _dailyBountyGoldSymbolExtra.gameObject.SetActive(false);
            }
            _dailyBountyGoldSymbol.sprite = ResourceModel.getResourceIcon(EResource.GOLD);
            _dailyBountyGold.color = ResourceModel.getColor(EResource.GOLD);
            _dailyBountyGold.text = model.BattleBonusGold.ToString();
            _dailyBountyFood.gameObject.SetActive(true);
            _dailyBountyFood.text = model.FoodReward.ToString();
        }
        // The gems label is filled in both layouts.
        _dailyBountyGems.text = model.TournamentGemsRewardFirst.ToString();
    }
}
