/*
 * Runs the spell tab. init looks up the mana bottle and production widgets by child path and sets
 * up the spell selection. updateData binds the tab to the spell house and the player's MANA, and
 * hide removes the listener and the elements. The bottle follows MANA changes through
 * changeInMana. The production amount, bar, total time and finish-now gem cost are recomputed
 * every frame by Update while production is on and mana is not full. checks and clickInFinish read
 * _spellHouse and _resourceManager, which only updateData sets.
 */
using UnityEngine;
using System;
using Prot2D.Game;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.UI;
using TMPro;

public class GUISpellTab : MonoBehaviour
{
	private GUIAttackStationDialog _GUIAttackStationDialog;

	private SpellHouse _spellHouse;
	private List<GUISpellElemnt> _elements;
	private UIList _list; //Parent of the elements
    private Image _bottleManaFill;
    private TextMeshProUGUI _bottleManaAmount;
    private TextMeshProUGUI _manaAfter;

	private Transform _prod;
	private TextMeshProUGUI _prodAmount;
	private TextMeshProUGUI _prodTime;
	private Image _prodBar;
	private TextMeshProUGUI _totalTime;
	private TextMeshProUGUI _finishNowCost;
	/// <summary>
	/// Gem price to finish all remaining mana production, computed in checkTotalTimeAndCost and
	/// charged by clickInFinish.
	/// </summary>
	private ObscuredInt _gemsToFinish;
	private ObscuredInt _costToRecharge;
	private ObscuredInt _remainingToRecharge;
	private ObscuredInt _gemsToRecharge;

    private bool _producing;
	/// <summary>
	/// Parsed in updateData from the spell house model's ManaResource name.
	/// </summary>
	private EResource _resource; //only for flask one resource.

    /// <summary>
    /// Gate for info clicks, toggled through enableInfoButton.
    /// </summary>
    private bool _enableInfo;

    private GUISpellSelection _spellsSelection;

    private ResourceManager _resourceManager;


   

	//************************INIT GENERAL.
	public void init(GUIAttackStationDialog GUIAttackStationDialog){
		_GUIAttackStationDialog = GUIAttackStationDialog;
        // These paths must match the prefab hierarchy. Transform.Find returns null for a missing
        // child, and the GetComponent call on it then throws.
        _bottleManaFill = transform.Find("ManaProduction/Bottle/BottleManaFill").GetComponent<Image>();
		_bottleManaAmount = transform.Find("ManaProduction/Bottle/AmountMana").GetComponent<TextMeshProUGUI>();
		_prod = transform.Find("ManaProduction/Production");
		_prodAmount = transform.Find("ManaProduction/Production/Amount").GetComponent<TextMeshProUGUI>();
		_prodTime = transform.Find("ManaProduction/Production/Bar/Time").GetComponent<TextMeshProUGUI>();
		_prodBar = transform.Find ("ManaProduction/Production/Bar/Bar").GetComponent<Image>();
		_totalTime = transform.Find("ManaProduction/Production/TotalTime").GetComponent<TextMeshProUGUI>();
        _finishNowCost = transform.Find("ManaProduction/Production/FinishNowButton/Cost").GetComponent<TextMeshProUGUI>();

		_elements = new List<GUISpellElemnt> ();

        _enableInfo = true;

        _spellsSelection = transform.Find("SpellEquip").GetComponent<GUISpellSelection>();
        _spellsSelection.init(this);
    }

	public void clearSpellElements(){
		foreach (GUISpellElemnt element in _elements) {
			// DestroyImmediate removes the objects right away, so the hierarchy and the cleared
			// list agree within the same frame.
			DestroyImmediate (element.gameObject);
		}
		_elements.Clear ();
	}

	//********************** UPDATES


	public void updateData(){
        // Cached for checks, the production text and Update.
        _resourceManager = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager();
		SpellHouse spellHouse = SingletonMono<BattleMap>.Instance.getBuildingByType<SpellHouse> (TID.TID_BUILDING_SPELL_HOUSE);
        _spellsSelection.updateData(spellHouse);
        if (Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager() != null)
        {
            // hide removes this listener, so each updateData is meant to be paired with a hide.
            Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().addListener(EResource.MANA, changeInMana);
            int currMana = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getCurrentValue(EResource.MANA);
            int maxMana = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getMaxValue(EResource.MANA);
            // Draws the bottle immediately instead of waiting for the next change in mana.
            changeInMana(currMana, maxMana);
        }
		addListeners ();

		//Enable elements and start if necesary.
		if(!isActiveAndEnabled){
			gameObject.SetActive (true);
		}
		this._spellHouse = spellHouse;
		string resource = _spellHouse.buildingModel.ManaResource;
		// Enum.Parse throws ArgumentException when the upper-cased name matches no EResource
		// member.
		_resource = (EResource)Enum.Parse(typeof(EResource), resource.ToUpper());
		checks ();
	}

	public void checks(){
		checkManaStatus ();
		checkProducting ();
	}

	public void checkManaStatus(){
		bool full = _resourceManager.isFull (EResource.MANA);
		// Mana counts as full when no spell is unlocked, so no production is shown then.
		full = full || !Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo().hasAnySpellUnlock();
		if (full) {
			fullMana ();
		} else {
			updateMana ();
		}
	}

	//CHECK PRODUCTION
	public void checkProducting(){
		checkCapacity();
		bool full = _resourceManager.isFull (EResource.MANA);
		full = full || !Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo().hasAnySpellUnlock();
		if (full) {
			_prod.gameObject.SetActive (false);
			_producing = false;
		} else {
			_producing = true;
			_prod.gameObject.SetActive (true);
			createProduction ();
		}
	}

	private void createProduction(){
		checkTimeAndBar ();
		checkTotalTimeAndCost ();
		checkCapacity ();
	}

	//CHECK MANA
	private void fullMana(){
	}

	private void updateMana(){
		int remainingLevelMana = _spellHouse.getRemainingMana();
		if(remainingLevelMana > 0){
			if (remainingLevelMana * _spellHouse.buildingModel.ManaTrainingCost <=
			    Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getCurrentValue(_resource)) {
			} else {
			}
		}else{
		}
	}

    public void pauseProduction(bool isPause){
        
    }
   
    //********************CONTROLLER
    private void addListeners(){
        removeListeners();
    }

    private void removeListeners()
    {
    }

  
    public void hide(){
        clearSpellElements();
        if (Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager() != null)
        {
            Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().removeListener(EResource.MANA, changeInMana);
        }
    }


   


	private void checkTimeAndBar(){
		//Update amount and progress bar
		_prodAmount.text = "x"+(_resourceManager.getMaxValue(EResource.MANA) - _resourceManager.getCurrentValue(EResource.MANA));
		float totalTime = _spellHouse.buildingModel.ManaTrainingTime;
		float remainingTime = (float)_spellHouse.getTimePlanner ().remainingTotalTimeSec;
		_prodTime.text = TimeUtils.getTimeString (remainingTime);
		// The bar shows elapsed time for the unit in progress: a training time of 60 with 15
		// seconds left gives a fill of 0.75.
		_prodBar.fillAmount = (1 - (remainingTime/totalTime));


	}

	private void checkTotalTimeAndCost(){
		//Total time calculus.
		float totalTime = (_resourceManager.getMaxValue(EResource.MANA) - _resourceManager.getCurrentValue(EResource.MANA) - 1) * //The remaining one we calculate it individually
			_spellHouse.buildingModel.ManaTrainingTime + (float)_spellHouse.getTimePlanner ().remainingTotalTimeSec;
		_gemsToFinish = (ObscuredInt)Singleton<DataPersistent>.Instance.getMainPlayer ().getResourceManager ().gemsForTime (totalTime);
		_totalTime.text = TimeUtils.getTimeString (totalTime);
		_finishNowCost.text = _gemsToFinish.ToString();

	}

	private void checkCapacity(){
	}


	void Update () {
        
		// Re-evaluates fullness every frame, so the refresh stops as soon as mana fills even
		// before checks runs again.
		if (_producing && !_resourceManager.isFull(EResource.MANA)) {
			checkTimeAndBar ();
			checkTotalTimeAndCost ();
			checkCapacity ();
		}
	}


	//CONTROLLER

	public void clickInInfo(ICommonModel model){
		if(SingletonMono<GUIManager>.Instance != null){
			SingletonMono<GUIManager>.Instance.openDialog(GUIManager.EDialogs.InfoDataDialog,model);
		}
	}

    /// <summary>
    /// Ignored while enableInfoButton has switched info off.
    /// </summary>
    public void clickInInfo(GUIAttackStationItem spellInfo){ 
        if(!_enableInfo)
            return;
        clickInInfo(spellInfo.getModel());
    }

	/// <summary>
	/// Sends a BuyResources command with the given object and arguments; delay and cmd are not
	/// used.
	/// </summary>
	private void callBackTest(float delay, Prot2D.Game.CMD cmd, object ob, params string[] args){
		Client.sendCmd (CMD.BuyResources, ob, args);
	}

	public void clickInFinish(){
		if (SingletonMono<GUIManager>.Instance != null) {
			// Production is finished only when the gems were actually spent. checks runs in both
			// cases to refresh the panel.
			if(SingletonMono<GUIManager>.Instance.spendGems((int)_gemsToFinish)){
                _spellHouse.finishNowProduction((int)_gemsToFinish);
			}
			checks ();
		}

	}
  
	void OnDestroy(){
		// Listener cleanup is skipped while the application is reloading or quitting.
		if (GameApplication.reLoading || GameApplication.quitting)
			return;
		removeListeners ();
	}

    public void enableInfoButton(bool setEnable){
        _enableInfo = setEnable;
    }

    public bool isDragging(){
        return _spellsSelection.isDragging();
    }
    
    public void changeInMana(int currentMana, int maxMana)
    {
        _bottleManaAmount.text = currentMana + "/" + maxMana;
        // Example: 3 of 10 mana reads "3/10" with a fill of 0.3.
        _bottleManaFill.fillAmount = currentMana / (float)maxMana;
    }

    public GUIAttackStationDialog getGUIAttackStationDialog()
    {
        return _GUIAttackStationDialog;
    }

}
