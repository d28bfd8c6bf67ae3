/*
 * Drives the on-map sprite of a battle map entity. init caches the SpriteRenderer, registers
 * selection, upgrade, placement and can-build callbacks on the entity's listener interface
 * according to the scene, and records the resting local position. Selection starts or stops
 * Cocos2D actions through addActionTo and removeActionFrom, and the latter restores color, scale
 * and that resting position. The sorting order setter also moves the storage and crystal child
 * renderers, the layer setter the crystal one, and OnDestroy undoes selection effects and
 * unregisters callbacks.
 */
using UnityEngine;
using Cocos2D;

public class BuildingGraphic : MonoBehaviour {
	
	/// <summary>
	/// Set in init or setBattleMapEntity; setSelected, setGraphic, canBuildHandler and
	/// removeListeners all read it.
	/// </summary>
	protected BattleMapGameEntity _battleMapEntity;

	protected SpriteRenderer _spriteRender;
	
	/// <summary>
	/// Written only by setDefaultColor and by setGraphic(Sprite) when it has to fetch the renderer
	/// itself; removeActionFrom resets the sprite to white, not to this value.
	/// </summary>
	protected Color _defaultColor = Color.white;
	
	/// <summary>
	/// Last selection state: setSelected compares against it so repeated calls for most buildings
	/// do nothing, and OnDestroy uses it to tell whether selection actions may still be running.
	/// </summary>
	protected bool _oldSelected = false;
	
	/// <summary>
	/// Resting local position that removeActionFrom restores after the selection animation has
	/// moved the sprite; captured in init and rewritten by setPosition.
	/// </summary>
	protected Vector3 _originalLocalPos;

	public virtual void init(BattleMapGameEntity bmEntity) {

		_spriteRender = GetComponent<SpriteRenderer>();
		
		// Assigned before any callback is registered because the setSelected call below reads the
		// entity.
		_battleMapEntity = bmEntity;

		TID tid = bmEntity.getCommonModel().getTID();
		
		// Only buildings and traps get the upgrade, placement and can-build callbacks; every
		// entity gets the selection one.
		bool isUpgradableOrTrap = TIDExtensions.isBuilding(tid) || TIDExtensions.isTrap(tid);
		
		bmEntity.getListenersInterface().addSelectedListener(setSelected, 1);

		// In village or scout scenes all four callbacks are wired for buildings and traps, and an
		// entity that is already selected gets its selection effect at once; in attack or replay
		// only upgrade completion is wired.
		if (SceneManager.Instance.isVillage () || SceneManager.Instance.isScout()) {
			if (isUpgradableOrTrap) {
				bmEntity.getListenersInterface().addFinishUpgradeListener(finishUpgrade);
				bmEntity.getListenersInterface().addBuildingLeftInARightPositionListener(checkLayer, 1);
				bmEntity.getListenersInterface().addCanBuildListener(canBuildHandler, 1);
				if (bmEntity.getController().isSelected()) {
					setSelected(true);
				}

				// Resource buildings other than the town hall, mana storage and army camp have a
				// StorageImage child, which setSoringOrder keeps one step above the main sprite.
				if (TIDExtensions.isBuildingResource(tid) && tid != TID.TID_BUILDING_TOWN_HALL && tid != TID.TID_BUILDING_MANA_STORAGE && tid != TID.TID_BUILDING_ARMY_CAMP) {
					storageSpRenderer = transform.Find("StorageImage").GetComponent<SpriteRenderer>();
				}

				if(tid == TID.TID_BUILDING_MANA_CHARGE_TOWER) {
					cristalSpRenderer = transform.Search("MCSprite").GetComponent<SpriteRenderer>();
				}
			}
		} else if (SceneManager.Instance.isAttackOrReplay()) {
			if (isUpgradableOrTrap) {
				bmEntity.getListenersInterface().addFinishUpgradeListener(finishUpgrade);
			}
			
			if (TIDExtensions.isBuildingResource(tid) && tid != TID.TID_BUILDING_TOWN_HALL && tid != TID.TID_BUILDING_MANA_STORAGE && tid != TID.TID_BUILDING_ARMY_CAMP) {
				storageSpRenderer = transform.Find("StorageImage").GetComponent<SpriteRenderer>();
			}
		}

		// Records the resting position that removeActionFrom returns this transform to.
		_originalLocalPos = transform.localPosition;
	}
	
	public void setBattleMapEntity(BattleMapGameEntity entity) {
		_battleMapEntity = entity;
	}
	
	public void setDefaultColor (Color dfc) {
		_defaultColor = dfc;
	}
	
	/// <summary>
	/// While building is not allowed or the touch state is MOVING_BUILDING, the sprite and the
	/// ConstructingPosts child go to the ItemsGUI layer; otherwise both return to Items. Always
	/// reports true.
	/// </summary>
	private bool canBuildHandler (bool canBuild) {
		if (!canBuild || TouchController.Instance.getState() == TouchController.TouchState.MOVING_BUILDING) {
			setLayeringName("ItemsGUI");
			SwapLayerAndOrder.setLayerAndOrderRecursive(_battleMapEntity.transform.Search("ConstructingPosts"), "ItemsGUI");
		} else {
			setLayeringName("Items");
			SwapLayerAndOrder.setLayerAndOrderRecursive(_battleMapEntity.transform.Search("ConstructingPosts"), "Items");
		}
		return true;
	}
	
	/// <summary>
	/// Walls and stone walls restart their effect on every call, other entities only when the state
	/// changes; e.g. a tower already selected receiving true does nothing. In every case the new
	/// state is stored and true returned.
	/// </summary>
	public virtual bool setSelected (bool selected) {
		if (_battleMapEntity.getCommonModel().getTID() == TID.TID_BUILDING_WALL || _battleMapEntity.getCommonModel().getTID() == TID.TID_BUILDING_STONE_WALL || _oldSelected != selected) {
			if (selected) {
				CCSequence upDown = ActionAnimLibrary.selectUpDownAction();
				CCRepeatForever blackWhite = ActionAnimLibrary.selectLightDarkAction();
				CCSequence scaleUpDown = ActionAnimLibrary.selectScaleUpDownAction();
				addActionTo(_spriteRender, upDown, scaleUpDown, blackWhite);
			} else {
				removeActionFrom (_spriteRender);

				// Deselecting removes every action on the sprite, so a still boosted entity has
				// its boosted effect added again.
				if(_battleMapEntity.isSubStateActive(BattleMapGameEntity.SubState.boosted)) {
					_battleMapEntity.spriteActionTool.addAction(EvtaDor.Effects.ActionFlags.boosted, false);
				}
			}
			_oldSelected = selected;
			return true;
		}
		_oldSelected = selected;
		return true;
	}
	
	/// <summary>
	/// Anything already running on the renderer or its transform is cleared first, which also
	/// resets color, scale and position. The two motion actions then run on the transform and the
	/// light/dark loop on the renderer, so each action instance is bound to one target; subclasses
	/// pass Copy() for extra sprites.
	/// </summary>
	protected void addActionTo(SpriteRenderer sp, CCAction upDownSeq, CCAction scaleUpDown, CCAction blackWhite) {
		if (CCActionManager.Instance.NumberOfRunningActionsInTarget(sp) > 0 || CCActionManager.Instance.NumberOfRunningActionsInTarget(sp.transform) > 0) {
			removeActionFrom(sp);
		}

		var stp = sp.transform;
		
		CCActionManager.Instance.AddAction(upDownSeq, stp, false);
		CCActionManager.Instance.AddAction(scaleUpDown, stp, false);
		CCActionManager.Instance.AddAction(blackWhite, sp, false);
	}
	
	/// <summary>
	/// Stops every action on both targets and undoes their effects: color back to white, x and y
	/// scale to defaultScale, and this component's transform to _originalLocalPos through the
	/// overridable setOriginalPos, which subclasses extend to reset their own extra sprites.
	/// </summary>
	protected void removeActionFrom(SpriteRenderer sp, float defaultScale = 1) {
		var stp = sp.transform;
		CCActionManager.Instance.RemoveAllActionsFromTarget(sp);
		CCActionManager.Instance.RemoveAllActionsFromTarget(stp);
		sp.color = Color.white;
		CSTransform.setLocalScaleXY(stp, defaultScale);
		setOriginalPos (_originalLocalPos);
	}
	
	protected virtual void setOriginalPos (Vector3 localPos) {
		transform.localPosition = localPos;
	}
	
	/// <summary>
	/// Callback for the building being left in a right position; puts the sprite back on the Items
	/// layer.
	/// </summary>
	public void checkLayer () {
		setLayeringName("Items");
	}
	
	/// <summary>
	/// Only a successful upgrade swaps in the sprite for the entity's current model.
	/// </summary>
	public virtual void finishUpgrade (bool ok) {
		if (ok) {
			setGraphic();
		}
	}
		
	public virtual void setGraphic (){
		BattleMapGameEntity building = _battleMapEntity;
		
		bool isPVE = false;
		
		// Only in attack, replay and scout is the other player's TID consulted; anywhere else
		// isPVE stays false.
		if( SceneManager.Instance.isAttackOrReplay() || SceneManager.Instance.isScout() ) {
			isPVE = TIDExtensions.isPVE(DataPersistent.Instance.getOtherPlayer().getPlayerInfo().getTID());
		}
		
		Sprite buildingSprite;
		
		if(isPVE) {
			string imageToFind = (building.getCommonModel() as BuildingModel).PVEBuildingImage;
			
			// A PVE model with no PVEBuildingImage falls back to the regular export name.
			if(string.IsNullOrEmpty(imageToFind)){
				imageToFind = building.getCommonModel().getExportName();
			}
			
			buildingSprite = SpriteCache<Prot2DSpriteCache>.Instance.spriteFrameByName ( imageToFind , building.getCommonModel().getExportNameBase());
			
		} else  buildingSprite = SpriteCache<Prot2DSpriteCache>.Instance.spriteFrameByName ( building.getCommonModel().getExportName() , building.getCommonModel().getExportNameBase());
		// Show correct graphic after upgrade
		setGraphic (buildingSprite);
	}
	
	public virtual void setLayeringName (string layer) {
		_spriteRender.sortingLayerName = layer;
		if(cristalSpRenderer != null) {
			cristalSpRenderer.sortingLayerName = layer;
		}
	}
	
	/// <summary>
	/// The crystal keeps its order when the new order is at or above it, else it goes as far below:
	/// current 5 and order 10 gives 10 - 5 = 5, while current 5 and order 3 gives 3 - 2 = 1.
	/// </summary>
	public virtual void setSoringOrder (int order) {
		_spriteRender.sortingOrder = order;
		if(storageSpRenderer != null) {
			storageSpRenderer.sortingOrder = order + 1;
		}
		
		if(cristalSpRenderer != null) {
			int orOrder = cristalSpRenderer.sortingOrder;
			int orderDif = Mathf.Abs(order-orOrder);
			cristalSpRenderer.sortingOrder = order-orderDif;
		}
	}
	
	protected SpriteRenderer cristalSpRenderer;
	protected SpriteRenderer storageSpRenderer;
	
	public virtual void setDestroyedGraphic () {
		
		// The destroyed sprite is looked up under the fixed textures/buildings base, and the
		// BuildingGround layer is applied to the crystal too.
		Sprite destroyedSprite = SpriteCache<Prot2DSpriteCache>.Instance.spriteFrameByName (_battleMapEntity.getCommonModel().getExportNameDestroyed(), "textures/buildings");
		_spriteRender.sprite = destroyedSprite;
		
		setLayeringName("BuildingGround");
	}
	
	/// <summary>
	/// Works before init: if no renderer is cached yet, it is fetched and its current color is kept
	/// as _defaultColor.
	/// </summary>
	public virtual void setGraphic(Sprite sprite) {
		if(_spriteRender == null) {
			_spriteRender = GetComponent<SpriteRenderer>();
			_defaultColor = _spriteRender.color;
		}
		
		_spriteRender.sprite = sprite;
	}
	
	/// <summary>
	/// Does nothing without an entity or controller; otherwise drops the selection callback and,
	/// for buildings and traps, the other three, whichever scene registered them.
	/// </summary>
	public void removeListeners () {
		if (_battleMapEntity != null && _battleMapEntity.getController() != null) {
			_battleMapEntity.getListenersInterface().removeSelectedListener(setSelected);
			
			TID tid = _battleMapEntity.getCommonModel().getTID();
			bool isUpgradableOrTrap = TIDExtensions.isBuilding(tid) || TIDExtensions.isTrap(tid);
			
			if (isUpgradableOrTrap) {
				_battleMapEntity.getListenersInterface().removeFinishUpgradeListener(finishUpgrade);
				_battleMapEntity.getListenersInterface().removeBuildingLeftInARightPositionListener(checkLayer);
				_battleMapEntity.getListenersInterface().removeCanBuildListener(canBuildHandler);
			}
		}
	}

	/// <summary>
	/// Skipped while the application reloads or quits; otherwise a still selected sprite has its
	/// actions stopped and transform restored before the callbacks are removed.
	/// </summary>
	protected virtual void OnDestroy() {
		if (GameApplication.reLoading || GameApplication.quitting) {
			return;
		} 
		
		if (_oldSelected) {
			removeActionFrom(_spriteRender);
		}
		
		removeListeners();
	}
	
	public BattleMapGameEntity getEntity () {
		return _battleMapEntity;
	}
	
	/// <summary>
	/// Moves the renderer to world position finalPos and stores finalPos minus the entity's world
	/// position as the resting position; e.g. entity at (2,1,0) and finalPos (2,1.5,0) store
	/// (0,0.5,0), which setOriginalPos later applies as this transform's localPosition.
	/// </summary>
	public virtual void setPosition(Vector3 finalPos) {
		_originalLocalPos = finalPos - _battleMapEntity.transform.position;
		_spriteRender.transform.position = finalPos;
		
	}
	
}
