/*
 * Shows the league result dialog in one of two layouts. On show, updateData takes the current
 * league while the first battle map is loading and the after-battle league otherwise. A downgrade
 * uses the simple layout with a red header and the demote effect. Any other case uses the complex
 * layout with a green header, the promote effect and the gold bonus. clickInOk hides the dialog,
 * removes the effect and raises onPressOk 0.2 seconds later through delayedListener.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIPromotionDialog : GUIElement
{
    private GameObject _simpleObj;
    private TextMeshProUGUI _simpleHeaderText;
    private TextMeshProUGUI _simpleLeagueNameText;
    private Image _simpleLeagueIconImage;
    
    private GameObject _complexObj;
    private TextMeshProUGUI _complexHeaderText;
    private TextMeshProUGUI _complexLeagueNameText;
    private Image _complexLeagueIconImage;
    private TextMeshProUGUI _complexCardPercentageText;
    private TextMeshProUGUI _complexGoldText;

    /// <summary>
    /// ID returned by the effect system for the effect that is playing, kept so clickInOk can
    /// remove it.
    /// </summary>
    private int _effectId;

    /// <summary>
    /// Raised by delayedListener; its subscribers are cleared in OnDestroy.
    /// </summary>
    public event GenericDelegates.VoidDelegate onPressOk;

    public override void init()
    {
        base.init();
        SingletonMono<BothGUIManager>.Instance.addGUIElement(this); 
        
        _simpleObj = transform.Find("Dialog/Content/SimpleScreen").gameObject;
        _simpleHeaderText = transform.Find("Dialog/Content/SimpleScreen/HeaderText").GetComponent<TextMeshProUGUI>();
        _simpleLeagueNameText = transform.Find("Dialog/Content/SimpleScreen/LeagueNameText").GetComponent<TextMeshProUGUI>();
        _simpleLeagueIconImage = transform.Find("Dialog/Content/SimpleScreen/LeagueIconImage").GetComponent<Image>();

        _complexObj = transform.Find("Dialog/Content/ComplexScreen").gameObject;
        _complexHeaderText = transform.Find("Dialog/Content/ComplexScreen/HeaderText").GetComponent<TextMeshProUGUI>();
        _complexLeagueNameText = transform.Find("Dialog/Content/ComplexScreen/LeagueNameText").GetComponent<TextMeshProUGUI>();
        _complexLeagueIconImage = transform.Find("Dialog/Content/ComplexScreen/LeagueIconImage").GetComponent<Image>();
        _complexCardPercentageText = transform.Find("Dialog/Content/ComplexScreen/CardChest/CardPercentage").GetComponent<TextMeshProUGUI>();
        _complexGoldText = transform.Find("Dialog/Content/ComplexScreen/BattleBonus/Gold/AmountText").GetComponent<TextMeshProUGUI>();
    }

    public override void show(bool addToPopUpOpen = true)
    {
        base.show(addToPopUpOpen);
        updateData();
    }

    private void updateData()
    {
        Leagues playerLeagues = Singleton<DataPersistent>.Instance.getMainPlayer().getLeagues();
        bool isDowngrade = playerLeagues.hasDowngradeLeague();
        LeaguesModel leagueModel = null;
        // While the first battle map loads, no battle has changed the league yet, so the current
        // one is shown.
        if (SingletonMono<SceneManager>.Instance.isLoadingTheFirstBattleMap())
        {
            leagueModel = playerLeagues.getCurrent();
        }
        else
        {
            leagueModel = playerLeagues.getAfterBattle();
        }

        // A null league logs a warning, leaves both layouts as they were and plays no effect.
        if(leagueModel == null)
        {
            Debug.LogWarning("Promotion Dialog: for some reason, league is null");
            return;
        }

        // A downgrade goes to the simple layout; everything else goes to the complex one.
        if (isDowngrade)
        {
            updateSimplexScreen(leagueModel, isDowngrade);
        }
        else
        {
            updateComplexScreen(leagueModel);
        }
    }

    private void updateSimplexScreen(LeaguesModel leagueModel, bool isDowngrade)
    {
        string effectName = string.Empty;
        // One screen is switched on and the other off, so only one layout is ever visible after a
        // refresh.
        _simpleObj.gameObject.SetActive(true);
        _complexObj.gameObject.SetActive(false);

        if (isDowngrade)
        {
            _simpleHeaderText.text = TextModel.findByNameAndReplaceLbs(TID.TID_PROMOTION_DOWNGRADE);
            _simpleHeaderText.color = Color.red;
            effectName = "Demote League";
        }
        else
        {
            _simpleHeaderText.text = TextModel.findByNameAndReplaceLbs(TID.TID_PROMOTION_UPGRADE);
            _simpleHeaderText.color = ColorExtensions.green;
            effectName = "Promote League";
        }

        // Each refresh overwrites the stored effect ID with the new effect's ID.
        _effectId = Locator.getEffectSys().playEffect(effectName);

        _simpleLeagueNameText.text = TextModel.findByNameAndReplaceLbs(leagueModel.LeagueName);
        _simpleLeagueIconImage.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(leagueModel.ExportName);
    }

    private void updateComplexScreen(LeaguesModel leagueModel)
    {
        _complexObj.gameObject.SetActive(true);
        _simpleObj.gameObject.SetActive(false);

        _complexHeaderText.text = TextModel.findByNameAndReplaceLbs(TID.TID_PROMOTION_UPGRADE);
        _complexHeaderText.color = ColorExtensions.green;

        string effectName = "Promote League";
        _effectId = Locator.getEffectSys().playEffect(effectName);

        _complexLeagueNameText.text = TextModel.findByNameAndReplaceLbs(leagueModel.LeagueName);
        _complexLeagueIconImage.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(leagueModel.ExportName);

        updateBattleBonus(leagueModel);
    }

    private void updateCardChest(LeaguesModel leagueModel)
    {
        ChestProbabilityModel basicProb = ChestProbabilityModel.getAllExcelRows()[0];
        ChestProbabilityModel actualProb = ChestProbabilityModel.getChestProbability(EChestSizeType.Small.ToString(), leagueModel.Name);
        // Card gain of this league's Small chest against the first table row, in percent. For
        // example, 15 cards against 10 gives 15*100/10 - 100 = 50, written with at least two
        // integer digits, a plus sign and a percent sign.
        _complexCardPercentageText.text = "+" + ((((float)actualProb.Cards * 100) / basicProb.Cards) - 100).ToString("#00.")+"%";
    }

    private void updateBattleBonus(LeaguesModel leagueModel)
    {
        // The battle bonus shown is the league's BronzeBountyRewardGoldFood value.
        int gold = leagueModel.BronzeBountyRewardGoldFood;
        _complexGoldText.text = gold.ToString();
    }

    private void updateNewCards(LeaguesModel leagueModel)
    {

    }

    public void clickInOk()
    {
        hide();
        // The listener fires 0.2 s after the dialog is hidden.
        float delay = 0.2f;
        SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), delay, () => delayedListener(), delay, 1);
        // The effect stored by the last refresh is removed right after the hide and scheduling.
        Locator.getEffectSys().removeEffect(_effectId);
    }

    public void delayedListener()
    {
        // Without subscribers, nothing happens.
        if(onPressOk != null) onPressOk();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Drops all subscribers when the dialog is destroyed.
        onPressOk = null;
    }

}
