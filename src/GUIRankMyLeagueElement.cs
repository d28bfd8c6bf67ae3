/*
 * Fills a league progression panel: a top row of four league slots with crown progress bars and a
 * bottom row of three battle-bonus entries showing gold and stone rewards. init caches every text
 * and image by fixed child path. updateData stores the crowns and league model, then fills the top
 * row and then the bottom row. updateCrownBars runs on its own and reads the _league01 to
 * _league03 thresholds.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIRankMyLeagueElement : MonoBehaviour
{
    public const float NORMAL_SIZE = 150f;
    public const float DOUBLE_SIZE = 250f;

    private TextMeshProUGUI _league00NameText;
    private TextMeshProUGUI _league01NameText;
    private TextMeshProUGUI _league02NameText;
    private TextMeshProUGUI _league03NameText;
    private TextMeshProUGUI _crowns00Text;
    private TextMeshProUGUI _crowns01Text;
    private TextMeshProUGUI _crowns02Text;
    private TextMeshProUGUI _crowns03Text;
    private Image _leagueImage00;
    private Image _leagueImage01;
    private Image _leagueImage02;
    private Image _leagueImage03;
    private Image _bar01;
    private Image _bar02;
    private Image _bar03;
    private TextMeshProUGUI _battleBonus01GoldText;
    private TextMeshProUGUI _battleBonus02GoldText;
    private TextMeshProUGUI _battleBonus03GoldText;
    private TextMeshProUGUI _battleBonus01StonesText;
    private TextMeshProUGUI _battleBonus02StonesText;
    private TextMeshProUGUI _battleBonus03StonesText;

    /// <summary>
    /// The model passed to updateData feeds the first battle-bonus entry, while _league01 and
    /// _league02 feed the second and third.
    /// </summary>
    private LeaguesModel _leagueModel;
    /// <summary>
    /// These must be set before updateDataBot or updateCrownBars runs, since both read them without
    /// a null check.
    /// </summary>
    private LeaguesModel _league01;
    private LeaguesModel _league02;
    private LeaguesModel _league03;
    private int _currentCrowns;

    public void init(GUIRankTabMyLeague parent)
    {
        _league00NameText = this.transform.Find("Top/League00/LeagueName").GetComponent<TextMeshProUGUI>();
        _league01NameText = this.transform.Find("Top/League01/LeagueName").GetComponent<TextMeshProUGUI>();
        _league02NameText = this.transform.Find("Top/League02/LeagueName").GetComponent<TextMeshProUGUI>();
        _league03NameText = this.transform.Find("Top/League03/LeagueName").GetComponent<TextMeshProUGUI>();
        _crowns00Text = this.transform.Find("Top/League00/CrownText").GetComponent<TextMeshProUGUI>();
        _crowns01Text = this.transform.Find("Top/League01/CrownText").GetComponent<TextMeshProUGUI>();
        _crowns02Text = this.transform.Find("Top/League02/CrownText").GetComponent<TextMeshProUGUI>();
        _crowns03Text = this.transform.Find("Top/League03/CrownText").GetComponent<TextMeshProUGUI>();
        _leagueImage00 = this.transform.Find("Top/League00/LeagueIconImage").GetComponent<Image>();
        _leagueImage01 = this.transform.Find("Top/League01/LeagueIconImage").GetComponent<Image>();
        _leagueImage02 = this.transform.Find("Top/League02/LeagueIconImage").GetComponent<Image>();
        _leagueImage03 = this.transform.Find("Top/League03/LeagueIconImage").GetComponent<Image>();
        _bar01 = this.transform.Find("Top/League01/Bar").GetComponent<Image>();
        _bar02 = this.transform.Find("Top/League02/Bar").GetComponent<Image>();
        _bar03 = this.transform.Find("Top/League03/Bar").GetComponent<Image>();

        _battleBonus01GoldText = this.transform.Find("Bot/BattleBonus01/Gold/AmountText").GetComponent<TextMeshProUGUI>();
        _battleBonus02GoldText = this.transform.Find("Bot/BattleBonus02/Gold/AmountText").GetComponent<TextMeshProUGUI>();
        _battleBonus03GoldText = this.transform.Find("Bot/BattleBonus03/Gold/AmountText").GetComponent<TextMeshProUGUI>();
        _battleBonus01StonesText = this.transform.Find("Bot/BattleBonus01/Stones/AmountText").GetComponent<TextMeshProUGUI>();
        _battleBonus02StonesText = this.transform.Find("Bot/BattleBonus02/Stones/AmountText").GetComponent<TextMeshProUGUI>();
        _battleBonus03StonesText = this.transform.Find("Bot/BattleBonus03/Stones/AmountText").GetComponent<TextMeshProUGUI>();
    }

    /// <summary>
    /// The arguments are stored first because both row updates read the fields, not the parameters.
    /// </summary>
    public void updateData(int currentCrowns, LeaguesModel leagueModel, bool forceShowInitialIcon = false)
    {
        _leagueModel = leagueModel;
        _currentCrowns = currentCrowns;

        updateDataTop(forceShowInitialIcon);
        updateDataBot();
    }

    private void updateDataTop(bool forceShowInitialIcon = false)
    {
    }

    private void updateDataBot()
    {
        _battleBonus01GoldText.text = _leagueModel.BronzeBountyRewardGoldFood.ToString();
        _battleBonus02GoldText.text = _league01.BronzeBountyRewardGoldFood.ToString();
        _battleBonus03GoldText.text = _league02.BronzeBountyRewardGoldFood.ToString();

        _battleBonus01StonesText.text = _leagueModel.BronzeBountyRewardStones.ToString();
        _battleBonus02StonesText.text = _league01.BronzeBountyRewardStones.ToString();
        _battleBonus03StonesText.text = _league02.BronzeBountyRewardStones.ToString();

        // A stones entry is hidden through its parent object when its league grants no stones,
        // while gold is always shown; for example, 0 stones hides the Stones group but its text is
        // still set to "0".
        _battleBonus01StonesText.transform.parent.gameObject.SetActive(_leagueModel.BronzeBountyRewardStones > 0);
        _battleBonus02StonesText.transform.parent.gameObject.SetActive(_league01.BronzeBountyRewardStones > 0);
        _battleBonus03StonesText.transform.parent.gameObject.SetActive(_league02.BronzeBountyRewardStones > 0);
    }

    private void setNewCards()
    {
    }

    public void updateCrownBars(int crowns, LeaguesModel currentLeague)
    {
        int minCrowns = currentLeague.MinCrownReq;

        // Each bar measures progress from one threshold to the next, and the float cast avoids
        // integer division. Example: current minimum 400, _league01 at 800 and 600 crowns give
        // 200/400 = 0.5; bar02 with thresholds 800 and 1200 gives -200/400 = -0.5, which
        // Image.fillAmount clamps to 0.
        _bar01.fillAmount = (crowns - minCrowns) / (float)(_league01.MinCrownReq - minCrowns);
        // The threshold just used becomes the lower bound for the next bar, chaining the ranges
        // current to 01, 01 to 02 and 02 to 03.
        minCrowns = _league01.MinCrownReq;
        _bar02.fillAmount = (crowns - minCrowns) / (float)(_league02.MinCrownReq - minCrowns);
        minCrowns = _league02.MinCrownReq;
        _bar03.fillAmount = (crowns - minCrowns) / (float)(_league03.MinCrownReq - minCrowns);
    }
}
