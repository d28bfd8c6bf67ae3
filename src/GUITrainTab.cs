/*
 * Runs the unit training tab. init builds one card for each first-level unit whose UnitType is
 * "Attack". Each card is wrapped in a hold element that shares one touch detector, and init
 * creates the barrack production panel under Top/UnitTrain. Clicks and finished holds on a card go
 * to that production object. updateData refreshes every card's train state and the production
 * panel, then ticks production every _deltaTime seconds through a repeating Invoke until hide
 * cancels it. After the player-loaded event, the main player's gold and food changes recheck every
 * card's cost.
 */
using UnityEngine;
using Prot2D.Game;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.UI;
using TMPro;

public class GUITrainTab : MonoBehaviour {
	private GUIAttackStationDialog _attackStationDialog;
	public GUIAttackStationItem _trainUnitPrefab;
    public GUITrainTabBarrackProductionItem _productionTrainUnitPrefab;

    private GUITrainTabBarrackProduction _unitProduction;

    private ScrollRect _unitScroll;

	private List<GUIAttackStationItem> _elements;
    private List<GUIHoldElement> _holdElements;
    private GUITrainTabTouchDetector _touchDetector;
    /// <summary>
    /// Passed to the touch detector each time the tab is enabled.
    /// </summary>
    public float _distanceFactorDetection = 0.4f;


    /// <summary>
    /// Interval of the repeating update call, and also the time step handed to the production
    /// panel.
    /// </summary>
    private float _deltaTime = 0.1f;

    private bool _infoEnable = true;
    /// <summary>
    /// Reset to true by updateData and changed through setClickableButton.
    /// </summary>
    private bool _buttonsEnables = true;

	public void init(GUIAttackStationDialog GUITrainArmySpellResearhDialog){
        _touchDetector = new GUITrainTabTouchDetector();
        _touchDetector.init(this);
		_attackStationDialog = GUITrainArmySpellResearhDialog;
		_elements = new List<GUIAttackStationItem> ();   
        _holdElements = new List<GUIHoldElement>();
        initUnits();

        _unitProduction = new GUITrainTabBarrackProduction();
        _unitProduction.init(this, _productionTrainUnitPrefab, transform.Find("Top/UnitTrain"), TID.TID_TYPE_UNIT);

        // Resource listeners are added only once a player loads, and only for the main player.
        Singleton<DataPersistent>.Instance.OnPlayerWasLoaded += onLoadPlayer;
    }

    private void onLoadPlayer(Player p, bool mainP)
    {
        if (mainP)
        {
            p.getResourceManager().addListener(EResource.GOLD, changeInResource);
            p.getResourceManager().addListener(EResource.FOOD, changeInResource);
        }
    }

    private void initHeroes(){
        ICommonModel[] models = BaseModel<UnitModel>.getAllExcelRowsFirstLevel();
        UIList lstHeroes = transform.Find ("Bot/Heroes/Scroll/List").GetComponent<UIList>();
        generateItems (models, lstHeroes, "Hero");
    }

    private void initUnits(){
        ICommonModel[] models = BaseModel<UnitModel>.getAllExcelRowsFirstLevel();
        UIList lstUnits = transform.Find ("Bot/Units/Scroll/List").GetComponent<UIList>();
        generateItems (models, lstUnits, "Attack");
        _unitScroll = lstUnits.transform.parent.GetComponent<ScrollRect>();
    }


    private void generateItems(ICommonModel[] models, UIList list, string unitType = "") {
		GUIAttackStationItem item;
        GUIHoldElement holdItem;
        Vector3 normalScale = Vector3.one;
		for (int i = 0; i < models.Length; i++) {
            // A non-empty unitType keeps only models with that exact UnitType; every model is cast
            // to UnitModel for the check.
            if (!string.IsNullOrEmpty(unitType) && ((UnitModel)models[i]).UnitType != unitType)
            {
                continue;
            }
            item = Instantiate (_trainUnitPrefab) ;
			item.transform.SetParent (list.transform);
            item.transform.localScale = normalScale;
			item.init(models [i], clickInInfo, clickInUnit);
            // A hold on the card fires clickInItem, which reaches clickInUnit through the delegate
            // given to init; the end of the hold calls onFinishHoldItem.
            item.GetComponent<GUIHoldElement>().init(item.clickInItem, onFinishHoldItem);
            item.name = "TrainUnit " + models [i].getName ();
			_elements.Add (item);

            holdItem = item.GetComponent<GUIHoldElement>();
            holdItem.setTouchDetector(_touchDetector);
            _holdElements.Add(holdItem);
		}
        // Lays out the list again after the new cards have been parented to it.
        list.Reposition(false);
        list.resize(0,0);
	}



    private void clickInUnit(GUIAttackStationItem item){
        // Hero cards start no production; everything else goes to the barrack production panel.
        if(item.getModel().getTID().isHero()){ //no product heros
        }else{ //Units spells and mats.
            _unitProduction.clickInUnit(item);
        }
	}

    private void onFinishHoldItem(){
        // Hold ends that arrive while the tab is inactive, or before production exists, are
        // ignored.
        if (gameObject.activeSelf && _unitProduction != null)
        {
            _unitProduction.finishHold();
        }
    }

	public void updateData(){
        _buttonsEnables = true;
        ResearchInfo researchInfo = Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo();
        for (int i = _elements.Count-1; i >= 0; i--) {
            // The dialog's entity is cast to Building; each card checks its lock against that
            // building's level.
            _elements [i].updateDataTrain(researchInfo, (Building)_attackStationDialog.getEntity());
        }   
        //Update production:
        _unitProduction.updateData();

		// Cancelling first keeps a single timer when updateData runs again. The call is by name,
		// so it targets the lower-case update method.
		CancelInvoke ("update");
		InvokeRepeating ("update", 0, _deltaTime);
        // Scrolls the unit list back to the top on every refresh.
        _unitScroll.verticalNormalizedPosition = 1;
    }

	public void update(){
        _unitProduction.update(_deltaTime);
	}

    void LateUpdate(){
        // Runs after the frame's layout so that the production bar follows its item.
        _unitProduction.updateBarPosition();
    }

    /// <summary>
    /// The amounts are not used; any gold or food change rechecks the cost of every card.
    /// </summary>
    public void changeInResource(int current, int max){
		checkAllCost ();
	}

	public void checkAllCost(){
		for (int i = 0; i < _elements.Count; i++) {
			_elements [i].checkCost();
		}
	}

    public List<GUIAttackStationItem> getElements()
    {
        return _elements;
    }

	public void hide(){
        CancelInvoke("update");
    }

    public void OnEnable()
    {
        // init must have created _touchDetector before the object is enabled.
        _touchDetector.startDetection(_distanceFactorDetection);
    }

    public void OnDisable()
    {
        _touchDetector.stopDetection();
    }

    public void onDisable()
    {
    }

    private void OnDestroy()
    {
        Singleton<DataPersistent>.Instance.OnPlayerWasLoaded -= onLoadPlayer;
        Player p = Singleton<DataPersistent>.Instance.getMainPlayer();
        if (p != null)
        {
            p.getResourceManager().removeListener(EResource.GOLD, changeInResource);
            p.getResourceManager().removeListener(EResource.FOOD, changeInResource);
        }
    }

    private void updateTime(){
       
    }

    public GUIAttackStationDialog getAttackStationDialog()
    {
        return _attackStationDialog;
    }

    public void clickInInfo(GUIAttackStationItem item){
        if(!_infoEnable)
            return;
	 	if(SingletonMono<GUIManager>.Instance != null){
			SingletonMono<GUIManager>.Instance.openDialog(GUIManager.EDialogs.InfoDataDialog, item.getModel());
		}
	}

    public void clickInFinishNowHeroProduction(){
        
    }

    public void clickInFinishNowUnitProduction()
    {
        _unitProduction.clickInFinishNow();
    }

    public void enableInfoButton(bool infoEnable){
        _infoEnable = infoEnable;
    }

    public bool isButtonsEnables()
    {
        return _buttonsEnables;
    }

    /// <summary>
    /// Sets the clickability of every hold element and records the state that isButtonsEnables
    /// reports.
    /// </summary>
    public void setClickableButton(bool clickable)
    {
        _buttonsEnables = clickable;
        for (int i = _holdElements.Count-1; i >= 0; i--)
        {
            _holdElements[i].setClickable(clickable);
        }
    }
  
}
