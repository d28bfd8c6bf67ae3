/*
 * Runs the barrack's training-queue panel. It finds its UI pieces under a parent transform and
 * subscribes to production-manager, population and barrack-capacity events. Whenever this
 * building's production changes, it builds or updates one item per queued unit group. Items whose
 * housing space no longer fits the free population are greyed, and the group where space runs out
 * is split into a fitting item and a grey remainder. A per-frame update call refreshes the
 * progress bar, total time and gem cost. Hold-to-train clicks on unit buttons add units one by one
 * and send them to the barrack as one train command when the hold ends. init must run before
 * updateData, which binds the barrack and its listeners.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using EvtaDor.Production;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

[System.Serializable]
public class GUITrainTabBarrackProduction {
	/// <summary>
	/// Last delta passed to update; only the local countdown in checkTimeAndBar uses it, when
	/// values are not read from the production each call.
	/// </summary>
	private float                                 _deltaTime;
	private GUITrainTab                           _guiTrainTab;
	private GUITrainTabBarrackProductionItem      _prefabElemnt;

	/// <summary>
	/// Resource used by every housing check in this class; set in init.
	/// </summary>
	private EResource                             _poblationResource;

	/// <summary>
	/// Null until the first updateData, which uses that null to decide whether old listeners and
	/// items must be removed first.
	/// </summary>
	private AttackStationBarrack                  _barrack;
	
	private UnitProductionManager                 _prodMan;
	
	private ScrollRect                            _prodScroll;
	private UIList                                _prodList;
	/// <summary>
	/// Items in display order; index 0 is the front group, which handleOnProduceAUnit decrements as
	/// units finish.
	/// </summary>
	private List<GUITrainTabBarrackProductionItem>_productonList;
			
	private Transform                             _finishElements;
	private TextMeshProUGUI                       _remainingTotalTime;
	private TextMeshProUGUI                       _costToFinish;
	
	private Transform                             _pauseProductionText;
	private TextMeshProUGUI                       _trainingQueueCapacityText;
	private GameObject                            _armyFullTrained;
	private GameObject                            _noProduction;
	private GameObject                            _production;
	
	private Transform                             _barTransform;
	private Image                                 _bar;
	private TextMeshProUGUI                       _remainingTime;
	/// <summary>
	/// When true, time and bar values are read from the production on each call; when false, the
	/// local countdown in _timeStamp and _totalCurUnit is used instead.
	/// </summary>
	private bool                                  _readingAllFrames = true;
	/// <summary>
	/// True while production is on for this building; update does no per-frame work while it is
	/// false.
	/// </summary>
	private bool                                  _producing;
	
	private ObscuredFloat                         _timeStamp;
	private ObscuredFloat                         _totalCurUnit;
	
	private UnitProduction                        _curProd;
	/// <summary>
	/// Set by checkTotalTimeAndCost and spent by the finish-now clicks.
	/// </summary>
	private ObscuredInt                           _gemsToFinish;
	/// <summary>
	/// Set by checkFinishNow; decides whether a finish-now click takes the plain path or
	/// clickInFinishNowWithFull.
	/// </summary>
	private bool                                  _canFinishNow;
	
	#region Holding Section
	/// <summary>
	/// Unit type of the current hold; while it is set, clicks on any other unit type are ignored.
	/// </summary>
	private ICommonModel	 _lastUnitModel;
	private TID 		 	 _lastTimeTID;
	private float          	 _lastTimeShowMessage;
	/// <summary>
	/// Error messages for the same TID repeat at most once per this many seconds; a different TID
	/// shows at once.
	/// </summary>
	private float          	 _timeIntervalErrorMessage = 0.5f;
	private List<ICommonModel> _unitsToRemove;
	
	private ObscuredInt		 _remainingRes;
	private ObscuredInt		 _gems;
	
	private GUIHoldElement	 _holdingElement;
	/// <summary>
	/// Units added during the current hold; finishHold sends them as one command and resets the
	/// count.
	/// </summary>
	private int		 		 _holdingNumberUnits = 0;
	#endregion
	
	/// <summary>
	/// Offset from the front queue item to the progress bar, applied by updateBarPosition.
	/// </summary>
	private Vector3              _barPositionOffset;
	
	/// <summary>
	/// While true, finishHold keeps _lastUnitModel instead of clearing it.
	/// </summary>
	private bool                 _isShowingConfirmationDialog;
	
	/// <summary>
	/// Caches every UI reference by path under productionParent; if a child is renamed, Find
	/// returns null and the following GetComponent throws.
	/// </summary>
	public void init(GUITrainTab guiTrainTab, GUITrainTabBarrackProductionItem _prefab, Transform productionParent, TID typeProduction) {
		_poblationResource = EResource.POBLATION;
		
		_guiTrainTab = guiTrainTab;
		_prefabElemnt = _prefab;
		
		_prodMan = SingletonMono<UnitProductionManager>.Instance;
		_productonList = new List<GUITrainTabBarrackProductionItem>();
		
		_prodScroll = productionParent.Find("Production/Left/Scroll").GetComponent<ScrollRect>();
		_prodList = productionParent.Find("Production/Left/Scroll/List").GetComponent<UIList>();
		_pauseProductionText = productionParent.Find("Production/Left/PauseProductionText");
		
		_finishElements = productionParent.Find("Production/ProductionElements");
		_remainingTotalTime = productionParent.Find("Production/ProductionElements/TotalTimeText").GetComponent<TextMeshProUGUI>();
		_costToFinish = productionParent.Find("Production/ProductionElements/FinishNowButton/Text").GetComponent<TextMeshProUGUI>();
		
		_trainingQueueCapacityText = productionParent.Find("Production/TrainingQueueCapacityText").GetComponent<TextMeshProUGUI>();
		_armyFullTrained = productionParent.Find("Production/ArmyFullyTrained").gameObject;
		_noProduction = productionParent.Find("NoProduction").gameObject;
		_production = productionParent.Find("Production").gameObject;
		
		_barTransform = productionParent.Find("Production/ProductionElements/Mask/Bar").transform;
		_bar = productionParent.Find("Production/ProductionElements/Mask/Bar/bar").GetComponent<Image>();
		_remainingTime = productionParent.Find("Production/ProductionElements/Mask/Bar/TimeText").GetComponent<TextMeshProUGUI>();
		
		// Scaling by lossyScale keeps the offset in world units under canvas scaling; for example
		// a lossyScale of 0.01 gives (-1.1, -0.6, 0).
		float xScale = -110.0f;
		float yScale = -60.0f;
		//getting the difference between the panel center and the bar scale when it's over tile 0, thus getting the offset.
		_barPositionOffset = new Vector3(xScale * _barTransform.lossyScale.x, yScale * _barTransform.lossyScale.y, 0.0f);
	}

	/// <summary>
	/// Rebinds to the barrack of the entity the dialog currently shows. The old barrack's listeners
	/// and items are removed first, because they belong to the previous building. Then new
	/// listeners are attached and the queue view is rebuilt. Clearing _lastUnitModel drops any hold
	/// in progress.
	/// </summary>
	public void updateData() {
		_lastUnitModel = null;
		if (_barrack != null) {
			removeListener();
			clearProduction();
		}
		// The as-cast gives null when the entity is not an AttackStation, and the chained call
		// then throws.
		_barrack = (Singleton<EntityManager>.Instance.getEntityFromID(_guiTrainTab.getAttackStationDialog().getEntity().getID()) as AttackStation).getAttackStationUnitBarrack();
		addListeners();
		checkProducting();
		
		checkCapacity();
	}

	/// <summary>
	/// Switches between the NoProduction and Production panels according to the manager's state for
	/// this building. Items are cleared when production is off and built or refreshed when it is
	/// on. The army-full flag is hidden first; checkFinishNowButton may show it again at the end of
	/// createProduction.
	/// </summary>
	public void checkProducting() {
		_armyFullTrained.gameObject.SetActive(false);
		checkCapacity();

		if (!_prodMan.isProductionOn(_guiTrainTab.getAttackStationDialog().getEntity().getID())) {
			_production.gameObject.SetActive(false);
			_noProduction.gameObject.SetActive(true);
			_producing = false;
			clearProduction();
		} else {
			_producing = true;
			_production.gameObject.SetActive(true);
			_noProduction.gameObject.SetActive(false);
			createProduction();
		}
	}

	/// <summary>
	/// Items are detached before Destroy because Destroy only takes effect at the end of the frame;
	/// detaching keeps stale items out of the list layout and out of the childCount that
	/// updateBarPosition reads.
	/// </summary>
	private void clearProduction() {
		for (int i = _productonList.Count - 1; i >= 0; i--) {
			_productonList[i].transform.SetParent(null);
			GameObject.Destroy(_productonList[i].gameObject);
		}
		_productonList.Clear();
	}


	/// <summary>
	/// Refreshes amounts in place when the item count matches the number of queued groups, and
	/// otherwise destroys and rebuilds every item. It then refreshes the timer, cost and capacity,
	/// lays out the list again, and turns off horizontal scrolling when the list is narrower than
	/// the scroll view.
	/// </summary>
	private void createProduction() {
		_finishElements.gameObject.SetActive(true);
		_pauseProductionText.gameObject.SetActive(false);

		//Get the data production from the manager
		_curProd = (UnitProduction)_prodMan.getProduction(_guiTrainTab.getAttackStationDialog().getEntity().getID());
		List<UnitProfiles.UnitPrototypeData> unitProductionList = _curProd.getUnitPrototypes();
		
		// Equal counts are taken to mean the same groups. A split group produces two items from
		// one entry, so the counts differ and the list is rebuilt.
		bool update = _productonList.Count == unitProductionList.Count;
		
		if (!update) {
			removeProductionList();
		}
		
		if (update) {
			updateList(unitProductionList);
		} else {
			createProductionList(unitProductionList);
		}
		
		if (!_readingAllFrames) {
			if (_curProd.getTimePrototypes().Count > 0) {
				// Seeds the local countdown from the group in progress.
				_timeStamp = _curProd.getTimeProtoypeInProgress().remainingSecGroup;
				_totalCurUnit = _curProd.getTimeProtoypeInProgress().totalSecPerUnit;
			}
			
		} else if (_curProd.getTimePrototypes().Count > 0) {
			//Bar is updated in update function, exclusive for this time system
			checkTimeAndBar();
			checkTotalTimeAndCost();
			checkCapacity();
		}
		
		_prodList.Reposition(false);
		_prodList.resize();
		
		// A list narrower than the viewport needs no scrolling, but if the view is still moving,
		// disabling waits in a coroutine until the velocity reaches zero.
		if (_prodScroll.GetComponent<RectTransform>().sizeDelta.x > _prodList.GetComponent<RectTransform>().sizeDelta.x) {
			if (_prodScroll.velocity.x == 0) {
				_prodScroll.horizontal = false;
			} else {
				_guiTrainTab.StartCoroutine(blockScrollWhenStop());
			}
		} else {
			_prodScroll.horizontal = true;
		}
		checkFinishNowButton();
	}
	
	/// <summary>
	/// Polls once per frame on the GUITrainTab's coroutine runner, then compares the widths again
	/// because they may have changed while waiting.
	/// </summary>
	IEnumerator blockScrollWhenStop() {
		while(_prodScroll.velocity.x != 0) {
			yield return 0;
		}
		if (_prodScroll.GetComponent<RectTransform>().sizeDelta.x > _prodList.GetComponent<RectTransform>().sizeDelta.x) {
			_prodScroll.horizontal = false;
		} else {
			_prodScroll.horizontal = true;
		}
	}

	/// <summary>
	/// Walks the queued groups, adding up their housing space. While the running total fits, each
	/// group gets a white item. The first group that does not fit is split into a white part for
	/// the units that still fit and a grey remainder, and every later group is grey. For example,
	/// with max 20, current 10 and 4 already counted: currentLeft is 6, and a housing space of 3
	/// gives canFit 2, so a count of 5 becomes a white x2 item and a grey x3 item.
	/// </summary>
	private void createProductionList(List<UnitProfiles.UnitPrototypeData> units) {
		GUITrainTabBarrackProductionItem item;
		UnitModel model;
		int poblationLeft = 0;
		bool fitInGroup = true;
		EResource eRes = EResource.POBLATION;
		for (int i = 0; i < units.Count; i++) {
			model = BaseModel<UnitModel>.getByTID(units[i].tid, units[i].level);
			if (fitInGroup) {
				if (Singleton<Requirements>.Instance.haveEnoughEmptyResource(eRes, model.getHousingSpace() * units[i].count + poblationLeft)) {
					poblationLeft += (model.getHousingSpace() * units[i].count);
				} else {
					int currentPoblation = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getCurrentValue(eRes);
					int maxPoblation = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getMaxValue(eRes);
					int currentLeft = maxPoblation - currentPoblation - poblationLeft;
					
					// Integer division rounds down, so a unit that only partly fits is never
					// counted as fitting.
					int canFit = currentLeft / model.getHousingSpace();
					if (canFit > 0) {
						item = generateElement(BaseModel<UnitModel>.getByTID(units[i].tid, units[i].level), _prodList.transform, this, i, true);
						item.updateData(canFit);
						_productonList.Add(item);
					}
					// The grey part is created even when canFit is 0; both parts share index i, so
					// removing from either maps to the same queue entry.
					item = generateElement(BaseModel<UnitModel>.getByTID(units[i].tid, units[i].level), _prodList.transform, this, i, false);
					item.updateData(units[i].count - canFit);
					_productonList.Add(item);
					fitInGroup = false;
					// continue skips the normal add at the end of the loop; fitInGroup set to
					// false makes every later group grey.
					continue;
				}
			}
			item = generateElement(BaseModel<UnitModel>.getByTID(units[i].tid, units[i].level), _prodList.transform, this, i, fitInGroup);
			item.updateData(units[i].count);
			_productonList.Add(item);
		}
	}
	
	/// <summary>
	/// Updates amounts in place while the running housing total fits. At the first group that no
	/// longer fits, it clears all items and calls createProduction. The list is then empty while
	/// the queue is not, so createProduction takes the rebuild path that splits and greys groups.
	/// </summary>
	private void updateList(List<UnitProfiles.UnitPrototypeData> units) {
		UnitModel model;
		int housingSpaceNeeded;
		int acumulateHousingSpace = 0;
		for (int i = 0; i < units.Count; i++) {
			model = BaseModel<UnitModel>.getByTID(units[i].tid, units[i].level);
			housingSpaceNeeded = model.getHousingSpace() * units[i].count;
			
			if (Singleton<Requirements>.Instance.haveEnoughEmptyResource(_poblationResource, housingSpaceNeeded + acumulateHousingSpace)) {
				// Assumes item i matches group i, which holds while no group has been split.
				_productonList[i].setAmount(units[i].count);
			} else {
				removeProductionList();
				createProduction();
				return;
			}
			
			acumulateHousingSpace += housingSpaceNeeded;
		}
	}
	
	/// <summary>
	/// Same teardown as clearProduction, but removes entries one at a time.
	/// </summary>
	private void removeProductionList() {
		for (int i = _productonList.Count - 1; i >= 0; i--) {
			_productonList[i].transform.SetParent(null);
			GameObject.Destroy(_productonList[i].gameObject);
			_productonList.RemoveAt(i);
		}
	}

	/// <summary>
	/// When production is on and the first queued unit's housing space does not fit, shows the
	/// army-full state while leaving _producing unchanged. Index 0 requires at least one queued
	/// group while production is on.
	/// </summary>
	private void checkFinishNowButton() {
		if (_prodMan.isProductionOn(_guiTrainTab.getAttackStationDialog().getEntity().getID())) {
			_curProd = _prodMan.getProduction(_guiTrainTab.getAttackStationDialog().getEntity().getID()) as UnitProduction;
			UnitProfiles.UnitPrototypeData unit = _curProd.getUnitPrototypes()[0];

			int housingSpace = BaseModel<UnitModel>.getByTID(unit.tid, unit.level).HousingSpace;
			if (!Singleton<Requirements>.Instance.haveEnoughEmptyResource(_poblationResource, housingSpace)) {
				pauseProduction(true, false);
			}
		}
	}

	/// <summary>
	/// isPause shows ArmyFullyTrained and hides the finish elements unless the pause text is
	/// visible. stopProducing decides whether _producing changes; passing false keeps the per-frame
	/// updates running.
	/// </summary>
	public void pauseProduction(bool isPause, bool stopProducing = true){
		//If is producing, change the finish elements state
		if (isPause) {
			//Verify if the armyTrain is not on, because if is on and this method is called, it turn off the elements, and that is not what we want. We can't let
			//The troop train stops and show the elements when we dont have space in base
			if(!_pauseProductionText.gameObject.activeSelf){
				_finishElements.gameObject.SetActive(false);
			}
			_producing = stopProducing ? false: _producing;
			
		} else {
			_producing = stopProducing ? true: _producing;
		}
		
		//Change pause text state
		_armyFullTrained.gameObject.SetActive(isPause);
	}
	
	#region Listeners
	/// <summary>
	/// Removing first stops repeated calls from subscribing twice, since -= with a handler that is
	/// not subscribed does nothing.
	/// </summary>
	private void addListeners() {
		removeListener();
		_prodMan.OnProductionStart                += handleOnProductionStart;
		_prodMan.OnProductionFinish               += handleOnProductionFinish;
		_prodMan.OnUnitPrototypeInProgressChanged += handleOnUnitPrototypeInProgressChanged;
		_prodMan.OnProduceAUnit                   += handleOnProduceAUnit;
		_prodMan.OnProductionChanged              += handleOnProductionChanged;
		_prodMan.OnProductionPaused               += handleOnProductionPaused;
		Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().addListener(_poblationResource, handleOnChangePoblation);
		
		_barrack.OnCapacityChange                 += checkCapacity;
	}
	
	/// <summary>
	/// Requires _barrack to be set; updateData calls it only after a barrack has been bound.
	/// </summary>
	public void removeListener() {
		_prodMan.OnProductionStart                -= handleOnProductionStart;
		_prodMan.OnProductionFinish               -= handleOnProductionFinish;
		_prodMan.OnUnitPrototypeInProgressChanged -= handleOnUnitPrototypeInProgressChanged;
		_prodMan.OnProduceAUnit                   -= handleOnProduceAUnit;
		_prodMan.OnProductionChanged              -= handleOnProductionChanged;
		_prodMan.OnProductionPaused               -= handleOnProductionPaused;
		Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().removeListener(_poblationResource, handleOnChangePoblation);
		
		_barrack.OnCapacityChange                 -= checkCapacity;
	}

	/// <summary>
	/// Like every production handler here, it refreshes capacity for any building but acts further
	/// only when the ID matches the shown entity.
	/// </summary>
	public void handleOnProductionPaused(int buildingID, EvtaDor.Production.Production production) {
		checkCapacity();
		if(buildingID == _guiTrainTab.getAttackStationDialog().getEntity().getID()){
			pauseProduction(_curProd.isPaused());
		}
	}

	public void handleOnProductionChanged(int buildingID, EvtaDor.Production.Production production) {
		checkCapacity();
		if (buildingID == _guiTrainTab.getAttackStationDialog().getEntity().getID()) {
			checkProducting();
		}
	}

	/// <summary>
	/// Decrements the front item when the produced unit's TID matches it. An empty list or a front
	/// item already at zero triggers a full refresh. A different TID only refreshes capacity.
	/// </summary>
	public void handleOnProduceAUnit(int buildingID, TID tid, int level, int unitID) {
		checkCapacity();
		if (buildingID == _guiTrainTab.getAttackStationDialog().getEntity().getID()) {
			if (_productonList.Count > 0) {
				if (_productonList[0].getTID() == tid) {
					if (_productonList[0].getAmount() > 0) {
						checkFinishNowButton();
						_productonList[0].modifyAmount(-1);
						//If the amount for the first list is <= 0, then restart the list
						if (_productonList[0].getAmount() <= 0) {
							// Rebuilds so the next group becomes the front item.
							removeProductionList(); 
							checkProducting();
						} else if (!_readingAllFrames) {
							// Restarts the local countdown for the next unit of the same group.
							_timeStamp = _curProd.getTimeProtoypeInProgress().remainingSecPerUnit;
						}
					} else {
						checkProducting();
					}

				}
			} else {
				checkProducting();
			}
		}
	}

	public void handleOnUnitPrototypeInProgressChanged(int typeProduction, EvtaDor.Production.Production production) {
		checkCapacity();
		if (typeProduction == _guiTrainTab.getAttackStationDialog().getEntity().getID()) {
			checkProducting();
		}
	}

	public void handleOnProductionFinish(int typeProduction, EvtaDor.Production.Production production) {
		checkCapacity();
		if (typeProduction == _guiTrainTab.getAttackStationDialog().getEntity().getID()) {
			checkProducting();
		}
	}

	public void handleOnProductionStart(int typeProduction, EvtaDor.Production.Production production) {
		checkCapacity();
		if (typeProduction == _guiTrainTab.getAttackStationDialog().getEntity().getID()) {
			checkProducting();
		}
	}

	/// <summary>
	/// A full population shows the army-full state but keeps _producing, so the timer keeps
	/// updating.
	/// </summary>
	public void handleOnChangePoblation(int current, int max) {
		checkCapacity();
		if (current >= max) {
			pauseProduction(true, false);
		}
	}
	#endregion

	#region Actions
	/// <summary>
	/// localScale is reset because SetParent keeps the world transform by default, which would
	/// otherwise carry the parent's scale into the item.
	/// </summary>
	private GUITrainTabBarrackProductionItem generateElement(UnitModel info, Transform parent, GUITrainTabBarrackProduction barrackProduction, int index, bool fitInPopulation) {
		GUITrainTabBarrackProductionItem element = GameObject.Instantiate<GUITrainTabBarrackProductionItem>(_prefabElemnt);
		element.transform.SetParent(parent);
		element.transform.localScale = Vector3.one;
		element.init(barrackProduction, info, index, fitInPopulation);
		return element;
	}
	
	/// <summary>
	/// Fill is 1 minus remaining over total; for example 30 of 120 seconds left gives 0.75. In
	/// countdown mode, each call subtracts _deltaTime from _timeStamp and clamps only the displayed
	/// value at zero.
	/// </summary>
	private void checkTimeAndBar() {
		float timeRemaining;
		float totalTimeRemaining;
		if (_readingAllFrames) {
			timeRemaining = _curProd.getTimeProtoypeInProgress().remainingSecPerUnit;
			// The int cast truncates the total to whole seconds.
			totalTimeRemaining = (int)_curProd.getTimeProtoypeInProgress().totalSecPerUnit;
		} else {	
			timeRemaining = Mathf.Max((_timeStamp = _timeStamp - _deltaTime), 0.0f);
			totalTimeRemaining =  _totalCurUnit;
		}
		_remainingTime.text = TimeUtils.getTimeString(timeRemaining, false);
		_bar.fillAmount = 1.0f - (timeRemaining / totalTimeRemaining);
	}
	
	/// <summary>
	/// Follows the first child of the list, which is the front group item; does nothing when the
	/// list has no children.
	/// </summary>
	public void updateBarPosition() {
		if(_prodList.transform.childCount > 0){
			_barTransform.transform.position = _prodList.transform.GetChild(0).transform.position + _barPositionOffset;
		}
	}

	/// <summary>
	/// Adds up training time unit by unit, only for units whose housing space still fits the free
	/// population. The first unit uses the in-progress remaining seconds and later ones use full
	/// per-unit seconds, and the sum stops at the first unit that does not fit. For example, with
	/// 10 free, housing 4, a count of 3, 5 s remaining and 20 s per unit: the first unit leaves 6
	/// free (5 s), the second leaves 2 (+20 s), the third would leave -2, giving 25 s. The total is
	/// then turned into a gem cost.
	/// </summary>
	private void checkTotalTimeAndCost() {
		//Get the remaining time
		IList<TimePrototypeHelper.TimePrototype> tmpP = _curProd.getTimePrototypes();
		bool first = true;
		//Get the modelsLeft in the queue
		List<UnitProfiles.UnitPrototypeData> toProduceInQueue = _curProd.getUnitPrototypes();

		//Get the space left in the base
		ResourceManager rm = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager();
		int poblationLeft = rm.getMaxValue(_poblationResource) - rm.getCurrentValue(_poblationResource);

		//GetModel for the first unit, has different time than the rest
		UnitModel um;
		float totalTime = 0;
		bool stop = false;
		first = true;
		for (int i = 0; i < toProduceInQueue.Count && !stop; i++) {
			um = BaseModel<UnitModel>.getByTID(toProduceInQueue[i].tid, toProduceInQueue[i].level);
			//Loop because each unit can have more than one produced
			for (int c = 0; c < toProduceInQueue[i].count && !stop; c++) {
				poblationLeft -= um.HousingSpace;
				if (poblationLeft >= 0) {
					//If is the first one, we need to take account of the remainingTime of the first unit.
					if(first){
						totalTime = totalTime + (float)tmpP[0].remainingSecPerUnit;
						first = false;
					} else {
						totalTime = totalTime + (int)tmpP[i].totalSecPerUnit;
					}
				} else {
					stop = true;
				}
			}
		}

		_remainingTotalTime.text = TimeUtils.getTimeString(totalTime, false);
		float remainingTime = totalTime;

		_gemsToFinish = (ObscuredInt)Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().gemsForTime(remainingTime);
		// The counter is read from local save; int.Parse throws if the stored string is not a
		// number.
		int amountOfTimes = int.Parse(Singleton<SaveSys>.Instance.getString("TIMES_FREE_FINISH_NOW_IN_BARRACK", "0", SaveSys.Mode.Local));
		int freeTimes = 0;
		if (amountOfTimes < freeTimes) {
			_costToFinish.text = TextModel.findByNameAndReplaceLbs(TID.TID_WORD_FREE) + "\n(" + (freeTimes - amountOfTimes) + ")";
		} else {
			_costToFinish.text = string.Empty + _gemsToFinish;
		}
	}

	//Check the capacity storage in the push list (before, now "the list of one element", then use this function here to realize 
	//If there is space in the storage of that model)
	public void checkCapacity() {
		// The barrack recomputes its capacity before the current/max text is built, and
		// _canFinishNow is refreshed at the end.
		_barrack.checkCapacity();
		
		TID textKey = TID.TID_TEXT_UNIT_CAPACITY;
		string text = TextModel.findByNameAndReplaceLbs(textKey);

		_trainingQueueCapacityText.text = text + " " + _barrack.getCapacity().getCapacity() + "/" + _barrack.getCapacity().getMaxCapacity();
		checkFinishNow();
	}
	
	/// <summary>
	/// _canFinishNow becomes true only when the queue's housing space fits the free population; it
	/// stays unchanged when there is no production.
	/// </summary>
	public void checkFinishNow() {
		UnitProduction barrackProduction = SingletonMono<UnitProductionManager>.Instance.getProduction(_guiTrainTab.getAttackStationDialog().getEntity().getID()) as UnitProduction;
		if (barrackProduction != null) {
			if (!Singleton<Requirements>.Instance.haveEnoughEmptyResource(_poblationResource, barrackProduction.getUnitProfiles().getHousingSpace())) {
				_canFinishNow = false;
			} else {
				_canFinishNow = true;
			}
		}
	}
	#endregion

	//To pass deltatime from Update to the another functions
	public void update(float deltaTime) {
		
		// A paused production switches to the paused view and clears _producing, so per-frame work
		// stops until a resume sets it again.
		_deltaTime = deltaTime;
		if(_producing){
			if(!_curProd.isPaused()){
				if (_curProd.getTimePrototypes().Count > 0) {
					checkTimeAndBar();
					checkTotalTimeAndCost();
				}
			} else {
				pauseProduction(true, true);
			}
		}
	}

	//Attach this to the btn FinishNow functionality
	public void clickInFinishNow() {
		// The free-finish counter goes up on each click, before and whatever the outcome of the
		// gem spend. A failed spend hides all dialogs.
		if (SingletonMono<GUIManager>.Instance != null) {
			int amountOfTimes = int.Parse(Singleton<SaveSys>.Instance.getString("TIMES_FREE_FINISH_NOW_IN_BARRACK", "0", SaveSys.Mode.Local));
			Singleton<SaveSys>.Instance.setString("TIMES_FREE_FINISH_NOW_IN_BARRACK", (amountOfTimes + 1).ToString());
			
			if (_canFinishNow) {
				if (SingletonMono<GUIManager>.Instance.spendGems(_gemsToFinish)) {
					clickInFinishNow((int)_gemsToFinish);
				} else {
					SingletonMono<GUIManager>.Instance.hideAllDialogs(false);
				}
				
			} else {
				clickInFinishNowWithFull();
			}
		}
	}
	
	public void hide(){
	}

	#region Holding Functions
	private void cancelConfirmationDialog() {
		_isShowingConfirmationDialog = false;
		_lastUnitModel = null;
	}
	
	/// <summary>
	/// The first click fixes the unit type for the hold. Each click then adds a unit if barrack
	/// housing and resources allow, and locates the element being held. A full barrack shows a
	/// throttled message and ends the hold, which sends the units added so far. A blocked unit
	/// shows the lock message with its usage level.
	/// </summary>
	public void clickInUnit(GUIAttackStationItem item) {
		if (_lastUnitModel == null) {
			_lastUnitModel = item.getModel();
		} else if (_lastUnitModel.getTID() != item.getModel().getTID()) {
			return;
		}

		if(!item.isBlock()){
			if (_barrack.canAddToProductionByHousing(this._lastUnitModel.getHousingSpace())) {
				if (item.haveEnoughResource()) {
					createUnit();
					setElementHolding();
				}
			} else {
				// && binds tighter than ||, so the message shows at once for a new TID, or for the
				// same TID after the interval.
				if(Time.realtimeSinceStartup - _lastTimeShowMessage > _timeIntervalErrorMessage && _lastTimeTID == item.getModel().getTID()
				   ||
				   _lastTimeTID != item.getModel().getTID()){
					_lastTimeShowMessage = Time.realtimeSinceStartup;
					_lastTimeTID = item.getModel().getTID();
					string text = TextModel.findByNameAndReplaceLbs(TID.TID_MSG_BARRACK_CAPACITY_FULL);
					BothGUIManager.Instance.showMessage(text, Color.red);
				}
				finishHold();
			}
		} else {
			if (Time.realtimeSinceStartup - _lastTimeShowMessage > _timeIntervalErrorMessage 
			    && _lastTimeTID == item.getModel().getTID()
			    ||
			    _lastTimeTID != item.getModel().getTID()) {
				_lastTimeShowMessage = Time.realtimeSinceStartup;
				_lastTimeTID = item.getModel().getTID();
				BothGUIManager.Instance.showMessage(TID.TID_TEXT_ATTACK_STATION_TRAIN_LOCK_UNIT, Color.red, "<level>", item.getModel().getUsageLevel().ToString());
			}
		}
	}
	
	/// <summary>
	/// Checks capacity again because it runs on every hold click; the hold count goes up only when
	/// a unit was actually added.
	/// </summary>
	private void createUnit() {
		if (_barrack.canAddToProductionByHousing(this._lastUnitModel.getHousingSpace())) {
			_barrack.addUnitToProduction(this._lastUnitModel);
			_guiTrainTab.checkAllCost();
			_holdingNumberUnits++;
		} else {
			finishHold();
		}
	}
	
	public void clickInFinishNowWithFull() {
		spendGemsTrainPosibleAndRemoveNoPosibleUnits();
	}
	
	/// <summary>
	/// On a successful spend, scrolls to the end and removes all items before sending the finish
	/// command.
	/// </summary>
	private void spendGemsTrainPosibleAndRemoveNoPosibleUnits() {
		if (SingletonMono<GUIManager>.Instance.spendGems(_gemsToFinish)) {
			_prodScroll.horizontalNormalizedPosition = 1;
			removeProductionList();
			clickInFinishNow((int)_gemsToFinish);
		} else {
			SingletonMono<GUIManager>.Instance.hideAllDialogs(false);
		}
	}
	
	public int getGemsCost() {
		return _gems;
	}
	
	/// <summary>
	/// Scans the unit elements from the end for the one being held. If there are no touches, the
	/// hold has ended, so finishHold sends the units.
	/// </summary>
	public void setElementHolding() {
		if (_holdingElement == null) {
			if (SingletonMono<TouchController>.Instance.getNumTouches() > 0) {
				List<GUIAttackStationItem> elements = _guiTrainTab.getElements();
				for (int i = elements.Count - 1; i >= 0; i-- ) {
					_holdingElement = elements[i].GetComponent<GUIHoldElement>();	
					if (_holdingElement.isHolding()) {
						return;
					}
					_holdingElement = null;
				}
			} else {
				finishHold();
			}
		}
	}
	
	/// <summary>
	/// Sends every unit added during the hold as one train command. It prefers the model of the
	/// held element and falls back to _lastUnitModel. It then resets the hold state, keeping
	/// _lastUnitModel only while a confirmation dialog is showing.
	/// </summary>
	public void finishHold() {
		if (_holdingNumberUnits > 0) {
			if (_holdingElement != null) {
				_holdingElement.resetVars();
				ICommonModel model = _holdingElement.GetComponent<GUIAttackStationItem>().getModel();
				_barrack.sentCommandTrainUnits(model, _holdingNumberUnits);
				if(_lastUnitModel.getTID() != model.getTID()){
					_lastUnitModel = model;
				}
			} else {
				_barrack.sentCommandTrainUnits(_lastUnitModel, _holdingNumberUnits);
			}
		}
		_holdingElement = null;
		_holdingNumberUnits = 0;
		_lastUnitModel = _isShowingConfirmationDialog ? _lastUnitModel : null;
	}
	
	public void updateFits() {
		
	}
	#endregion
	
	public void clickInRemove(ICommonModel model, int numUnits, int index, bool fitInProduction) {
		_barrack.removeUnitToProduction(model, numUnits, index);
	}

	public void clickInFinishNow(int gemsToFinish) {
		_barrack.finishProduction(gemsToFinish);
	}
}
