/*
 * Runs one form that either creates a new clan or edits the player's current clan, depending on a
 * flag that setChangeSetting sets before the data refresh and hide clears. init looks up the child
 * UI by path and fills the three pop-up pick lists. updateData then either resets the form for
 * creation or loads the player's clan. Input callbacks, pick handlers and icon selectors all write
 * into the shared _clanInfo, which the create and settings requests send to the server. Creation
 * is a chain: local checks, an optional gold purchase with gems, a second tag check, then the
 * create command, with setRequesting locking the create button and the clan dialog while it runs.
 */
using System;
using System.Collections.Generic;
using EvtaDor;
using Prot2D.Game;
using SimpleJSON;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUICreateClanDialog : GUIDialogContent
{
	private TMP_InputField _clanNameInput;
    private TMP_InputField _clanTagInput;
    private TextMeshProUGUI _clanTagCheck;
    private TMP_InputField _clanDetailsInput;
    private TextMeshProUGUI _crownButtonText;
    private TextMeshProUGUI _countryText;
    private TextMeshProUGUI _typeText;
    private GameObject _createClanObj;
    private UIButton _createClanButton;
    private GameObject _settingClanButton;
    private Image _iconBgImage;
    private Image _iconSymbolImage;

    /// <summary>
    /// Working clan record that every handler writes into. It is replaced by a fresh one in create
    /// mode and by the value from the player's clan system in settings mode.
    /// </summary>
    private ClanInfo _clanInfo;

    private Transform _selectionCrownRequired;
    private Transform _selectionCountry;
    private Transform _selectionType;
    private TextMeshProUGUI _amountText;
    /// <summary>
    /// True only after a server tag check returned a non-negative status. clickInCreateClan refuses
    /// to create while it is false.
    /// </summary>
    private bool _clanTagCorrect;
    /// <summary>
    /// Set while a tag check started from the tag input is pending. clickInCreateClan ignores
    /// clicks until onTagAnswer clears it.
    /// </summary>
    private bool _requestingTag;
    private Countries _countries;
    private LeaguesModel[] _leagues;
    /// <summary>
    /// Selects settings mode in updateData. hide resets it, so the form opens in create mode unless
    /// setChangeSetting(true) is called again.
    /// </summary>
    private bool _changingSettings;
    /// <summary>
    /// Looked up lazily and cached by setRequesting.
    /// </summary>
    private GUIClanDialog _clanDialog;
    private TextFilter _filter;
    private LoadingImg _clanTagLoading;
    private LoadingImg _clanCreateLoading;

    protected override void init()
	{
        base.init();

		_clanNameInput = transform.Find("LeftContent/ClanNameInput").GetComponent<TMP_InputField>();
        _clanTagInput = transform.Find("LeftContent/ClanTagInput").GetComponent<TMP_InputField>();
        _clanTagCheck = transform.Find("LeftContent/ClanTagCheck").GetComponent<TextMeshProUGUI>();
        // Tag feedback label and spinners start hidden and are shown only while a check or
        // creation is in progress.
        _clanTagCheck.gameObject.SetActive(false);
        _clanTagLoading = transform.Find("LeftContent/ClanTagLoading").GetComponent<LoadingImg>();
        _clanTagLoading.gameObject.SetActive(false);
        _clanCreateLoading = transform.Find("Loading/LoadingImg").GetComponent<LoadingImg>();
        _clanCreateLoading.hide();
        _clanDetailsInput = transform.Find("LeftContent/ClanDetailsInput").GetComponent<TMP_InputField>();
        _crownButtonText = transform.Find("LeftContent/CownRequiredButton/Text").GetComponent<TextMeshProUGUI>();
        _countryText = transform.Find("LeftContent/CountryButton/Text").GetComponent<TextMeshProUGUI>();
        _typeText = transform.Find("LeftContent/ClanType/Text").GetComponent<TextMeshProUGUI>();
        
        _iconBgImage = transform.Find("RightContent/FinalIcon/IconBg").GetComponent<Image>();
        _iconSymbolImage = transform.Find("RightContent/FinalIcon/IconSymbol").GetComponent<Image>();

        // The three pick pop-ups start closed; the clickIn handlers open and close them.
        _selectionCrownRequired = transform.Find("CownRequiredSelection");
        _selectionCrownRequired.gameObject.SetActive(false);
        _selectionCountry = transform.Find("CountrySelection");
        _selectionCountry.gameObject.SetActive(false);
        _selectionType = transform.Find("ClanTypeSelection");
        _selectionType.gameObject.SetActive(false);
        _selectionCountry = transform.Find("CountrySelection");

        _amountText = transform.Find("CreateClanButton/AmountText").GetComponent<TextMeshProUGUI>();
        _createClanObj = transform.Find("CreateClanButton").gameObject;
        _createClanButton = _createClanObj.GetComponent<UIButton>();
        _settingClanButton = transform.Find("SettingClanButton").gameObject;
        
        _clanInfo = new ClanInfo();
        _countries = new Countries();

        // These fill methods read the selection transforms and _countries assigned above, so they
        // must run after those lookups.
        initCrownsSelections();
        initCountriesSelections();
        initClanTypeSelections();
        initIconListeners();
        _filter = new TextFilter();
    }

    public void initCrownsSelections()
    {
        // Writes the minimum crown requirement of league i into each pooled button. _leagues is
        // indexed by child position, so there must be at least as many leagues as child buttons.
        Transform all = _selectionCrownRequired.Find("Dialog/Mask/AllButtons");
        _leagues = LeaguesModel.getAllExcelRows();
        int leagueCount = _leagues.Length;
        for (int i = 0; i < all.childCount; i++)
        {
            GameObject button = all.GetChild(i).gameObject;
            button.GetComponentInChildren<TextMeshProUGUI>().text = _leagues[i].MinCrownReq.ToString();
        }
        // The scroll is told the full league count; onNewCrownElemntInScroll fills a button for
        // any later index in the same way.
        _selectionCrownRequired.Find("Dialog/Mask").GetComponent<UIInfiniteScroll>().SetNumElements(leagueCount);
    }

    public void initCountriesSelections()
    {
        Transform all = _selectionCountry.Find("Dialog/Mask/AllButtons");
        // Same pooled-button scheme as the crown list, with country names. The position in this
        // list is the value stored in _clanInfo.country.
        List<string> countries = _countries.getCountries();
        int count = countries.Count;
        for (int i = 0; i < all.childCount; i++)
        {
            GameObject button = all.GetChild(i).gameObject;
            button.GetComponentInChildren<TextMeshProUGUI>().text = countries[i];
        }
        _selectionCountry.Find("Dialog/Mask").GetComponent<UIInfiniteScroll>().SetNumElements(count);
    }

    public void initClanTypeSelections()
    {
        Transform all = _selectionType.Find("Dialog/Mask/AllButtons");
        int typeCount = 2;
        for (int i = 0; i < all.childCount; i++)
        {
            GameObject button = all.GetChild(i).gameObject;
            // Button labels come from casting the child index to EClanType, so child 0 shows the
            // first enum value, child 1 the second, and so on.
            button.GetComponentInChildren<TextMeshProUGUI>().text = ClanInfo.EClanTypeToString((ClanInfo.EClanType) i);
        }
        // The scroll receives typeCount + 1, which is 3 elements.
        _selectionType.Find("Dialog/Mask").GetComponent<UIInfiniteScroll>().SetNumElements(typeCount + 1);
    }

    public void initIconListeners()
    {
        // Subscribed once in init. Each selector reports a picked id to the matching select
        // method, which updates the preview and _clanInfo.
        transform.Find("RightContent/IconSelector/FlagColorSelector").GetComponent<GUICreateClanSelector>().OnNewIndex += selectBgColor;
        transform.Find("RightContent/IconSelector/IconSelector").GetComponent<GUICreateClanSelector>().OnNewIndex += selectIcon;
        transform.Find("RightContent/IconSelector/IconColorSelector").GetComponent<GUICreateClanSelector>().OnNewIndex += selectIconColor;
    }

    protected override void updateData()
    {
        // setChangeSetting must be called before this refresh for settings mode to take effect.
        if (!_changingSettings)
        {
            updateDataCreating();
        }
        else
        {
            updateDataSettings();
        }
    }

    private void updateDataCreating()
    {
        // Starts from a blank record. The select calls below write the default icon ids into it:
        // banner color 1, icon 1, icon color 5.
        _clanInfo = new ClanInfo();
        transform.Find("RightContent/IconSelector/FlagColorSelector").GetComponent<GUICreateClanSelector>().initElements(1, false);
        transform.Find("RightContent/IconSelector/IconSelector").GetComponent<GUICreateClanSelector>().initElements(1, false);
        transform.Find("RightContent/IconSelector/IconColorSelector").GetComponent<GUICreateClanSelector>().initElements(5, false);
        // The icon-color selector is also told which icon is current so it can match the symbol
        // shown.
        transform.Find("RightContent/IconSelector/IconColorSelector").GetComponent<GUICreateClanSelectorIconColor>().onChangeIcon(1, 0);
        selectBgColor(1, 0);
        selectIcon(1, 0);
        selectIconColor(5, 0);

        _clanTagCheck.gameObject.SetActive(false);
        _clanNameInput.text = string.Empty;
        // Name and tag are editable only when creating; settings mode locks them.
        _clanNameInput.interactable = true;
        _clanTagInput.text = string.Empty;
        _clanTagInput.interactable = true;
        _clanDetailsInput.text = string.Empty;
        _crownButtonText.text = "0";
        _countryText.text = _countries.getCountries()[0];
        _typeText.text = ClanInfo.EClanTypeToString(ClanInfo.EClanType.AnyoneCanJoin);

        // Re-enables the create button and clears the clan dialog's requesting state.
        setRequesting(false);

        _createClanObj.SetActive(true);
        _settingClanButton.SetActive(false);
        // Cost comes from the CREATE_CLAN_COST global. A red label only warns: the button stays
        // enabled, and clickInCreateClan offers a gem purchase when gold is short.
        int cost = BaseModel<GlobalsModel>.FindByName("CREATE_CLAN_COST").NumberValue;
        _amountText.text = cost.ToString();
        if (Requirements.Instance.haveEnoughResource(EResource.GOLD, cost))
        {
            _amountText.color = Color.white;
        }
        else
        {
            _amountText.color = Color.red;
        }
        // Resets the country list to its top so it does not open at a previous scroll position.
        _selectionCountry.Find("Dialog/Mask").GetComponent<UIInfiniteScroll>().moveTop(Vector2.zero);
    }

    private void updateDataSettings()
    {
        ClanInfo clan = DataPersistent.Instance.getMainPlayer().getClanSys().getClanInfo();
        _clanInfo = clan;

        // Selectors start at the clan's saved ids, and the select calls copy them back into
        // _clanInfo and the preview.
        transform.Find("RightContent/IconSelector/FlagColorSelector").GetComponent<GUICreateClanSelector>().initElements(clan.iconBannerColor, true);
        transform.Find("RightContent/IconSelector/IconSelector").GetComponent<GUICreateClanSelector>().initElements(clan.iconSymbol, true);
        transform.Find("RightContent/IconSelector/IconColorSelector").GetComponent<GUICreateClanSelector>().initElements(clan.iconSymbolColor, true);
        transform.Find("RightContent/IconSelector/IconColorSelector").GetComponent<GUICreateClanSelectorIconColor>().onChangeIcon(clan.iconSymbol, 0);
        selectBgColor(clan.iconBannerColor, 0);
        selectIcon(clan.iconSymbol, 0);
        selectIconColor(clan.iconSymbolColor, 0);

        _clanTagCheck.gameObject.SetActive(false);
        _clanNameInput.text = clan.name;
        // Name and tag are read-only here because the settings request sends only id, description,
        // country, required crowns and type.
        _clanNameInput.interactable = false;
        _clanTagInput.text = clan.tag;
        _clanTagInput.interactable = false;
        _clanDetailsInput.text = clan.description;
        _crownButtonText.text = clan.reqCrowns.ToString();
        // clan.country is used as an index into the country list, so it must lie within that list.
        _countryText.text = _countries.getCountries()[clan.country];
        _typeText.text = ClanInfo.EClanTypeToString(clan.type);

        // Swaps the create button for the settings button.
        _createClanObj.SetActive(false);
        _settingClanButton.SetActive(true);
        _selectionCountry.Find("Dialog/Mask").GetComponent<UIInfiniteScroll>().moveTop(Vector2.zero);
    }

    public override void hide()
    {
        base.hide();
        // Clearing the flag after the base hide makes create mode the default for the next
        // opening.
        _changingSettings = false;
    }

	public void onFinishWriteClanName(string name)
	{
        // Reads the input field rather than the parameter. Only names of 3 to 20 characters are
        // kept; anything else clears the stored name.
        if (_clanNameInput.text.Length >= 3 && _clanNameInput.text.Length <= 20)
        {
            _clanInfo.name = _clanNameInput.text;
        }
        else
        {
            _clanInfo.name = string.Empty;
        }
	}

    public void onFinishWriteClanTag(string tag)
    {
        // Accepts 2 to 4 characters: "AB" passes, while "A" or "ABCDE" show the 2-to-4 message and
        // clear the tag state.
        if (_clanTagInput.text.Length > 1 && _clanTagInput.text.Length <= 4)
        {
            if (_filter.textHasBadWords(_clanTagInput.text))
            {
                BothGUIManager.Instance.showMessage(TID.TID_TEXT_BAD_WORDS_MESSAGE, Color.red);
                _clanInfo.tag = string.Empty;
                _clanTagCorrect = false;
                _clanTagCheck.text = string.Empty;
            }
            else
            {
                // Marks a check in flight, shows the spinner and asks the server. onTagAnswer gets
                // the reply.
                _requestingTag = true;
                _clanTagLoading.gameObject.SetActive(true);
                _clanTagLoading.show(true, 0);
                _clanTagCheck.text = string.Empty;
                Client.sendCmd(CMD.CheckTagAvailable, onTagAnswer, _clanTagInput.text);
            }
        }
        else
        {
            string message = TextModel.findByNameAndReplaceLbs(TID.TID_CLAN_TAG_MUST_BE_2_TO_4);
            BothGUIManager.Instance.showMessage(message, Color.red);
            _clanInfo.tag = string.Empty;
            _clanTagCorrect = false;
            _clanTagCheck.text = string.Empty;
        }
    }

    private void onTagAnswer(ClientAction clientAction)
    {
        // If the request fails, tag state keeps its previous value and only the spinner and
        // _requestingTag are reset below.
        if (clientAction.success())
        {
            JSONNode response = JSONNode.Parse(clientAction.Response.Result);
            _clanTagCheck.gameObject.SetActive(true);
            // A negative status means the server rejected the tag; any other value accepts it.
            if(response["status"].AsInt < 0)
            {
                _clanTagCorrect = false;
                _clanTagCheck.text = TextModel.findByNameAndReplaceLbs(TID.TID_CLAN_TAG_NOT_VALID);
                _clanTagCheck.color = Color.red;
                _clanInfo.tag = string.Empty;
            }
            else
            {
                _clanInfo.tag = _clanTagInput.text;
                _clanTagCheck.text = TextModel.findByNameAndReplaceLbs(TID.TID_CLAN_TAG_VALID);
                _clanTagCheck.color = Color.green;
                _clanTagCorrect = true;
            }
        }
        _clanTagLoading.hide();
        _clanTagLoading.gameObject.SetActive(false);
        _requestingTag = false;
    }

    public void onFinishWriteDetails(string details)
    {
        // Stores the description with bad words replaced, not rejected.
        _clanInfo.description = _filter.replaceBadWordsIfNecesary(_clanDetailsInput.text);
    }

    public void clickInRequiredCrown(bool open)
    {
        if (open)
        {
            // Each opening starts the list from its top.
            _selectionCrownRequired.Find("Dialog/Mask").GetComponent<UIInfiniteScroll>().moveTop(Vector2.zero);
        }
        _selectionCrownRequired.gameObject.SetActive(open);
    }

    public void clickInCountry(bool open)
    {
        if (open)
        {
            _selectionCountry.Find("Dialog/Mask").GetComponent<UIInfiniteScroll>().moveTop(Vector2.zero);
        }
        _selectionCountry.gameObject.SetActive(open);
    }

    public void clickInType(bool open)
    {
        if (open)
        {
        }
        _selectionType.gameObject.SetActive(open);
    }

    private void collectInfo()
    {
        // Copies the raw input text and overwrites any tag cleared by a failed check. The
        // empty-tag test below therefore only catches an empty input, and rejected tags are caught
        // by _clanTagCorrect.
        _clanInfo.name = _clanNameInput.text;
        _clanInfo.tag = _clanTagInput.text;
        _clanInfo.description = _filter.replaceBadWordsIfNecesary(_clanDetailsInput.text);
    }

    //CreateClan
    public void clickInCreateClan()
    {
        // collectInfo runs before the pending-check return, so _clanInfo is refreshed even for an
        // ignored click.
        collectInfo();
        if (_requestingTag)
        {
            return;
        }
        // Checks run in order and only the first failing rule shows its message: name length, name
        // words, empty tag, tag length, tag words, then the server verdict.
        if (_clanNameInput.text.Length < 3 || _clanNameInput.text.Length > 20)
        {
            string message = TextModel.findByNameAndReplaceLbs(TID.TID_MESSAGE_CLAN_MISSING_NAME);
            BothGUIManager.Instance.showMessage(message, Color.red);
        }
        else if (_filter.textHasBadWords(_clanNameInput.text))
        {
            BothGUIManager.Instance.showMessage(TID.TID_TEXT_BAD_WORDS_MESSAGE, Color.red);
        }
        else if (string.IsNullOrEmpty(_clanInfo.tag))
        {
            string message = TextModel.findByNameAndReplaceLbs(TID.TID_MESSAGE_CLAN_MISSING_TAG);
            BothGUIManager.Instance.showMessage(message, Color.red);
        }
        else if (_clanTagInput.text.Length < 2)
        {
            string message = TextModel.findByNameAndReplaceLbs(TID.TID_CLAN_TAG_MUST_BE_2_TO_4);
            BothGUIManager.Instance.showMessage(message, Color.red);
        }
        else if (_filter.textHasBadWords(_clanTagInput.text))
        {
            BothGUIManager.Instance.showMessage(TID.TID_TEXT_BAD_WORDS_MESSAGE, Color.red);
        }
        else if (!_clanTagCorrect)
        {
            string message = TextModel.findByNameAndReplaceLbs(TID.TID_MESSAGE_CLAN_TAG_ERROR);
            BothGUIManager.Instance.showMessage(message, Color.red);
        }
        else
        {
            int cost = BaseModel<GlobalsModel>.FindByName("CREATE_CLAN_COST").NumberValue;
            // Locks the UI before branching. Every later failure path unlocks it again:
            // cancelGetResources, getResourceAndCreateClan and the tag-check and create callbacks.
            setRequesting(true);
            if (!Requirements.Instance.haveEnoughResource(EResource.GOLD, cost))
            {
                notEnoughResource(EResource.GOLD, cost, getResourceAndCreateClan);
            }
            else
            {
                checkTagAvailable();
            }
        }
    }

    public void notEnoughResource(EResource res, int cost, GUIConfirmationDialog.AcceptButton onAccept)
    {
        // One-button dialog with the resource name substituted for <resource>. Accept runs the
        // given callback and cancel releases the lock.
        GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();
        info.oneButton = true;
        info.headerText = TID.TID_BUY_MISSING_RESOURCE_HEADER;
        info.headerParameters.Add(new KeyValuePair<string, string>("<resource>", res.ToString()));
        info.mainText = TID.TID_BUY_MISSING_RESOURCE;
        info.mainTextParameters.Add(new KeyValuePair<string, string>("<resource>", res.ToString()));
        info.acceptMethod = onAccept;
        info.cancelMethod = cancelGetResources;
        // The gem price is supplied through a callback rather than a fixed number.
        info.buttonAmountMethod = getGemsByCost;
        BothGUIManager.Instance.showConfirmationDialog(info);
    }

    private void cancelGetResources()
    {
        setRequesting(false);
    }

    private int getGemsByCost()
    {
        // Passes the full creation cost to ResourceManager.gemsForResource.
        int cost = BaseModel<GlobalsModel>.FindByName("CREATE_CLAN_COST").NumberValue;
        return ResourceManager.gemsForResource(EResource.GOLD, cost);
    }

    public void getResourceAndCreateClan()
    {
        int cost = BaseModel<GlobalsModel>.FindByName("CREATE_CLAN_COST").NumberValue;
        // If gold storage cannot hold the cost, buying is pointless, so the player is told to
        // upgrade storage and the lock is released.
        if (!Requirements.Instance.haveEnoughResourceMaximum(EResource.GOLD, cost))
        {
            if (GUIManager.Instance != null)
            {
                string message = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_UPGRADE_MAX_STORAGE);
                BothGUIManager.Instance.showMessage(message, Color.red);
            }
            setRequesting(false);
        }
        else
        {
            // Spends the gems first; if that fails, nothing is bought and the lock is released.
            if (GUIManager.Instance.spendGems(getGemsByCost()))
            {
                // Buys only the shortfall: with cost 1000 and 300 gold, 700 is bought and added
                // locally, giving exactly 1000. The cost itself is deducted only after the server
                // confirms creation.
                int amount = cost - DataPersistent.Instance.getMainPlayer().getResourceManager().getCurrentValue(EResource.GOLD);
                Client.sendCmd(CMD.BuyResources, this, ((int)ResourceManager.EResourceToTID(EResource.GOLD)).ToString(), amount.ToString());
                DataPersistent.Instance.getMainPlayer().getResourceManager().modifyCurrentValue(EResource.GOLD, amount);
                checkTagAvailable();
            }
            else
            {
                setRequesting(false);
            }
        }
    }

    private void checkTagAvailable()
    {
        // Checks the tag again right before creating, since it could have been taken after the
        // first check. The creation spinner stays up until the chain ends.
        _clanCreateLoading.show(true, 0);
        Client.sendCmd(CMD.CheckTagAvailable, onTagAnswerCreateClan, _clanInfo.tag);
    }

    private void onTagAnswerCreateClan(ClientAction clientAction)
    {
        if (clientAction.success())
        {
            JSONNode response = JSONNode.Parse(clientAction.Response.Result);
            // A rejected tag resets the tag state and ends the chain. A failed request below also
            // ends it without creating.
            if (response["status"].AsInt < 0)
            {
                _clanTagCorrect = false;
                _clanTagCheck.text = TextModel.findByNameAndReplaceLbs(TID.TID_CLAN_TAG_NOT_VALID);
                _clanTagCheck.color = Color.red;
                _clanInfo.tag = string.Empty;
                _clanCreateLoading.hide();
                setRequesting(false);
            }
            else
            {
                createClanConfirm();
            }
        }
        else
        {
            _clanCreateLoading.hide();
            setRequesting(false);
        }
    }

    private void createClanConfirm()
    {
        // Sends the player's id, name, crowns, honor points and level, then the clan fields, all
        // as strings in a fixed positional order.
        Client.sendCmd(CMD.CreateClan, onServerResponseCreateClan,
            DataPersistent.Instance.getMainPlayer().getPlayerInfo().getPlayerID(),
            DataPersistent.Instance.getMainPlayer().getPlayerInfo().getPlayerName(),
            DataPersistent.Instance.getMainPlayer().getPlayerInfo().getCrowns().ToString(),
            DataPersistent.Instance.getMainPlayer().getHonor().getPoints().ToString(),
            DataPersistent.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel().ToString(),
            _clanInfo.name,
            _clanInfo.description,
            _clanInfo.country.ToString(),
            _clanInfo.reqCrowns.ToString(),
            _clanInfo.tag,
            _clanInfo.iconBannerColor.ToString(),
            _clanInfo.iconSymbol.ToString(),
            _clanInfo.iconSymbolColor.ToString(),
            ((int)_clanInfo.type).ToString());
        // Game input stays off until onServerResponseCreateClan turns it back on.
        GameInput.Instance.setActive(false);
    }

    private void onServerResponseCreateClan(ClientAction cl)
    {
        if (cl.success())
        {
            JSONNode response = JSONNode.Parse(cl.Response.Result);
            JSONNode result = response["result"];
            // An empty result is treated as a failed creation.
            if (!string.IsNullOrEmpty(result.ToString()))
            {
                // Stores the new clan id from the "ci" field, then hands the record to the
                // player's clan system.
                _clanInfo.id = result["ci"];
                DataPersistent.Instance.getMainPlayer().getClanSys().setClanInfo(_clanInfo);
                GameObject.Find("ExpCounter").GetComponent<PlayerExpCounter>().updateData(SceneManager.Instance.getCurScene());
                int cost = BaseModel<GlobalsModel>.FindByName("CREATE_CLAN_COST").NumberValue;
                // The gold cost is deducted locally only here, after the server has accepted the
                // clan.
                DataPersistent.Instance.getMainPlayer().getResourceManager().modifyCurrentValue(EResource.GOLD, -cost);
                BothGUIManager.Instance.showMessage(TID.TID_CLAN_CONFIRMATION_CREATE, Color.white, "<current>", _clanInfo.name);
            }
            else
            {
                BothGUIManager.Instance.showMessage(TID.TID_CLAN_CONFIRMATION_FAILED, Color.red);
            }
        }
        else
        {
            BothGUIManager.Instance.showMessage(TID.TID_CLAN_CONFIRMATION_FAILED, Color.red);
        }
        // Success or failure, the spinner, lock and input are restored and the dialog goes back.
        _clanCreateLoading.hide();
        setRequesting(false);
        GameInput.Instance.setActive(true);
        _dialog.clickInBack();
    }


    public void clickInSettingClan()
    {
        // Only id, description, country, required crowns and type are sent, so icon changes made
        // in settings mode are not part of this request.
        Client.sendCmd(CMD.ChangeClanInfo, onSettingAnswer,
            _clanInfo.id,
            _clanInfo.description,
            _clanInfo.country.ToString(),
            _clanInfo.reqCrowns.ToString(),
            ((int)_clanInfo.type).ToString());
        GameInput.Instance.setActive(false);
    }

    private void onSettingAnswer(ClientAction cl)
    {
        // A failed request shows no message, but input is still restored and the dialog goes back.
        if (cl.success())
        {
            BothGUIManager.Instance.showMessage(TID.TID_CLAN_CONFIRMATION_SET_SETTINGS, Color.white, "<current>", _clanInfo.name);
        }
        GameInput.Instance.setActive(true);
        _dialog.clickInBack();
    }

    public override void clickInBackgrond()
    {
		// Closes every dialog rather than stepping back one level.
		GUIManager.Instance.hideAllDialogs();
    }

    public override void clickInExit()
    {
		GUIManager.Instance.hideAllDialogs();
    }

    public void selectBgColor(int colorId, int maxElemnts)
    {
        // Updates the flag preview and stores the id. The second parameter is part of the
        // selector's callback signature.
        _iconBgImage.color = ClanFlagModel.getColor(colorId);
        _clanInfo.iconBannerColor = colorId;
    }

    public void selectIcon(int iconId, int maxElemnts)
    {
        _iconSymbolImage.sprite = ClanFlagModel.getIconUI(iconId);
        _clanInfo.iconSymbol = iconId;
    }

    public void selectIconColor(int colorId, int maxElemnts)
    {
        _iconSymbolImage.color = ClanFlagModel.getColor(colorId);
        _clanInfo.iconSymbolColor = colorId;
    }

    public void selectCountry(TextMeshProUGUI country)
    {
        // Stores the country as its position in the list, found by label text. IndexOf gives -1
        // for a label not in the list.
        _clanInfo.country = _countries.getCountries().IndexOf(country.text);
        _countryText.text = country.text;
        clickInCountry(false);
    }

    public void selectMinCrowns(TextMeshProUGUI crowns)
    {
        // int.Parse throws on a non-numeric label; the buttons are filled from the leagues'
        // MinCrownReq numbers.
        int cr = int.Parse(crowns.text);
        _clanInfo.reqCrowns = cr;
        _crownButtonText.text = crowns.text;
        clickInRequiredCrown(false);
    }

    public void selectType(TextMeshProUGUI type)
    {
        // Maps the label back to the enum, reversing the EClanTypeToString text used to fill the
        // buttons.
        ClanInfo.EClanType clanType = ClanInfo.EStringToClanType(type.text);
        _clanInfo.type = clanType;
        _typeText.text = type.text;
        clickInType(false);
    }

    public void onNewCountryElemntInScroll(GameObject button, int index)
    {
        // Fills a recycled scroll button for any index in the country list.
        button.GetComponentInChildren<TextMeshProUGUI>().text = _countries.getCountries()[index];
    }

    public void onNewCrownElemntInScroll(GameObject button, int index)
    {
        button.GetComponentInChildren<TextMeshProUGUI>().text = _leagues[index].MinCrownReq.ToString();
    }

    public void setChangeSetting(bool settings)
    {
        // Takes effect at the next updateData; hide resets it to false.
        _changingSettings = settings;
    }

    public void setRequesting(bool requesting)
    {
        // Disables only the button component, so it blocks clicks while a request or dialog is
        // pending without hiding the button.
        _createClanButton.enabled = !requesting;
        if (_clanDialog == null)
        {
            _clanDialog = GUIManager.Instance.getGUIDialogContent(GUIManager.EDialogs.ClanDialog).GetComponent<GUIClanDialog>();
        }
        _clanDialog.setRequesting(requesting);
    }
}
