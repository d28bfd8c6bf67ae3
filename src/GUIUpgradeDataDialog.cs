/*
 * Drives the upgrade dialog for buildings, traps, units and spells. updateData picks whether the
 * footer shows, updateLeftTop picks the sprite, and updateBot fills the upgrade button (time,
 * cost, XP, red or grey blocking) and lists what the next level unlocks. Clicking the button uses
 * the _buttonBlock and _noLevel flags that updateUpgradeButton set. It then shows a level-required
 * message, asks BuildingManager to upgrade the entity, or starts research at the research lab. For
 * research, it may first offer gems for missing resource, and the cost, resource and gem figures
 * are kept in fields so the confirmation callback can read them later.
 */
using System;
using System.Collections.Generic;
using Prot2D.Game;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIUpgradeDataDialog : GUIInfoDataDialog
{
    /// <summary>
    /// Cached UI references for the footer button. The "2" pair is the second resource slot, which
    /// updateUpgradeButton always hides.
    /// </summary>
    private Image _imageUpgradeButton;
    private TextMeshProUGUI _costUpgradeButton;
    private Image _imageUpgradeButtonResource;
    private TextMeshProUGUI _costUpgradeButton2;
    private Image _imageUpgradeButtonResource2;
    private TextMeshProUGUI _timeTextToUpgrade;
    /// <summary>
    /// Set by blockResource or blockLevel and only ever ORed in. It is reset to false at the start
    /// of each updateUpgradeButton run.
    /// </summary>
    private bool _buttonBlock;
    /// <summary>
    /// True only when the block comes from a missing building or lab level. clickInUpgradeButton
    /// needs both flags before it shows the level message.
    /// </summary>
    private bool _noLevel;

    private GameObject _expObj;
    private TextMeshProUGUI _expAmount;

    /// <summary>
    /// Holds the Scroll/List UIList whose child rows show what the next level unlocks. Rows are
    /// added by the new*Unlocked methods and destroyed by clear.
    /// </summary>
    private Transform _unlockElements;

    private GameObject _footer;
    private TextMeshProUGUI _footerText;
    private TextMeshProUGUI _footerTextExtra;

    private TextMeshProUGUI _townHallLevelNecesaryText;

    /// <summary>
    /// Chooses the special research lab instead of the regular one for the level check, the
    /// research start and the busy check. hide sets it back to false.
    /// </summary>
    public bool IsSpecialResearchLab { get; set; }

    private enum TypeCommonModel
    {
        UNIT,
        BUILDING,
        TRAP,
        SPELL
    }

    /// <summary>
    /// Each lookup uses a fixed child path. If a path is missing, Find returns null and the chained
    /// GetComponent call throws, so prefab renames must be mirrored here.
    /// </summary>
    protected override void init()
    {
        base.init();
        _imageUpgradeButton = transform.Find("Footer/Button").GetComponent<Image>();
        _costUpgradeButton = transform.Find("Footer/Button/Resources01/Text").GetComponent<TextMeshProUGUI>();
        _imageUpgradeButtonResource = transform.Find("Footer/Button/Resources01/Image").GetComponent<Image>();
        _costUpgradeButton2 = transform.Find("Footer/Button/Resources02/Text").GetComponent<TextMeshProUGUI>();
        _imageUpgradeButtonResource2 = transform.Find("Footer/Button/Resources02/Image").GetComponent<Image>();
        _timeTextToUpgrade = transform.Find("Footer/TimeText").GetComponent<TextMeshProUGUI>();

        _expObj = transform.Find("Footer/Experience").gameObject;
        _expAmount = transform.Find("Footer/Experience/ExpAmount").GetComponent<TextMeshProUGUI>();

        _unlockElements = transform.Find("Bot/UnlocksElements");

        _footerText = transform.Find("FooterText").GetComponent<TextMeshProUGUI>();
        _footerTextExtra = transform.Find("FooterTextExtra").GetComponent<TextMeshProUGUI>();
        _footer = transform.Find("Footer").gameObject;


        _townHallLevelNecesaryText = transform.Find("Footer/TownHallLevelNecesaryText/Text").GetComponent<TextMeshProUGUI>();
    }

    /// <summary>
    /// The footer is turned on and both footer texts are hidden first. This stops a town hall
    /// "level required" state from an earlier opening staying visible. For units the footer is then
    /// recomputed: an "Attack", "Monster" or "Hero" unit shows it, and any other unit type, such as
    /// "Defense", hides it.
    /// </summary>
    protected override void updateData()
    {
        _isUpgrade = true;
        if (_footer.activeSelf == false)
        {
            _footer.SetActive(true);
        }

        if (_footerText.gameObject.activeSelf)
            _footerText.gameObject.SetActive(false);

        if (_footerTextExtra.gameObject.activeSelf)
            _footerTextExtra.gameObject.SetActive(false);

        if (_model.getTID().isUnit())
        {
            var model = (UnitModel)_model;
            _footer.SetActive(model.UnitType == "Attack" || model.UnitType == "Monster" || model.UnitType == "Hero");
        }
        else
        { 
            _footer.SetActive(true);
        }
        base.updateData();
    }

    /// <summary>
    /// Buildings and traps always preview their next level. Research models show their base sprite
    /// until they have been researched once (research level 0 or below), then they show the next
    /// level.
    /// </summary>
    public override void updateLeftTop()
    {
        Sprite spriteTemp;

        if (_model.getTID().isBuilding() || _model.getTID().isTrap())
        {
            spriteTemp = _model.getNextLevel().getUIBigSprite();
        }
        else
        {
            var level =
                Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo().getLevel(_model.getTID());
            spriteTemp = level <= 0 ? _model.getUIBigSprite() : _model.getNextLevel().getUIBigSprite();
        }
        
        _image.sprite = spriteTemp;
        setImageSize();

        checkIfStorageImage();
        checkIfAditinalImage();
    }

    /// <summary>
    /// The button is filled before the unlock list. For the town hall, checkTownHallLevel can then
    /// hide the footer that updateUpgradeButton just configured.
    /// </summary>
    public override void updateBot()
    {
        _description.text = string.Empty;
        updateUpgradeButton();
        updateDataByBuilding(_model.getTID());
    }

    /// <summary>
    /// Rows are cleared before the base hide. The lab flag is reset afterwards, so the next opening
    /// uses the regular lab unless the caller sets it again.
    /// </summary>
    public override void hide()
    {
        clear();
        base.hide();
        IsSpecialResearchLab = false;
    }

    /// <summary>
    /// Unity's Destroy is deferred to the end of the frame, so the loop can walk the children while
    /// marking each one for removal.
    /// </summary>
    private void clear()
    {
        UIList list = _unlockElements.Find("Scroll/List").GetComponent<UIList>();
        foreach (Transform child in list.transform)
        {
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Only these five buildings list unlocks. For any other TID the unlock panel is hidden, so
    /// leftover rows from another building are not shown.
    /// </summary>
    private void updateDataByBuilding(TID tid)
    {
        switch (tid)
        {
            case TID.TID_BUILDING_TOWN_HALL:
                updateDataTownHall();
                break;
            case TID.TID_BUILDING_BARRACK:
                updateDataBarrack();
                break;
            case TID.TID_BUILDING_HERO_ALTAR:
                updateDataHeroAltar();
                break;
            case TID.TID_BUILDING_BEASTIARY:
                updateDataBeastiary();
                break;
            case TID.TID_BUILDING_SPELL_HOUSE:
                updateDataSpellHouse();
                break;
            default:
                _unlockElements.gameObject.SetActive(false);
                break;
        }
    }

    private void updateDataDefenseArmy()
    {
        newUnitUnlockedInDefArmy();
        reorderList();
    }

    private void updateDataBarrack()
    {
        // 1 selects units of type "Attack" in newUnitUnlocked.
        newUnitUnlocked(1);
        reorderList();
    }

    private void updateDataHeroAltar()
    {
        // 2 selects "Hero" units.
        newUnitUnlocked(2);
        reorderList();
    }

    private void updateDataBeastiary()
    {
        // 3 selects "Monster" units.
        newUnitUnlocked(3);
        reorderList();
    }

    private void updateDataSpellHouse()
    {
        newSpellUnlocked();
        reorderList();
    }

    /// <summary>
    /// Buildings and traps go into the same list. reorderList runs again once both have added their
    /// rows, so the layout covers all of them.
    /// </summary>
    private void updateDataTownHall()
    {
        newBuildingUnlocked();
        newTrapUnlocked();
        reorderList();
        checkTownHallLevel();
    }

    /// <summary>
    /// Looks up the TownHallLevelModel row named after the next level, reads its LevelReq, and
    /// compares it with the player level. For example, a level 4 town hall looks up "5". If that
    /// row needs player level 12 and the player is 10, the upgrade footer is replaced by the
    /// required-level text with &lt;level&gt; set to 12.
    /// </summary>
    private void checkTownHallLevel()
    {
        var nextLevel = BaseModel<TownHallLevelModel>.FindByName((_model.getLevel() + 1).ToString(), 1).LevelReq;
        var fit = (nextLevel <= Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel());
        if (!fit)
        {
            _footer.SetActive(false);
            _footerText.gameObject.SetActive(true);
            _footerTextExtra.gameObject.SetActive(true);
            var param = new KeyValuePair<string, string>("<level>", nextLevel.ToString());
            _footerText.text = TextModel.findByNameAndReplaceLbs(TID.TID_UPGRADE_TOWN_HALL_LEVEL_REQUIRED, param);
        }
    }

    /// <summary>
    /// Lists each building type whose allowed count grows at the next town hall level. For example,
    /// a max of 2 at the current level and 3 at the next gives a row with amount 1. The level comes
    /// from BuildingManager's main base level, not from _model.
    /// </summary>
    private void newBuildingUnlocked()
    {
        _unlockElements.gameObject.SetActive(true);
        UIList list = _unlockElements.Find("Scroll/List").GetComponent<UIList>();

        string path = "gui/Dialogs/UpgradeDialog/NewItemAtUpgrade";
        GUINewItemAtUpgrade prefab = Resources.Load<GameObject>(path).GetComponent<GUINewItemAtUpgrade>();
        GUINewItemAtUpgrade instance;

        int currentTLevel = Singleton<BuildingManager>.Instance.getMainBaseLevel();
        int amount;
        TID lastTid = TID.TID_NONE;
        Requirements req = Requirements.Instance;

        ICommonModel model = null;

        foreach (BuildingModel item in BaseModel<BuildingModel>.getAllExcelRowsFirstLevel())
        {
            model = item;
            // Skips a row only when its TID matches the one just before it. This assumes rows of
            // one TID are adjacent.
            if (lastTid == model.getTID())
            {
                continue;
            }
            lastTid = model.getTID();
            // The town hall itself and any TID whose name contains "pve", in any case, are never
            // listed.
            if (lastTid == TID.TID_BUILDING_TOWN_HALL || lastTid.ToString().ToLower().Contains("pve"))
            {
                continue;
            }

            amount = (req.getMaxAmountOfBuildingByTownHallLevel(item, currentTLevel + 1) -
                     req.getMaxAmountOfBuildingByTownHallLevel(item, currentTLevel));

            if (amount > 0)
            {
                instance = Instantiate(prefab.gameObject).GetComponent<GUINewItemAtUpgrade>();
                // SetParent keeps world transform by default, so the scale is reset to one to undo
                // the parent's scaling.
                instance.transform.SetParent(list.transform);
                instance.transform.localScale = Vector3.one;
                instance.name = item.getName();
                instance.updateData(model, amount);
            }
        }
        reorderList();
    }

    /// <summary>
    /// Applies the same rules as newBuildingUnlocked to traps: consecutive duplicate TIDs are
    /// skipped, and the amount is the growth in allowed count at the next town hall level.
    /// </summary>
    private void newTrapUnlocked()
    {
        _unlockElements.gameObject.SetActive(true);
        UIList list = _unlockElements.Find("Scroll/List").GetComponent<UIList>();

        string path = "gui/Dialogs/UpgradeDialog/NewItemAtUpgrade";
        GUINewItemAtUpgrade prefab = Resources.Load<GameObject>(path).GetComponent<GUINewItemAtUpgrade>();
        GUINewItemAtUpgrade instance;

        int currentTLevel = Singleton<BuildingManager>.Instance.getMainBaseLevel();
        int amount;
        TID lastTid = TID.TID_NONE;
        Requirements req = Requirements.Instance;

        ICommonModel model = null;

        foreach (TrapModel item in BaseModel<TrapModel>.getAllExcelRowsFirstLevel())
        {
            model = item;
            if (lastTid == model.getTID())
            {
                continue;
            }
            lastTid = model.getTID();
            if (lastTid == TID.TID_BUILDING_TOWN_HALL || lastTid.ToString().ToLower().Contains("pve"))
            {
                continue;
            }

            amount = (req.getMaxAmountOfBuildingByTownHallLevel(item, currentTLevel + 1) -
                     req.getMaxAmountOfBuildingByTownHallLevel(item, currentTLevel));

            if (amount > 0)
            {
                instance = Instantiate(prefab.gameObject).GetComponent<GUINewItemAtUpgrade>();
                instance.transform.SetParent(list.transform);
                instance.transform.localScale = Vector3.one;
                instance.name = item.getName();
                instance.updateData(model, amount);
            }
        }
        reorderList();
    }
    /// <summary>
    /// A spell is newly unlocked when the spell house at its current level cannot build it but the
    /// next level can. For example, with the house at 2, a spell buildable only from level 3 gets a
    /// row. Rows carry amount 0, and the layout is left to the caller's reorderList.
    /// </summary>
    private void newSpellUnlocked()
    {
        _unlockElements.gameObject.SetActive(true);
        UIList list = _unlockElements.Find("Scroll/List").GetComponent<UIList>();

        string path = "gui/Dialogs/UpgradeDialog/NewItemAtUpgrade";
        GUINewItemAtUpgrade prefab = Resources.Load<GameObject>(path).GetComponent<GUINewItemAtUpgrade>();
        GUINewItemAtUpgrade instance;

        int level = _model.getLevel() + 1; //*from spellHouse
        bool newlyUnlocked;
        TID tid;
        Requirements req = Requirements.Instance;
        ICommonModel model = null;

        foreach (SpellModel item in BaseModel<SpellModel>.getAllExcelRowsFirstLevel())
        {
            model = item;
            tid = model.getTID();

            // level - 1 is the spell house's current level, because level was set to one above it.
            newlyUnlocked = !req.canBuildSpell(tid, level - 1);
            newlyUnlocked &= req.canBuildSpell(tid, level);
            if (newlyUnlocked)
            {
                instance = Instantiate(prefab.gameObject).GetComponent<GUINewItemAtUpgrade>();
                instance.transform.SetParent(list.transform);
                instance.transform.localScale = Vector3.one;
                instance.name = item.Name;
                instance.updateData(model, 0);
            }
        }
    }

    /// <summary>
    /// Lists units of the type chosen by id that become buildable at the owning building's next
    /// level. The rule is the same "not now, yes next level" test used for spells.
    /// </summary>
    private void newUnitUnlocked(int id)
    {
        bool attack = id == 1;
        bool hero = id == 2;
        bool monster = id == 3;

        _unlockElements.gameObject.SetActive(true);
        UIList list = _unlockElements.Find("Scroll/List").GetComponent<UIList>();

        string path = "gui/Dialogs/UpgradeDialog/NewItemAtUpgrade";
        GUINewItemAtUpgrade prefab = Resources.Load<GameObject>(path).GetComponent<GUINewItemAtUpgrade>();
        GUINewItemAtUpgrade instance;

        int level = _model.getLevel() + 1;
        bool newlyUnlocked;
        TID tid;
        Requirements req = Requirements.Instance;
        ICommonModel model;

        foreach (UnitModel item in BaseModel<UnitModel>.getAllExcelRowsFirstLevel())
        {
            model = item;
            if (attack && ((UnitModel)model).UnitType != "Attack")
            {
                continue;
            }
            if (hero && ((UnitModel)model).UnitType != "Hero")
            {
                continue;
            }
            if (monster && ((UnitModel)model).UnitType != "Monster")
            {
                continue;
            }
            // With id 1, 2 or 3 the type filters above already decide the row. For any other id,
            // this only drops "Spell" units.
            if (((UnitModel)model).UnitType == "Spell")
            {
                continue;
            }

            tid = item.TID;

            newlyUnlocked = !req.canBuildUnit(tid, 1, level - 1);
            newlyUnlocked &= req.canBuildUnit(tid, 1, level);
            if (newlyUnlocked)
            {
                instance = Instantiate(prefab.gameObject).GetComponent<GUINewItemAtUpgrade>();
                instance.transform.SetParent(list.transform);
                instance.transform.localScale = Vector3.one;
                instance.name = item.Name;
                instance.updateData(model, 0);
            }
        }
    }

    /// <summary>
    /// Does the same as newUnitUnlocked, but keeps only units of type "Defense".
    /// </summary>
    private void newUnitUnlockedInDefArmy()
    {
        _unlockElements.gameObject.SetActive(true);
        UIList list = _unlockElements.Find("Scroll/List").GetComponent<UIList>();

        string path = "gui/Dialogs/UpgradeDialog/NewItemAtUpgrade";
        GUINewItemAtUpgrade prefab = Resources.Load<GameObject>(path).GetComponent<GUINewItemAtUpgrade>();
        GUINewItemAtUpgrade instance;

        int level = _model.getLevel() + 1; //*from DefenseArmy
        bool newlyUnlocked;
        TID tid;
        Requirements req = Requirements.Instance;
        ICommonModel model;
        foreach (UnitModel item in BaseModel<UnitModel>.getAllExcelRowsFirstLevel())
        {
            model = item;
            if (((UnitModel)model).UnitType != "Defense")
            {
                continue;
            }

            tid = item.TID;

            newlyUnlocked = !req.canBuildUnit(tid, 1, level - 1);
            newlyUnlocked &= req.canBuildUnit(tid, 1, level);
            if (newlyUnlocked)
            {
                instance = Instantiate(prefab.gameObject).GetComponent<GUINewItemAtUpgrade>();
                instance.transform.SetParent(list.transform);
                instance.transform.localScale = Vector3.one;
                instance.name = item.Name;
                instance.updateData(model, 0);
            }
        }
    }

    /// <summary>
    /// The list is repositioned and resized before it is measured, so sizeDelta reflects the new
    /// rows. Scrolling resets to normalized (0,0), and it is disabled when the content is narrower
    /// than the scroll view, meaning everything already fits.
    /// </summary>
    public void reorderList()
    {
        UIList list = _unlockElements.Find("Scroll/List").GetComponent<UIList>();
        list.Reposition();
        list.resize(0, 0);
        ScrollRect scr = list.transform.parent.GetComponent<ScrollRect>();
        scr.normalizedPosition = Vector2.zero;
        if (list.GetComponent<RectTransform>().sizeDelta.x < scr.GetComponent<RectTransform>().sizeDelta.x)
        {
            scr.enabled = false;
        }
        else
        {
            scr.enabled = true;
        }
    }

    /// <summary>
    /// Fills time, cost, resource icon and XP, then decides whether the button is blocked. A
    /// research model never researched (level 0) uses its own UpgradeTimeS and UpgradeCost fields.
    /// Otherwise time is getTotalUpgradeInSec for one level above the current one: the research
    /// level for research models, the model level for buildings and traps.
    /// </summary>
    private void updateUpgradeButton()
    {
        _townHallLevelNecesaryText.enabled = false;
        float time = 0f;
        float amount = 0f;
        if (isFromResearch(_model))
        {
            var level = Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo().getLevel(_model.getTID());
            if (level == 0)
            {
                if (_model is UnitModel)
                {
                    time = (_model as UnitModel).UpgradeTimeS;
                    amount = (_model as UnitModel).UpgradeCost;
                }
                else
                {
                    time = (_model as SpellModel).UpgradeTimeS;
                    amount = (_model as SpellModel).UpgradeCost;
                }
            }
            else
            {
                time = _model.getTotalUpgradeInSec(level + 1);
                amount = _model.getUpgradeCost();
            }
            
        }
        else
        {
            time = _model.getTotalUpgradeInSec(_model.getLevel() + 1);
            amount = _model.getUpgradeCost();
        }

        _timeTextToUpgrade.text = TimeUtils.getTimeString(time);

        Sprite spriteTemp = ResourceModel.getResourceIcon(_model.getResourceCost());
        _imageUpgradeButtonResource.sprite = spriteTemp;
        // amount is a float, so the concatenation prints it without decimals when whole. For
        // example, 1500f shows "1500".
        _costUpgradeButton.text = string.Empty + amount;

        // Both flags are cleared here because blockResource and blockLevel only ever set them.
        _buttonBlock = false;
        _noLevel = false;

        // A resource shortfall makes the cost text red but keeps _noLevel false. Clicking then
        // skips the level message and goes on to the upgrade or research path, where research can
        // offer gems.
        if (!correctResource())
        {
            blockResource(true);
            _noLevel = false;
        }
        else
        {
            blockResource(false);
        }
        _costUpgradeButton2.gameObject.SetActive(false);
        _imageUpgradeButtonResource2.gameObject.SetActive(false);

        // Buildings and traps are checked against the town hall. They show the town hall level
        // they need under the button when it is too low.
        if (_model.getTID().isBuilding() || _model.getTID().isTrap())
        {
            if (!correctLevel())
            {
                _noLevel = true;
                blockLevel(true);

                int thLevel = _model.getTHNextLevel();
                _townHallLevelNecesaryText.text = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_UPGRADE_SMALL_TEXT_LEVEL_REQUIRED, "<level>",
                    thLevel.ToString());
                _townHallLevelNecesaryText.enabled = true;
            }
            else
            {
                blockLevel(false);
            }

            _expObj.gameObject.SetActive(true);
            _expAmount.text = _model.getNextLevel().getConstructionXP().ToString();
        }
        else
        {
            // Research models are checked against the research lab's level. The needed level comes
            // from getTHLevel before the first research and from getTHNextLevel after it. For
            // example, a lab at 3 with a required 4 greys the button and sets _noLevel.
            _expObj.gameObject.SetActive(true);
            _expAmount.text = _model.getNextLevel().getConstructionXP().ToString();
            var researchLevel = Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo().getLevel(_model.getTID());

            int thLevel;
            if (researchLevel == 0)
                thLevel = _model.getTHLevel();
            else
                 thLevel = _model.getTHNextLevel();
            var researcLab = BattleMap.Instance.getBuildingByType<ResearchLab>(IsSpecialResearchLab ? TID.TID_BUILDING_SPECIAL_RESEARCH_LAB : TID.TID_BUILDING_RESEARCH_LAB);
            var notEnoughLevel = researcLab.getCommonModel().getLevel() < thLevel;
            _noLevel = notEnoughLevel;
            blockLevel(notEnoughLevel);
        }
    }

    /// <summary>
    /// Works out the cost the same way as updateUpgradeButton: the model's own UpgradeCost field
    /// for a not yet researched level-1 unit or spell, and getUpgradeCost otherwise. It then asks
    /// Requirements whether the player holds that much of the model's resource. A level-1 research
    /// model whose TID is neither unit nor spell keeps an amount of 0.
    /// </summary>
    private bool correctResource(bool mainResource = true)
    {
        mainResource = true;
        int amount = 0;

        if (!_model.getTID().isBuilding() && !_model.getTID().isTrap() && _model.getLevel() == 1)
        {
            var level = Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo().getLevel(_model.getTID());
            if (level <= 0)
            {
                if (_model.getTID().isUnit())
                {
                    amount = (_model as UnitModel).UpgradeCost;//*DIFFERENT FOR FIRST LEVEL
                }
                else if (_model.getTID().isSpellTid())
                {
                    amount = (_model as SpellModel).UpgradeCost;//*DIFFERENT FOR FIRST LEVEL
                }
            }
            else
            {
                amount = _model.getUpgradeCost();
            }
        }
        else
        {
            amount = _model.getUpgradeCost();
        }

        return Requirements.Instance.haveEnoughResource(_model.getResourceCost(), amount);
    }

    /// <summary>
    /// _buttonBlock is ORed, so calling this with false never clears a block set earlier in the
    /// same refresh. The colour only marks the shortfall: red when blocked, white when not.
    /// </summary>
    private void blockResource(bool block, bool mainResource = true)
    {
        _buttonBlock = _buttonBlock || block;
        if (block)
        {
            if (mainResource)
            {
                _costUpgradeButton.color = Color.red;
            }
            else
            {
                _costUpgradeButton2.color = Color.red;

            }
        }
        else
        {
            if (mainResource)
            {
                _costUpgradeButton.color = Color.white;
            }
            else
            {
                _costUpgradeButton2.color = Color.white;

            }
        }
    }

    private void blockCards(bool block)
    {

    }

    /// <summary>
    /// For research models that have already been researched at least once, the next level model is
    /// checked instead of the current one. This matches the getTHNextLevel figure shown to the
    /// player.
    /// </summary>
    private bool correctLevel(TID TIDToCheck = TID.TID_BUILDING_TOWN_HALL)
    {

        var commonModel = _model;
        var tidCheck = TIDToCheck;
        if (isFromResearch(_model))
        {
            var researchLevel = Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo().getLevel(_model.getTID());
            if (researchLevel > 0)
            {
                commonModel = _model.getNextLevel();
            }

        }

        return Requirements.Instance.haveEnoughBuildingLevel(commonModel, tidCheck,false);
    }

    /// <summary>
    /// Greys the button image rather than disabling it, so clicks still arrive and can explain the
    /// missing level.
    /// </summary>
    private void blockLevel(bool block)
    {
        _buttonBlock = _buttonBlock || block;
        if (block)
        {
            _imageUpgradeButton.color = Color.grey;
        }
        else
        {
            _imageUpgradeButton.color = Color.white;
        }
    }

    #region Button clicks
    /// <summary>
    /// Only a block caused by a missing level shows a message here. A block from resources alone
    /// falls through to the normal path. The research message uses the lab level needed, the other
    /// message the town hall level to reach.
    /// </summary>
    public void clickInUpgradeButton()
    {
        if (_buttonBlock && _noLevel)
        {
            int value = 0;
            TID TIDMessage = TID.TID_NONE;
            
            if (isFromResearch(_model))
            {
                TIDMessage = TID.TID_TEXT_RESEARCH_LAB_CANNOT_RESEARCH_NO_LEVEL;
                var researchLevel = Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo().getLevel(_model.getTID());
                if (researchLevel <= 0)
                {
                    value = _model.getTHLevel();
                }
                else
                {
                    value = _model.getTHNextLevel();
                }
            }
            else
            {
                TIDMessage = TID.TID_UPGRADE_TOWN_HALL_TO_LEVEL;
                value = _model.getTHNextLevel();
            }
            KeyValuePair<string, string> param = new KeyValuePair<string, string>("<level>", value.ToString());
            var message = TextModel.findByNameAndReplaceLbs(TIDMessage, param);
            BothGUIManager.Instance.showMessage(message, Color.red);

        }
        else
        {
            if (!isFromResearch(_model))
            {
                // Non-research models (buildings and traps) are handed to BuildingManager with the
                // dialog's entity, and the dialog closes right away.
                Singleton<BuildingManager>.Instance.checkUpgradeEntity(_entity);
                hide();
            }
            else
            {
                checkForResearch();

            }
        }
    }

    /// <summary>
    /// Refuses to start while the chosen lab is already researching. It then computes the cost with
    /// the same first-research rule as correctResource and stores it. If the player is short, for
    /// example cost 1000 with 700 held, the missing 300 is converted to gems and a purchase dialog
    /// is shown instead of starting.
    /// </summary>
    private void checkForResearch()
    {
        
        var researchLab = BattleMap.Instance.getBuildingByType<ResearchLab>(IsSpecialResearchLab ? TID.TID_BUILDING_SPECIAL_RESEARCH_LAB : TID.TID_BUILDING_RESEARCH_LAB);
        if (researchLab.isResearchingOn())
        {
            BothGUIManager.Instance.showMessage(TID.TID_TEXT_RESEARCH_LAB_MESSAGE_ALREADY_RESEARCHING, Color.red);
            return;
        }
        var level = Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo().getLevel(_model.getTID());
        if (level <= 0)
        {
            if (_model is UnitModel)
            {
                _lastCost = (_model as UnitModel).UpgradeCost;
            }
            else
            {
                  _lastCost = (_model as SpellModel).UpgradeCost;
            }
        }
        else
        {
            _lastCost = _model.getUpgradeCost();
        }

        _lastResource = _model.getResourceCost();

        if (!Requirements.Instance.haveEnoughResource(_lastResource, _lastCost))
        {
            int missingAmount = _lastCost - Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getCurrentValue(_lastResource);
            _gemsToResearch = ResourceManager.gemsForResource(_lastResource, missingAmount);
            buyResourceForResearch();
            return;
        }

        startResearch();
    }
    /// <summary>
    /// Filled by checkForResearch and read later by the confirmation dialog's callbacks, which run
    /// after this method has returned.
    /// </summary>
    private int _lastCost;
    private EResource _lastResource;
    private int _gemsToResearch;

    /// <summary>
    /// A one-button confirmation with the resource enum name in &lt;resource&gt;. The button amount
    /// is read through getGemsToResearch, so it shows the value checkForResearch stored.
    /// </summary>
    private void buyResourceForResearch()
    {
        var message = new GUIConfirmationDialogInfo();
        message.oneButton = true;
        message.headerText = TID.TID_BUY_MISSING_RESOURCE_HEADER;
        message.headerParameters.Add(new KeyValuePair<string, string>("<resource>", _lastResource.ToString()));
        message.mainText = TID.TID_BUY_MISSING_RESOURCE;
        message.mainTextParameters.Add(new KeyValuePair<string, string>("<resource>", _lastResource.ToString()));
        message.acceptMethod = spendGemsAndStartResearch;
        message.buttonAmountMethod = getGemsToResearch;
        BothGUIManager.Instance.showConfirmationDialog(message);

        
    }

    /// <summary>
    /// Runs when the player accepts the purchase. It first checks that storage can hold the full
    /// cost, otherwise it shows the max-storage message. After the gems are spent, the missing
    /// amount is recomputed and added locally and sent to the server. The button is refreshed, and
    /// checkForResearch runs again, which should now pass the resource check and start research.
    /// </summary>
    private void spendGemsAndStartResearch()
    {
        if (Requirements.Instance.haveEnoughResourceMaximum(_lastResource, _lastCost))
        {
            if (GUIManager.Instance.spendGems(_gemsToResearch))
            {
                //update resorce and buy
                int resourceAmount = _lastCost - Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getCurrentValue(_lastResource);
                Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().modifyCurrentValue(_lastResource, resourceAmount);
                //buyresources on server
                Client.compoundCommand(CMD.BuyResources, this, ResourceManager.EResourceToTID(_lastResource).ToStringAsInt(), resourceAmount.ToString());
                updateBot();
                //research
                checkForResearch();
            }
            else
            {
                // If the gem spend is refused, every dialog is closed and no resource or research
                // change is made.
                GUIManager.Instance.hideAllDialogs(false);
            }
        }
        else
        {
            var txt = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_UPGRADE_MAX_STORAGE);
            BothGUIManager.Instance.showMessage(txt, Color.red);
        }
    }

    private int getGemsToResearch()
    {
        return _gemsToResearch;
    }

    /// <summary>
    /// Research state is kept by the lab, so once it starts on _model this view goes back through
    /// _dialog.clickInBack.
    /// </summary>
    private void startResearch()
    {
        var researchLab = BattleMap.Instance.getBuildingByType<ResearchLab>(IsSpecialResearchLab ? TID.TID_BUILDING_SPECIAL_RESEARCH_LAB : TID.TID_BUILDING_RESEARCH_LAB);
        researchLab.startResearch(_model);
        _dialog.clickInBack();
    }

    /// <summary>
    /// Unit, spell, misc and hero types go through the research lab. Every other type, such as
    /// buildings and traps, is upgraded through BuildingManager.
    /// </summary>
    private bool isFromResearch(ICommonModel model)
    {
        return model.getTIDType() == TID.TID_TYPE_UNIT || model.getTIDType() == TID.TID_TYPE_SPELL
            || model.getTIDType() == TID.TID_TYPE_MISC || model.getTIDType() == TID.TID_TYPE_HERO;
    }

    #endregion

}
