/*
 * Shows a row of action buttons above the selected village entity, chooses which buttons appear
 * from the entity's state and type, and runs the action behind a clicked button. showButtons calls
 * updateButtonData, which fills _currentButtons, either through setGUIBuildingButtonsINFO or
 * through the level-editor variant. The layout code then places the matching buttons from the
 * dictionary built in loadButtons along a curve, tweening each one in. clickInButton dispatches on
 * the button type and acts on _currentEntity. Confirmation dialogs call accept methods that read
 * _currentEntity when accepted, and the wall buttons depend on the TouchController's wall
 * selection.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Cocos2D;
using System;
using SimpleJSON;
using Prot2D;
using Prot2D.Game;
public class GUIBuildingButtonsManager : MonoBehaviour {

	/// <summary>
	/// Explicit values such as FINISH_NOW=4 and MAP=12 fix the numbers of the members that follow,
	/// so CANCEL is 7 and HERO_TROOPS is 32. Unity stores enum fields in the serialized lists below
	/// as integers, so inserting or reordering members changes what those lists hold.
	/// </summary>
	public enum TYPE_BUTTON{INFO, UPGRADE, REMOVE, FINISH_NOW=4, TROOPS=6, CANCEL, COLLECT_FOOD, COLLECT_GOLD, MAP=12, SPELLS,
		BARRACK_TROOPS=16, ARMY_CAMP, RESEARCH, REMOVE_ITEM_BUILDING, SUPPORT, SUPPORT_INFO, EXPAND_WALL_SELECTION, ROTATE_WALL_SELECTION, REPAIR_TOWN_HALL,
		COLLECT_STONE, COLLECT_GEM, ATTACK_STATION, EDITOR_REMOVE=30, BEAST_TROOPS, HERO_TROOPS, SIZE=99};

	/// <summary>
	/// Half of _offsetYBase moves the background down after it is placed under the entity.
	/// </summary>
	public float _offsetYBase;
	public float _offsetYButton;
	public float _offsetYButton2Button;
	/// <summary>
	/// Multiplies each button's horizontal distance from the entity centre, plus half of
	/// _offsetYButtonReal, to give its vertical offset, so the row forms a curve.
	/// </summary>
	public float _offsetYButtonCurve;
	private float _offsetYButtonReal;

	/// <summary>
	/// Extra buttons per building TID, appended to the standard list in setGUIBuildingButtonsINFO;
	/// only the first entry whose TID matches is used.
	/// </summary>
	public List<GUIBuildingButtonsINFO> _buttonsPerBuildings;
	/// <summary>
	/// These three lists are copied, never edited in place, so per-entity Add and Remove calls
	/// leave the configured lists unchanged.
	/// </summary>
	public List<TYPE_BUTTON> _standarsButtons;
	public List<TYPE_BUTTON> _upgradeButtons;
	public List<TYPE_BUTTON> _removeButtons;
	public float _distanceBetweenButtons;
	public float _botOffset;

	/// <summary>
	/// Seconds during which a repeat showButtons for the same entity is ignored unless it is
	/// forced.
	/// </summary>
	public float _timeAccepted=0.5f;
	/// <summary>
	/// Scales the button size only for the starting offset and the vertical start; the step between
	/// buttons uses the unscaled size.
	/// </summary>
	public float _modSize=1f;

	protected GUIManager _GUIManager;

	/// <summary>
	/// Filled once in loadButtons and keyed by each child's own button type; every type placed in
	/// _currentButtons needs an entry here, or the lookup throws.
	/// </summary>
	private Dictionary<TYPE_BUTTON, GUIBuildingButton> _buttons;

	private BattleMapGameEntity _currentEntity;
	private List<TYPE_BUTTON> _currentButtons;
	private GUIBuildingButtonsINFO currentInfo;

	private bool _showingButtons;

	private Vector2 _originalButtonSize;
	private Vector3[] _points;
	private Image _backGroundButton;
	/// <summary>
	/// When false, only entities whose TID is in _buildingsAllowed get buttons.
	/// </summary>
	private bool _allButtons=true;
	private HashSet<TID> _buildingsAllowed;
	private bool _allowAllButtonsFuncionality=true;
	/// <summary>
	/// Cleared when all functionality is disabled and exposed through getButtonsAllowed; this class
	/// only writes it.
	/// </summary>
	private HashSet<TYPE_BUTTON> _buttonsAllowed;

	/// <summary>
	/// realtimeSinceStartup of the last accepted showButtons call, used by the debounce.
	/// </summary>
	private float _timeStamp;

	private void Awake(){
		init();
	}
	/// <summary>
	/// Returns before any setup if no GUIManager exists, leaving _buttons and _currentButtons null.
	/// It needs child objects named "BackGroundButton" and "Buttons", and calling it again rebuilds
	/// the button dictionary and resets both whitelist flags.
	/// </summary>
	public void init(){
		_GUIManager = SingletonMono<GUIManager>.Instance;
		if(_GUIManager==null)return;
		gameObject.SetActive(true);
		_GUIManager.setGUIBuildingButtons(this);
		_currentButtons = new List<TYPE_BUTTON>();
		_backGroundButton = transform.Find("BackGroundButton").GetComponent<Image>();
		_backGroundButton.gameObject.SetActive(false);
		_allButtons = true;
		loadButtons();
		_buildingsAllowed = new HashSet<TID>();
		_allowAllButtonsFuncionality=true;
	}

	/// <summary>
	/// If two children report the same type, the later one replaces the earlier in the dictionary.
	/// </summary>
	private void loadButtons(){
		Transform buttons = transform.Find("Buttons");
		_buttons = new Dictionary<TYPE_BUTTON,GUIBuildingButton>();
		GUIBuildingButton current = null;
		foreach(Transform child in buttons){
			current = child.GetComponent<GUIBuildingButton>();
			_buttons[current.getTypeButton()] = current;
			// Parking buttons 1000 units below the origin keeps them off screen until showButtons
			// moves them.
			child.localPosition = -Vector3.up*1000;
			current.init();
		}

		_backGroundButton.transform.position = -Vector3.up*1000;

		if(current!=null){
			// The size comes from the last child and is scaled by this object's x scale; with no
			// children it stays zero.
			_originalButtonSize = current.GetComponent<RectTransform>().sizeDelta*transform.localScale.x;
		}
	}

	/// <summary>
	/// Returns outside the village scene, inside the debounce window, or for entities filtered out
	/// by the TID whitelist. A null entity reuses the current one, which is how refreshButtons
	/// re-shows after a soft hide.
	/// </summary>
	public void showButtons(BattleMapGameEntity entity, bool force=false){
		if(!SingletonMono<SceneManager>.Instance.isVillage() ) return;
		if(!force && entity==_currentEntity && Time.realtimeSinceStartup - _timeStamp < _timeAccepted)return;
		_timeStamp = Time.realtimeSinceStartup;

		_currentEntity = entity==null?_currentEntity:entity;
		// The whitelist applies only after showButtonsForAllBuildings(false).
		if(_buildingsAllowed!=null && !_allButtons && !_buildingsAllowed.Contains(_currentEntity.getCommonModel().getTID())){
			return;
		}
		// Set before the button list is built, so it is true even when the list turns out empty
		// and nothing is drawn.
		_showingButtons = true;

		updateButtonData();

		if(_currentButtons.Count <= 0) return;

		Vector3 center = _currentEntity.getBlockingCenter();
		Vector3 currentPosition = center;

		float originalX = currentPosition.x;

		Color col = new Color(1f, 1f, 1f, 0f);
		
		_backGroundButton.GetComponent<Image>().color=col;
		_backGroundButton.gameObject.SetActive(true);
		Singleton<CCActionManager>.Instance.AddAction(new CCFadeIn(0.2f), _backGroundButton.GetComponent<Image> (), false);

		Vector3 position = currentPosition;
		Vector3 b = Vector3.up;
		Point size = _currentEntity.getCommonModel().getTotalSize();
		// The background sits below the entity centre by an amount proportional to the entity's
		// footprint width.
		Vector3 positionBack = position - b * size.x *0.5f *0.16375f;
		_backGroundButton.transform.position = positionBack;
		currentPosition = positionBack;
		Vector2 sizeWOrld = (_originalButtonSize*_modSize);
		if(_currentButtons.Count != 1){
			// For n buttons the row starts (w/2 + d/2/(n-1))·(n-1) left of centre, that is
			// w(n-1)/2 + d/2. For example, with n=3, w=1 and d=0.2 the shift is 1.1, and the
			// per-button step of 1 + 0.2/2 = 1.1 gives x offsets of -1.1, 0 and 1.1, centred on
			// the entity.
			currentPosition -= (Vector3.right * ((sizeWOrld.x*0.5f +_distanceBetweenButtons*0.5f*1f / (_currentButtons.Count-1)))*(_currentButtons.Count-1));
		}

		_backGroundButton.transform.position -= Vector3.up*_offsetYBase*0.5f;

		// Exactly two buttons use their own vertical offset; any other count uses _offsetYButton.
		if(_currentButtons.Count == 2){
			_offsetYButtonReal = _offsetYButton2Button;
		}else{
			_offsetYButtonReal = _offsetYButton;
		}

		float startY = 0;
		startY =currentPosition.y-sizeWOrld.y*0.5f ;
		currentPosition.Set(currentPosition.x, startY , currentPosition.z);
		// The first button gets the same curve formula that the loop applies to the later buttons.
		currentPosition += Vector3.up*_offsetYButtonCurve*(Mathf.Abs(originalX - currentPosition.x)+_offsetYButtonReal*0.5f);

		Vector3 priorPosition = center;
		GUIBuildingButton current;


		for(int i = 0; i < _currentButtons.Count; i++){
			current = _buttons[_currentButtons[i]];
			current.updateData(_currentEntity);
			// Each button starts one unit below the entity centre and tweens to its slot in 0.1 s
			// while its CanvasGroup fades from 0 to 1.
			priorPosition = center -Vector3.up;
			current.transform.position = priorPosition;
			priorPosition.Set(priorPosition.x -currentPosition.x, priorPosition.y-currentPosition.y, 0);
			current.gameObject.SetActive(true);
			Singleton<CCActionManager>.Instance.AddAction(new CCMoveTo(0.1f, new Vector2(currentPosition.x, currentPosition.y)),current.transform, false);
			Singleton<CCActionManager>.Instance.AddAction(new CCActionFadeInCanvasGroup(0.1f, 0, 1f),current.GetComponent<CanvasGroup>(), false);
			// With one button, the division by n-1 only affects the position computed after the
			// last button, which the loop never uses.
			currentPosition += Vector3.right * (_originalButtonSize.x + _distanceBetweenButtons/ ((float)_currentButtons.Count-1));

			// y = startY + curve·(|dx| + offset/2). For example, with curve 0.5 and offset 0.4,
			// the middle button of the three above sits at startY+0.1 and the outer ones at
			// startY+0.65.
			float y = startY+_offsetYButtonCurve*(Mathf.Abs(originalX - currentPosition.x)+_offsetYButtonReal*0.5f);
			currentPosition.Set(currentPosition.x, y, currentPosition.z);
		}
	}
	/// <summary>
	/// Passing false is a soft hide: the buttons leave the screen, but _currentEntity is kept and
	/// _showingButtons stays true, so a later show can reuse the entity.
	/// </summary>
	public void hideButtons(bool realHide = true ){
		_showingButtons = !realHide;
		foreach(KeyValuePair<TYPE_BUTTON, GUIBuildingButton> current in _buttons){
			current.Value.hideButton();
			current.Value.transform.localPosition = -Vector3.up*1000;
			current.Value.gameObject.SetActive(false);
		}
		_backGroundButton.transform.position = -Vector3.up*1000;
		_backGroundButton.gameObject.SetActive(false);
		_currentEntity = realHide? null: _currentEntity;

	}
	/// <summary>
	/// Without force, a refresh within _timeAccepted seconds of the last show is swallowed by the
	/// debounce and leaves the buttons hidden.
	/// </summary>
	public void refreshButtons(bool force = false){
		hideButtons(false);
		showButtons(_currentEntity, force);
	}
	/// <summary>
	/// In edit mode the level-editor rules replace all of the ones below. Otherwise the order of
	/// the checks decides the list: busy states (upgrading, creating, repairing) come first, then
	/// removing, then the idle list with per-building changes.
	/// </summary>
	public void updateButtonData(){

		if(LevelEditorManager.isInEditMode()){
			updateButtonDataLevelEditor();
			return;
		}
		
		_currentButtons.Clear();
		if(_currentEntity.getController().isUpgrading() || _currentEntity.getController().isCreating() || _currentEntity.getController().isRepairing()){
			// The upgrade list needs at least one entry, because slot 0 may be replaced below.
			_currentButtons = new List<TYPE_BUTTON>(_upgradeButtons);

			// While the entity is busy, an attack station that is not being created gets
			// ATTACK_STATION in the first slot. A research lab gets RESEARCH there only when it is
			// neither being created nor upgraded. An army camp keeps the plain list.
			if(_currentEntity.getCommonModel().getTID() == TID.TID_BUILDING_ARMY_CAMP){
			}else if(!_currentEntity.getController().isCreating() && _currentEntity.getCommonModel().getTID() == TID.TID_BUILDING_ATTACK_STATION){
				_currentButtons[0] = TYPE_BUTTON.ATTACK_STATION;
			}else if(!_currentEntity.getController().isCreating() && !_currentEntity.getController().isUpgrading() && _currentEntity.getCommonModel().getTID() == TID.TID_BUILDING_RESEARCH_LAB){
				_currentButtons[0] = TYPE_BUTTON.RESEARCH;
			}
			
		}else if(_currentEntity.getController().isRemoving()){
			_currentButtons = new List<TYPE_BUTTON>(_removeButtons);
		}else{
			_currentButtons = new List<TYPE_BUTTON>(_standarsButtons);

			setGUIBuildingButtonsINFO(_currentEntity, _currentButtons);
		}
	}

	/// <summary>
	/// Environment props get no buttons, and neither does anything while a building is being
	/// placed. Buildings and traps get EDITOR_REMOVE; walls also get ROTATE when more than one is
	/// selected, plus EXPAND, which is greyed when no unselected neighbour exists.
	/// </summary>
	private void updateButtonDataLevelEditor(){
		_currentButtons.Clear();
		if(_currentEntity.getCommonModel().getTID().isEnvirorment())return;
		if(SingletonMono<TouchController>.Instance.getState() == TouchController.TouchState.CREATING_BUILDING)return;
		if(_currentEntity.getCommonModel().getTID().isBuilding() || _currentEntity.getCommonModel().getTID().isTrap()){
			_currentButtons.Add(TYPE_BUTTON.EDITOR_REMOVE);
			if(_currentEntity.getCommonModel().getTID() == TID.TID_BUILDING_WALL || _currentEntity.getCommonModel().getTID() == TID.TID_BUILDING_STONE_WALL){
				MultipleWallsSelection ws = SingletonMono<TouchController>.Instance.getTouchOnBattleMapEntity().getWallsSelection();
				if(ws != null && ws.getWallsSelected().Count >1){
					_currentButtons.Add(TYPE_BUTTON.ROTATE_WALL_SELECTION);
				}
				_currentButtons.Add(TYPE_BUTTON.EXPAND_WALL_SELECTION);
				
				if(!wallsHasNeighbours()){
					_buttons[TYPE_BUTTON.EXPAND_WALL_SELECTION].GetComponent<Image>().color = Color.gray;
				}else{
					_buttons[TYPE_BUTTON.EXPAND_WALL_SELECTION].GetComponent<Image>().color = Color.white;
				}
				
			}
		}
	}

	/// <summary>
	/// Edits the standard-list copy in place. Several building types clear it and build their own
	/// set, while the default appends the configured extras for the building's TID.
	/// </summary>
	private void setGUIBuildingButtonsINFO(BattleMapGameEntity entity, List<TYPE_BUTTON> currents){
		// QUITAR el boton de upgrade
		if(entity.getCommonModel().getLevel() == entity.getCommonModel().getLastLevel().getLevel()){
			currents.Remove(TYPE_BUTTON.UPGRADE);
		}

		switch(entity.getCommonModel().getTID()){
			case TID.TID_BUILDING_ARMY_CAMP:
				currents.Add(TYPE_BUTTON.BARRACK_TROOPS);
				break;
			case TID.TID_BUILDING_FLAG_CAMP:
				currents.Clear();
				currents.Add(TYPE_BUTTON.INFO);
				break;
			case TID.TID_BUILDING_SUPPORT_ARMY:
				currents.Clear();
				currents.Add(TYPE_BUTTON.SUPPORT_INFO);
				if(entity.getCommonModel().getLevel() != entity.getCommonModel().getLastLevel().getLevel()){
					currents.Add(TYPE_BUTTON.UPGRADE);
				}
				currents.Add(TYPE_BUTTON.SUPPORT);
				break;
			case TID.TID_ENV_FOREST_1:
			case TID.TID_ENV_FOREST_2:
			case TID.TID_ENV_FOREST_3:
			case TID.TID_ENV_TREE_BIG:
			case TID.TID_ENV_TREE_SMALL_1:
			case TID.TID_ENV_TREE_SMALL_2:
			case TID.TID_ENV_STONE_BIG_1:
			case TID.TID_ENV_STONE_BIG_2:
			case TID.TID_ENV_STONE_SMALL_1:
			case TID.TID_ENV_GOLD_ROCK:
			case TID.TID_ENV_FOOD_ROCK:
			case TID.TID_ENV_GOLDFOOD_ROCK:
				currents.Clear();
				currents.Add(TYPE_BUTTON.REMOVE);
				break;
			// With a multi-wall selection, ROTATE replaces INFO. UPGRADE appears when at least one
			// selected wall is below its last level, or, for a single wall, when that wall is
			// below it. EXPAND is always added and then tinted by updateWallExpandButton.
			case TID.TID_BUILDING_STONE_WALL:
			case TID.TID_BUILDING_WALL:
				currents.Clear();
				MultipleWallsSelection ws = SingletonMono<TouchController>.Instance.getTouchOnBattleMapEntity().getWallsSelection();
				if(ws != null && ws.getWallsSelected().Count >1){
					currents.Add(TYPE_BUTTON.ROTATE_WALL_SELECTION);
					
				}else{
					currents.Add(TYPE_BUTTON.INFO);
				}
				if(ws == null || ws.getWallsSelected().Count <=1){
					if(_currentEntity.getCommonModel().getLevel() < _currentEntity.getCommonModel().getLastLevel().getLevel()){
						currents.Add(TYPE_BUTTON.UPGRADE);
					}
				}else if(canUpgradeSomeWall()){
					currents.Add(TYPE_BUTTON.UPGRADE);
				}
				currents.Add(TYPE_BUTTON.EXPAND_WALL_SELECTION);
				
				updateWallExpandButton();
				break;
			case TID.TID_BUILDING_TOWN_HALL:
				break;
			case TID.TID_BUILDING_GEM_COLLECTOR:
				currents.Clear();
				currents.Add(TYPE_BUTTON.INFO);
				currents.Add(TYPE_BUTTON.COLLECT_GEM);
				break;
			case TID.TID_BUILDING_ATTACK_STATION:
				currents.Add(TYPE_BUTTON.ATTACK_STATION);
				break;
			// The cast assumes every entity with either lab TID is a ResearchLab. A lab that is
			// researching shows only INFO and RESEARCH; otherwise it gets its configured extras.
			case TID.TID_BUILDING_SPECIAL_RESEARCH_LAB:
			case TID.TID_BUILDING_RESEARCH_LAB:
				ResearchLab lab = (ResearchLab)entity;
				if(lab.isResearchingOn()){
					currents.Clear();
					currents.Add(TYPE_BUTTON.INFO);
					currents.Add(TYPE_BUTTON.RESEARCH);
				}else{
					for(int i = 0; i <_buttonsPerBuildings.Count; i++){
						if(_buttonsPerBuildings[i].typeBuilding == entity.getCommonModel().getTID()){
							currents.AddRange(_buttonsPerBuildings[i].buttons);
							break;
						}
					}
				}

				if(lab.getController().isCreating() ||lab.getController().isUpgrading()){
					currents.Remove(TYPE_BUTTON.RESEARCH);
				}
				break;
			// Returning inside the loop stops at the first entry whose TID matches, so duplicate
			// TID entries are ignored.
			default:
				for(int i = 0; i <_buttonsPerBuildings.Count; i++){
					if(_buttonsPerBuildings[i].typeBuilding == entity.getCommonModel().getTID()){
						currents.AddRange(_buttonsPerBuildings[i].buttons);
						return;
					}
				}
				break;
		}
	}

	/// <summary>
	/// Scans the selection from the end and returns true at the first wall whose level differs from
	/// its last level. It returns false when no selection exists.
	/// </summary>
	private bool canUpgradeSomeWall(){
		if(SingletonMono<TouchController>.Instance.getTouchOnBattleMapEntity().getWallsSelection()!=null){
			List<Wall> lista = SingletonMono<TouchController>.Instance.getTouchOnBattleMapEntity().getWallsSelection().getWallsSelected();
			for(int i = lista.Count-1; i>=0; i--){
				if(lista[i].getCommonModel().getLevel() != lista[i].getCommonModel().getLastLevel().getLevel()){
					return true;
				}
			}
			
		}
		return false;
	}

	
	/// <summary>
	/// When no selection exists yet, checkWallSelector is asked to create one before the selection
	/// is read again.
	/// </summary>
	private bool wallsHasNeighbours(){
		MultipleWallsSelection ws = SingletonMono<TouchController>.Instance.getTouchOnBattleMapEntity().getWallsSelection();
		if(ws==null){
			SingletonMono<TouchController>.Instance.getTouchOnBattleMapEntity().checkWallSelector();
		}
		ws = SingletonMono<TouchController>.Instance.getTouchOnBattleMapEntity().getWallsSelection();
		return ws.hasNeighboursUnselected();
	}
	private bool wallsInCorrectPosition(){
		MultipleWallsSelection ws = SingletonMono<TouchController>.Instance.getTouchOnBattleMapEntity().getWallsSelection();
		return ws.areWallsInCorrectPosition();
	}
	/// <summary>
	/// This only tints the button grey or white; expandWallSelection repeats the same two checks
	/// before acting.
	/// </summary>
	private void updateWallExpandButton(){
		if(!wallsHasNeighbours() || !wallsInCorrectPosition() ){
			_buttons[TYPE_BUTTON.EXPAND_WALL_SELECTION].GetComponent<Image>().color = Color.gray;
		}else{
			_buttons[TYPE_BUTTON.EXPAND_WALL_SELECTION].GetComponent<Image>().color = Color.white;
		}
	}

	private void setGUIBuildingButtonForHeroAltar(BattleMapGameEntity entity, List<TYPE_BUTTON> currents){
		
	}



	public bool isShowingButtons(){
		return _showingButtons;
	}

	/// <summary>
	/// Dialog-opening branches set OpenWithTab to -1 before opening and then select a tab: 1 for
	/// troops and barrack troops, 2 for spells, 3 for beasts and 4 for heroes.
	/// </summary>
	public void clickInButton(TYPE_BUTTON button){
		switch(button){
			case TYPE_BUTTON.INFO:
				_GUIManager.openDialog(GUIManager.EDialogs.InfoDataDialog, _currentEntity.getCommonModel(), null);
			break;
			case TYPE_BUTTON.UPGRADE:
				// With more than one wall selected, upgrading goes through
				// BuildingManager.checkUpgradeWalls instead of the single-entity dialog.
				if(SingletonMono<TouchController>.Instance.getTouchOnBattleMapEntity().getWallsSelection()!=null && SingletonMono<TouchController>.Instance.getTouchOnBattleMapEntity().getWallsSelection().getWallsSelected().Count > 1){
					Singleton<BuildingManager>.Instance.checkUpgradeWalls();
				}else{
					_GUIManager.openDialog(GUIManager.EDialogs.UpgradeDataDialog, _currentEntity.getCommonModel(), null);
				}
				break;

			case TYPE_BUTTON.BEAST_TROOPS:
				GUIAttackSummaryDialog beastDialog = (GUIAttackSummaryDialog)_GUIManager.getGUIDialogContent(GUIManager.EDialogs.AttackSummaryDialog);
				beastDialog.OpenWithTab = -1;
				_GUIManager.openDialog(GUIManager.EDialogs.AttackSummaryDialog, null, null);
				beastDialog.menu.Select(3);
				break;

			case TYPE_BUTTON.HERO_TROOPS:
				GUIAttackSummaryDialog heroDialog = (GUIAttackSummaryDialog)_GUIManager.getGUIDialogContent(GUIManager.EDialogs.AttackSummaryDialog);
				heroDialog.OpenWithTab = -1;
				_GUIManager.openDialog(GUIManager.EDialogs.AttackSummaryDialog, null, null);
				heroDialog.menu.Select(4);
				break;

			case TYPE_BUTTON.TROOPS:
			case TYPE_BUTTON.BARRACK_TROOPS:
				GUIAttackSummaryDialog troopsDialog = (GUIAttackSummaryDialog)_GUIManager.getGUIDialogContent(GUIManager.EDialogs.AttackSummaryDialog);
				troopsDialog.OpenWithTab = -1;
				_GUIManager.openDialog(GUIManager.EDialogs.AttackSummaryDialog, null, null);
				troopsDialog.menu.Select(1);
				break;
			case TYPE_BUTTON.FINISH_NOW:
				finishNowButton(_currentEntity);
				break;
			case TYPE_BUTTON.CANCEL:
				cancelButton(_currentEntity);
				break;
			case TYPE_BUTTON.COLLECT_FOOD:
			case TYPE_BUTTON.COLLECT_GOLD:
			case TYPE_BUTTON.COLLECT_STONE:
			case TYPE_BUTTON.COLLECT_GEM:
				// The cast requires the current entity to be a BuildingResource for all four
				// collect types.
				collectButton((BuildingResource)_currentEntity);
				break;
			case TYPE_BUTTON.REMOVE:
				remove(_currentEntity);
				break;
			case TYPE_BUTTON.REMOVE_ITEM_BUILDING:
				removeItemBuilding(_currentEntity);
				break;
			case TYPE_BUTTON.SUPPORT:
				supportButton();
				break;
			case TYPE_BUTTON.EXPAND_WALL_SELECTION:
				expandWallSelection();
				updateWallExpandButton();
				break;
			case TYPE_BUTTON.ROTATE_WALL_SELECTION:
				rotateWallSelection();
				updateWallExpandButton();
				break;
			case TYPE_BUTTON.ATTACK_STATION:
				_GUIManager.openDialog(GUIManager.EDialogs.AttackStationDialog, _currentEntity.getCommonModel(), null);
				break;
			case TYPE_BUTTON.SPELLS:
				GUIAttackSummaryDialog spellsDialog = (GUIAttackSummaryDialog)_GUIManager.getGUIDialogContent(GUIManager.EDialogs.AttackSummaryDialog);
				spellsDialog.OpenWithTab = -1;
				_GUIManager.openDialog(GUIManager.EDialogs.AttackSummaryDialog, null, null);
				spellsDialog.menu.Select(2);
				break;
			// In the editor, a multi-wall selection removes each selected wall; otherwise only the
			// current entity is removed.
			case TYPE_BUTTON.EDITOR_REMOVE:
				if(SingletonMono<TouchController>.Instance.getTouchOnBattleMapEntity().getWallsSelection()!=null && 
				   SingletonMono<TouchController>.Instance.getTouchOnBattleMapEntity().getWallsSelection().getWallsSelected().Count > 1){
					List<Wall> lista = SingletonMono<TouchController>.Instance.getTouchOnBattleMapEntity().getWallsSelection().getWallsSelected();
					for(int i=0; i <lista.Count; i++){
						SingletonMono<LevelEditorManager>.Instance.clickInRemoveBuilding(lista[i]);
					}
				}else{
					SingletonMono<LevelEditorManager>.Instance.clickInRemoveBuilding(_currentEntity);
				}
				break;
			// The special-lab flag is set on the dialog before it opens, so the dialog can read it
			// when it opens.
			case TYPE_BUTTON.RESEARCH:
				GUIResearchLabDialog dialog = (GUIResearchLabDialog)_GUIManager.getGUIDialogContent(GUIManager.EDialogs.ResearchLabDialog);
				dialog.IsSpecialResearchLab = _currentEntity.getCommonModel().getTID() == TID.TID_BUILDING_SPECIAL_RESEARCH_LAB;
				Debug.Log("_currentEntity.getCommonModel() " + _currentEntity.getCommonModel());
				_GUIManager.openDialog(GUIManager.EDialogs.ResearchLabDialog, _currentEntity.getCommonModel(), null);
				break;
			default:break;
		}
	}

	private void rotateWallSelection(){
		MultipleWallsSelection ws = SingletonMono<TouchController>.Instance.getTouchOnBattleMapEntity().getWallsSelection();
		ws.rotateSelection();


	}

	/// <summary>
	/// Does nothing unless there is an unselected neighbour and the walls are in a valid position.
	/// After expanding, a visible INFO button is swapped in place for ROTATE at the same screen
	/// position and list slot.
	/// </summary>
	private void expandWallSelection(){
		if(!wallsHasNeighbours()){
			return;
		}		
		if(!wallsInCorrectPosition()){
			return;
		}

		MultipleWallsSelection ws = SingletonMono<TouchController>.Instance.getTouchOnBattleMapEntity().getWallsSelection();
		ws.expandSelection();
		if(_buttons[TYPE_BUTTON.INFO].isActiveAndEnabled){
			_buttons[TYPE_BUTTON.INFO].gameObject.SetActive(false);
			_buttons[TYPE_BUTTON.INFO].hideButton();

			_currentButtons[0] = TYPE_BUTTON.ROTATE_WALL_SELECTION;
			_buttons[TYPE_BUTTON.ROTATE_WALL_SELECTION].transform.position = _buttons[TYPE_BUTTON.INFO].transform.position;
			_buttons[TYPE_BUTTON.ROTATE_WALL_SELECTION].updateData(null);
			_buttons[TYPE_BUTTON.ROTATE_WALL_SELECTION].gameObject.SetActive(true);
		}
		// A short list of two or fewer entries gets a forced refresh, so UPGRADE can appear once
		// some wall is upgradable or in edit mode; a longer list only updates the existing UPGRADE
		// button.
		if(_currentButtons.Count < 3){
			if(canUpgradeSomeWall() || LevelEditorManager.isInEditMode()){
				refreshButtons(true);
			}
		}else{
			_buttons[TYPE_BUTTON.UPGRADE].updateData(null);
		}
	}

	/// <summary>
	/// Without a clan the request is refused with a red message; a failed request shows nothing.
	/// </summary>
	private void supportButton(){
		if(!Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().hasClan()){
			SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_SUPPORT_BUTTON_ERROR_JOIN_TO_A_CLAN, Color.red);
			return;
		}

		if(Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().requestTroops()){
			SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_SUPPORT_BUTTON_REQUEST_DONE, Color.white );
		}
	}

	/// <summary>
	/// Only buildings that came from an item get the confirmation; any other entity is ignored.
	/// </summary>
	private void removeItemBuilding(BattleMapGameEntity entity){
		Building b = entity as Building;
		if(b!=null && b.isFromItem()){
			GUIConfirmationDialogInfo  info = new GUIConfirmationDialogInfo();
			info.oneButton = false;
			info.headerText = TID.TID_TEXT_REMOVE_BUILDING_CONFIRMATION_HEADER;
			info.mainText = TID.TID_TEXT_REMOVE_BUILDING_CONFIRMATION_CONTENT;
			info.mainTextParameters.Add(new KeyValuePair<string, string>("<current>", entity.name));
			info.acceptMethod = removeItemBuildingAccepted;

			SingletonMono<BothGUIManager>.Instance.showConfirmationDialog(info);
		}
	}

	/// <summary>
	/// Acts on _currentEntity as it is when the dialog is accepted, not on the entity that opened
	/// the dialog.
	/// </summary>
	private void removeItemBuildingAccepted(){
		Building b = _currentEntity as Building;
		if(b!=null){
			Singleton<BuildingManager>.Instance.destroyEntity(b);
		}
	}

	/// <summary>
	/// The buttons are refreshed, bypassing the debounce, only when BuildingManager accepts the
	/// removal, so the removing-state list replaces the old one.
	/// </summary>
	private void remove(BattleMapGameEntity entity){
		bool done = Singleton<BuildingManager>.Instance.checkRemoveEntity(entity) ;
		if(done){
			refreshButtons(true);
		}
	}

	/// <summary>
	/// Builds a confirmation whose text depends on the entity state, with upgrading, creating and
	/// pre-creating checked first. The cost is passed as delegates as well as text, so the dialog
	/// can update the amount while it is open.
	/// </summary>
	private void finishNowButton(BattleMapGameEntity entity){
		string h = string.Empty;
		TID tid = TID.TID_NONE;
		if(entity.getController().isUpgrading() || entity.getController().isCreating() || entity.getController().isPreCreating()){
			tid = TID.TID_FINISH_NOW_UPGRADE;
			// The level suffix names the level being reached: 1 when creating, otherwise the
			// current level plus one, so an upgrade from level 3 shows level 4.
			int level = entity.getController().isCreating() ? 1 : entity.getCommonModel().getLevel()+1;
			KeyValuePair<string, string> param = new KeyValuePair<string, string>("<level>", level.ToString());
			h = " "+TextModel.findByNameAndReplaceLbs(TID.TID_UNIT_LEVEL_GUI, param);
		}else if(entity.getController().isRemoving()){
			tid = TID.TID_FINISH_NOW_REMOVE;
		}else if(entity.getController().isRepairing()){
			tid = TID.TID_FINISH_NOW_REPAIR;
		}

		GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();
		info.headerText = TID.TID_FINISH_NOW_HEADER;
		BattleMapEntityController c = entity.getController();
		info.mainText = tid;
		string name = TextModel.findByNameAndReplaceLbs(entity.getCommonModel().getNameTID());
			name+=h;
		info.mainTextParameters.Add(new KeyValuePair<string,string>("<current>", name));
		info.mainTextParameters.Add(new KeyValuePair<string,string>("<numberToUpdate>", c.getCostToFinishNow().ToString()));
		info.methodUpdateText = c.getCostToFinishNow;
		info.buttonAmountMethod = c.getCostToFinishNow;
		info.updateText = true;

		info.acceptMethod =finishNowBuildingAccepted;

		SingletonMono<BothGUIManager>.Instance.showConfirmationDialog(info);
	}

	/// <summary>
	/// Does nothing when no time remains.
	/// </summary>
	private void finishNowBuildingAccepted(){
		if(_currentEntity.getController().isUpgrading()){

		}
		float timeLeft = _currentEntity.getController().getRemainingTime();
		if(timeLeft == 0)return;
		// The global value is scaled by 60 before it is compared with the remaining time. Below
		// that threshold, the gem cost for the remaining time goes through modifyCurrentValue, is
		// reported with AddResource and is then spent, and finishNow runs whatever spendGems
		// returns.
		if(timeLeft<BaseModel<GlobalsModel>.FindByName( "TIME_TO_FREE_COST_IN_MIN", 1 ).NumberValue*60){
			int gems =Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().gemsForTime(timeLeft);
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().modifyCurrentValue(EResource.GEMS, gems, null);
			Client.sendCmd(CMD.AddResource, this, "0", "0", gems.ToString(), "0");
			_GUIManager.spendGems(gems, null);
			
			_currentEntity.getController().finishNow();
			return;
		}
		// Above the threshold, the action finishes only if spendGems succeeds.
		if(_GUIManager.spendGems(_currentEntity.getController().getCostToFinishNow(), null)){
			_currentEntity.getController().finishNow();
		}
	}

	private void finishNowProductionAccepted(){

	}

	/// <summary>
	/// Removing is checked before upgrading or creating, and repairing last; if no state matches,
	/// both texts stay TID_NONE.
	/// </summary>
	private void cancelButton(BattleMapGameEntity entity){
		TID header = TID.TID_NONE;
		TID body = TID.TID_NONE;
		if(entity.getController().isRemoving()){
			header = TID.TID_STOP_REMOVING_HEADER;
			body = TID.TID_STOP_REMOVING;
		}else if(entity.getController().isUpgrading()|| entity.getController().isCreating()){
			header = TID.TID_STOP_UPGRADING_HEADER;
			body = TID.TID_STOP_UPGRADING;
		}else if(entity.getController().isRepairing()){
			header = TID.TID_STOP_REPAIR_HEADER;
			body = TID.TID_STOP_REPAIR;
		}

		GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();
		info.oneButton = false;
		info.headerText = header;
		info.mainText = body;
		info.mainTextParameters.Add(new KeyValuePair<string, string>("<current>", entity.name));
		info.acceptMethod = cancelButtonAccepted;
		
		SingletonMono<BothGUIManager>.Instance.showConfirmationDialog(info);
	}
	
	/// <summary>
	/// Chooses the cancel call from the entity's state when the dialog is accepted, not from the
	/// state used to build its text.
	/// </summary>
	private void cancelButtonAccepted(){
		if(_currentEntity.getController().isUpgrading() || _currentEntity.getController().isCreating()){
			_currentEntity.getController().cancelUpgrade();
		}else if(_currentEntity.getController().isRemoving()){
			_currentEntity.getController().cancelRemove();
		}else if(_currentEntity.getController().isRepairing()){
			_currentEntity.getController().cancelRepair();
		}
	}

	private void collectButton(BuildingResource building){
		building.collectResource();
	}
	public void showButtonsForAllBuildings(bool showAllButton){
		_allButtons = showAllButton;
	}
	/// <summary>
	/// Duplicates are skipped. If the matching entity is selected but its buttons are not showing,
	/// they are shown at once, subject to the debounce.
	/// </summary>
	public void enableButtonForBuilding(TID tidBuilding){
		if(_buildingsAllowed==null){
			_buildingsAllowed = new HashSet<TID>();
		}
		if(!_buildingsAllowed.Contains(tidBuilding)){
			_buildingsAllowed.Add(tidBuilding);
		}

		if(_currentEntity != null && !_showingButtons){
			if(_currentEntity.getCommonModel().getTID() == tidBuilding){
				showButtons(_currentEntity, false);
			}
		}
	}


	/// <summary>
	/// Disabling hides the buttons, clears _currentEntity and empties the allowed-button set.
	/// </summary>
	public void enableAllButtonFuncionality(bool enable){
		if(!enable){
			hideButtons();
			if(_buttonsAllowed==null){
				_buttonsAllowed = new HashSet<TYPE_BUTTON>();
			}
			_buttonsAllowed.Clear();
		}
		_allowAllButtonsFuncionality = enable;
	}
	/// <summary>
	/// Adds the type and re-shows the current entity without force, so the debounce can skip that
	/// re-show.
	/// </summary>
	public void enableButtonFuncionality(TYPE_BUTTON typeButton){
		if(_buttonsAllowed==null){
			_buttonsAllowed = new HashSet<TYPE_BUTTON>();
		}
		if(!_buttonsAllowed.Contains(typeButton)){
			_buttonsAllowed.Add(typeButton);
		}
		if(_currentEntity!=null){
			showButtons(_currentEntity);
		}
	}

	public HashSet<TYPE_BUTTON> getButtonsAllowed(){
		return _buttonsAllowed;
	}
	public bool isAllowAllButtons(){
		return _allowAllButtonsFuncionality;
	}
}
