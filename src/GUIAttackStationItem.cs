/*
 * Drives one card for a unit, hero or spell. It keeps the model for the card's current level,
 * shows the level label and either the unit or the hero sprite, tints the background by kind, and
 * switches the cost, cards and lock widgets on or off. A tab calls init once and then, on each
 * refresh, one of updateDataResearch, updateDataTrain or updateDataSpell. Each of these goes
 * through updataDataGeneral and checkLockByLevel, which set the _block, _noLevel and _maxLevel
 * flags that checkCost and the public query methods read afterwards. Clicks go to the delegates
 * given to init, and setDraggrable attaches spell dragging.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

public class GUIAttackStationItem : MonoBehaviour {
	public TextMeshProUGUI _level;
	public Image _bgImage;
	public Image _unitImage;
	public Image _heroImage;
    public TextMeshProUGUI _cards;
    public Image _cardsBar;
    public TextMeshProUGUI _cost;
    public Image _costResource;
    public GameObject _lockText;
    public GameObject _alreadyEquippedText;
    public GameObject _downImage;
    public TextMeshProUGUI _maxLevelText;

    public Color _cardBarColorNotFull;
    public Color _cardBarColorFull;

    /// <summary>
    /// Model for the level the card currently shows. updataDataGeneral replaces it with the model
    /// for the researched level, so getModel can return a different object from the one passed to
    /// init.
    /// </summary>
    private ICommonModel _model;

    public TID DEBUG_TID;
    public string DEBUG_QUALITY;

    /// <summary>
    /// Both delegates are optional; clickInInfo and clickInItem do nothing when the matching one is
    /// null.
    /// </summary>
    private GUIAttackStationDialog.AttackstationDelegate _clickInInfoMethod;
    private GUIAttackStationDialog.AttackstationDelegate _clickInItemMethod;
    /// <summary>
    /// Set from the researched level by setBlock. In the train and spell paths checkLockByLevel
    /// then overwrites it with the building-level lock. The research path sets neither, so there it
    /// keeps its previous value.
    /// </summary>
    private bool _block;
    private bool _enoughResource;
    /// <summary>
    /// True when the building's level is below the level this item requires; hasLevel returns its
    /// negation.
    /// </summary>
    private bool _noLevel;
    private bool _maxLevel;

    /// <summary>
    /// Stays null until setDraggrable finds a GUISpellElementDraggable on this object.
    /// </summary>
    private GUISpellElementDraggable _draggable;

    /// <summary>
    /// Passing 0 makes the label read level 0 until an update call supplies the researched level;
    /// the sprite is set from the given model because updateImage defaults to true.
    /// </summary>
    public void init(ICommonModel model, GUIAttackStationDialog.AttackstationDelegate clickInInfoMethod = null, 
									   GUIAttackStationDialog.AttackstationDelegate clickInItemMethod = null) {
		_clickInInfoMethod = clickInInfoMethod;
        _clickInItemMethod = clickInItemMethod;
        _model = model;
        DEBUG_TID = _model.getTID();
        setLevelAndImage(0);
    }
     
    //************************UPDATES:HIERARCHICAL APPROACH: we use also parents to updates so i only need to update one child and the rest get order to update************************
    
    public void updateDataResearch(ResearchInfo researchInfo, ChestCardSystem cardSystem, ResearchLab building){
        // The research path skips setBlock, so the lock state here comes only from the town hall
        // requirement checked below.
        updataDataGeneral(researchInfo, false);
        // Resets the widgets to a level-only state so that the lock and cost checks turn on only
        // what they need.
        disableElements();
        setQualityColor(false);
        checkLockByLevel(researchInfo, building);
        checkCost(true);
        // Shown only when the building is too low and the item is not maxed; the lock text then
        // names the required level.
        if(!hasLevel() && !isMaxLevel()){
            if(!_lockText.gameObject.activeSelf){
                _lockText.SetActive(true);
            }
            int th = 0;
            TID tid = TID.TID_TEXT_RESEARCH_LAB_CANNOT_RESEARCH_NO_LEVEL;
            int currentResearchLevel = (int)Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo().getLevel(_model.getTID());
            // Example: with research level 3, the requirement shown is getTHNextLevel of the
            // level-3 model. With level 0, it is getTHLevel of the current model.
            if(currentResearchLevel <= 0){ //if that TID was never research --> we use th of existing level (we want to use the next th)
                th = _model.getTHLevel();
            }else{ //if it was researched at least input level ->use next TH.
                th = _model.getTHNextLevel();
            }
            // Replaces the "<level>" placeholder inside the localized text found by TID.
            KeyValuePair<string,string> thReplace = new KeyValuePair<string, string>("<level>", th.ToString());
            string message = TextModel.findByNameAndReplaceLbs(tid, new KeyValuePair<string, string>[] {thReplace});
            _lockText.GetComponent<TextMeshProUGUI>().text = message;
        }
    }

    /// <summary>
    /// A level of 0 blocks first. Otherwise checkLockByLevel replaces _block with the usage-level
    /// lock, so the second isBlock check also skips the cost of a unit that the building cannot use
    /// yet.
    /// </summary>
    public void updateDataTrain(ResearchInfo researchInfo, Building building){
        updataDataGeneral(researchInfo);
        if(!isBlock())
            checkLockByLevel(researchInfo, building, false);

        if (!isBlock())
            checkCost();
    }

   
    /// <summary>
    /// The equipped label is set before the level data. The usage-level check then decides _block
    /// regardless of what updataDataGeneral set.
    /// </summary>
    public void updateDataSpell(ResearchInfo researchInfo, Building building, bool isEquipped){
        _alreadyEquippedText.SetActive(isEquipped);
        updataDataGeneral(researchInfo);
        
        checkLockByLevel(researchInfo, building, false);
        if(_draggable != null)
            _draggable.enabled = !_block;

        // An equipped spell can't be dragged again. This relies on setDraggrable having found the
        // draggable component.
        if (isEquipped)
        {
            _draggable.enabled = false;
        }
    }

    //LOGIC ON UPDATES
    private void updataDataGeneral(ResearchInfo researchInfo, bool checkBlock = true){
        int level = (int)researchInfo.getLevel(_model.getTID());
        _maxLevel = false;
        bool updateImage = false;
        // Only levels of 2 and above fetch a per-level model. The sprite is redrawn only when the
        // model actually changed.
        if(level > 1 && level != _model.getLevel()){ //change if we have another level.
            _model = _model.getCMLevel(level);
            updateImage = true;
        }
        setLevelAndImage(level, updateImage);
        // Level 0 or below means the item was never researched, so the card is blocked.
        if(checkBlock)
            setBlock(level <= 0); //To use the item, level must be at least 1.
    }

    private void setLevelAndImage(int level = -1, bool updateImage = true){
        // A negative level means the model's own level is shown instead of a given one.
        KeyValuePair<string,string> levelReplace = new KeyValuePair<string, string>("<level>", (level < 0 ? _model.getLevel() : level).ToString());
        _level.text = TextModel.findByNameAndReplaceLbs(TID.TID_UNIT_LEVEL_GUI, new KeyValuePair<string, string>[] {levelReplace});
        if(updateImage){
            // The hero and unit images are kept mutually exclusive; getUnitImage depends on
            // exactly one being active.
            if(TIDExtensions.isHero(_model.getTID())){
                _heroImage.sprite = _model.getUISprite();
                if(_unitImage.gameObject.activeSelf){
                    _unitImage.gameObject.SetActive(false);
                }
                if(!_heroImage.gameObject.activeSelf){
                    _heroImage.gameObject.SetActive(true);
                }
            }else{
                _unitImage.sprite = _model.getUISprite();
                if(_heroImage.gameObject.activeSelf){
                    _heroImage.gameObject.SetActive(false);
                }
                if(!_unitImage.gameObject.activeSelf){
                    _unitImage.gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Clears the widgets first. A blocked card then hides its level, shows the lock and is
    /// darkened. An unblocked card shows the down image and normal colours. Dragging follows the
    /// block state.
    /// </summary>
    private void setBlock(bool isBlock){
        disableElements();
        _block = isBlock;
        if(isBlock){
            if(_level.gameObject.activeSelf){
                _level.gameObject.SetActive(false);
            }
            _lockText.SetActive(true);
            setQualityColor(true);
        }else{
            if(_downImage != null && !_downImage.gameObject.activeSelf){
                _downImage.gameObject.SetActive(true);
            }
            _lockText.SetActive(false);
            setQualityColor(false);
        }
        if(_draggable != null)
            _draggable.enabled = !isBlock;
    }

    /// <summary>
    /// Blocking darkens the background by 0.4. The sprites also get 0.6 as the second darkening
    /// argument, or 1 when applyAlpha is false.
    /// </summary>
    public void setQualityColor(bool block, bool applyAlpha = true){
        Color bgColor = getColor(_model);
        if(block){
            float factionColorFactorAlpha = 0.6f;
            _bgImage.color = bgColor.makeColorDarker(0.4f);
            _unitImage.color = Color.white.makeColorDarker(.4f, applyAlpha ? factionColorFactorAlpha : 1);
			_heroImage.color = Color.white.makeColorDarker(.4f, applyAlpha ? factionColorFactorAlpha : 1);
        }else{
            _bgImage.color = bgColor;
            _unitImage.color = Color.white;
			_heroImage.color = Color.white;
        }
    }

    /// <summary>
    /// Despite its name, this turns the level label on and turns off cost, resource icon, cards,
    /// card bar, down image and lock text. Only the optional widgets are null-checked.
    /// </summary>
    private void disableElements(){
        if(!_level.gameObject.activeSelf){
            _level.gameObject.SetActive(true);
        }

        if (_cost != null && _cost.gameObject.activeSelf)
        {
            _cost.gameObject.SetActive(false);
        }

        if (_costResource != null && _costResource.gameObject.activeSelf)
        {
            _costResource.gameObject.SetActive(false);
        }

        if (_cards.gameObject.activeSelf)
        {
            _cards.gameObject.SetActive(false);
        }

        if (_cardsBar != null && _cardsBar.gameObject.activeSelf)
        {
            _cardsBar.gameObject.SetActive(false);
        }

        if(_downImage != null && _downImage.gameObject.activeSelf){
            _downImage.gameObject.SetActive(false);
        }

        if (_lockText.gameObject.activeSelf)
        {
            _lockText.SetActive(false);
        }
    }

    /// <summary>
    /// A cost is shown only when the card is unblocked, the building level is high enough and the
    /// item is not at its last level.
    /// </summary>
    public void checkCost(bool research = false)
    {
        if (!isBlock() && hasLevel() && !isMaxLevel())
        {
            if (!_cost.gameObject.activeSelf)
            {
                _cost.gameObject.SetActive(true);
            }

            int val = 0;
            EResource er = EResource.SIZE;
			if (research) {
				ResearchInfo researchInfo = Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo();
				int level = (int)researchInfo.getLevel(_model.getTID());
				ICommonModel model = _model;
				// A TID that is being researched right now counts one level ahead, so the cost
				// shown is for the step after the one in progress.
				if(researchInfo.getResearchingTID() == _model.getTID()){
					level++;
					model = _model.getCMLevel(level);
				}
				er = _model.getResourceCost ();
				// Level 0 takes the cost and resource from the model's UpgradeCost and
				// UpgradeResource fields. The resource name is upper-cased before parsing, and the
				// model's resource cost is passed as the second argument.
				if (level <= 0) {
					if (_model.getTID().isUnit()) {
						val = ((UnitModel)_model).UpgradeCost;
						er = ParseUtils.parseEnum((((UnitModel)_model).UpgradeResource.ToUpper()), er);
					} else {
						val = ((SpellModel)_model).UpgradeCost;
						er = ParseUtils.parseEnum((((SpellModel)_model).UpgradeResource.ToUpper()), er);
					}
				} else {
					val = model.getUpgradeCost ();
					er = model.getResourceCost ();
				}
			}

            _cost.text = val.ToString();
            if (!_costResource.gameObject.activeSelf)
            {
                _costResource.gameObject.SetActive(true);
            }

            _costResource.sprite = ResourceModel.getResourceIcon(er);

            // The colour and _enoughResource, which haveEnoughResource reads, both follow the
            // player's current stock of that resource.
            if (er == EResource.SIZE || Singleton<Requirements>.Instance.haveEnoughResource(er, val))
            {
                _cost.color = Color.white;
                _enoughResource = true;
            }
            else
            {
                _cost.color = Color.red;
                _enoughResource = false;
            }
            
        }else if(_cost.gameObject.activeSelf){
            _cost.gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Shows "current/required" cards and a fill bar. A level that is being researched counts one
    /// level ahead, and its model is used for the requirement.
    /// </summary>
    private void checkCards(ResearchInfo researchInfo, ChestCardSystem cardSystem)
    {
        if (!_cards.gameObject.activeSelf)
        {
            _cards.gameObject.SetActive(true);
        }

        int currCards = cardSystem.getCurrentCards(_model.getTID());

        int maxCards = 0;
        ICommonModel model = _model;
        int level = (int)researchInfo.getLevel(_model.getTID());
        if(researchInfo.getResearchingTID() == _model.getTID()){
            level++;
            model = _model.getCMLevel(level);
        }
        // The next level's requirement is used while the item is researched and below its last
        // level. Otherwise the model's own requirement is used.
        if (model.getLevel() < model.getLastLevel().getLevel() && level != 0)
        {
            maxCards = model.getNextLevel().getCardsReq();
        }
        else{
            maxCards = model.getCardsReq();
        }

        _cards.text = " " + currCards + "/" + maxCards;

        if (!_cardsBar.gameObject.activeSelf)
        {
            _cardsBar.gameObject.SetActive(true);
        }

        // Example: 30 of 50 cards gives a fill of 0.6 and the not-full colour; 50 of 50 gives 1
        // and the full colour.
        _cardsBar.fillAmount = (currCards / (float)maxCards);

        if (_cardsBar.fillAmount >= 1.0f)
        {
            _cardsBar.color = _cardBarColorFull;
        }
        else
        {
            _cardsBar.color = _cardBarColorNotFull;
        }
    }

    /// <summary>
    /// The required level is the next level's when the item is researched and not maxed, and the
    /// current level's otherwise. It is taken from the town hall data when checkCommonTH is true
    /// and from the usage level when it is false.
    /// </summary>
    private void checkLockByLevel(ResearchInfo researchInfo, Building building, bool checkCommonTH = true){
         int nextLevelCanBeResearched = int.MaxValue;
        int level = (int)researchInfo.getLevel (_model.getTID ());
        if (level < _model.getLastLevel ().getLevel () && (int)researchInfo.getLevel (_model.getTID ()) != 0) {
            nextLevelCanBeResearched = checkCommonTH ? _model.getTHNextLevel () : _model.getUsageLevel();
        } else {
            nextLevelCanBeResearched = checkCommonTH ? _model.getTHLevel () : _model.getUsageLevel();
        }
		// Example: a building at level 4 against a requirement of 5 blocks the card; a level-5
		// building does not.
		bool block = building.getCommonModel ().getLevel () < nextLevelCanBeResearched;
		_maxLevel = level >= _model.getLastLevel().getLevel();
        // Maxed items are darkened like locked ones.
        setQualityColor(block || _maxLevel);
        if(_downImage != null && !_downImage.gameObject.activeSelf){
            _downImage.gameObject.SetActive(true);
        }
        if(_maxLevelText != null){
            _maxLevelText.gameObject.SetActive(_maxLevel);
        }

		_noLevel = block;
        // Only the train and spell paths, which pass false, let this lock replace _block.
        if(!checkCommonTH){ //if we are not checking common TH, block must be using only the check for the block (we was using noLevel also)
            _block = block;
        }
    }

    //********************CLICK IN DATA CONTROLLER************************
    public void clickInInfo() {
        if (_clickInInfoMethod != null)
            _clickInInfoMethod(this);
    }

    public void clickInItem()
    {
        if (_clickInItemMethod != null)
            _clickInItemMethod(this);
    }

    public ICommonModel getModel(){
        return _model;
    }

    public bool isBlock(){
        return _block;
    }

    public bool isMaxLevel(){
        return _maxLevel;
    }

    public bool hasLevel(){
        return !_noLevel;
    }

    public bool haveEnoughResource(){
        return _enoughResource;
    }

    public void setDraggrable(GUISpellSelection spellSelection)
    {
        _draggable = GetComponent<GUISpellElementDraggable>();
        if (_draggable != null)
            _draggable.init(spellSelection);
    }

    public Image getBackground(){
        return _bgImage;
    }

    public Image getUnitImage(){
        // Returns whichever image setLevelAndImage activated last.
        return _heroImage.gameObject.activeSelf ? _heroImage : _unitImage;
    }

    /// <summary>
    /// Spell TIDs get the spell colour. Every other model is cast to UnitModel. A UnitType of
    /// "Monster" or "Hero" selects its colour, and any other value gives white.
    /// </summary>
    private Color getColor(ICommonModel model){
        Color color;
        if(TIDExtensions.isSpellTid(model.getTID())){
            color = ColorExtensions.SpellBgColor;
        }else { //BEAST OR HERO
			UnitModel um = (UnitModel)model;	
			if (um.UnitType  == "Monster") {
				color = ColorExtensions.BeastBgColor;
			}else if (um.UnitType == "Hero") {
				color = ColorExtensions.HeroBgColor;
			}else{
            	color = Color.white;
			}
            
        }
        return color;
    }

}
