/*
 * Shows an upgrade-available marker over a building or trap only while an upgrade could start
 * right now, and destroys the marker once the entity reaches its last level. init subscribes to
 * the battle-map-loaded event, or calls the handler at once when no scene is loading; the handler
 * then unsubscribes itself, so listener setup runs a single time. After setup, every resource,
 * builder, town-level and upgrade event funnels into checkIfShow, which re-tests all conditions.
 * While the building is being dragged, a repeating timer keeps re-sorting the marker against
 * nearby tiles.
 */
using System;
using UnityEngine;

public class BHUDSignalCanUpgrade : BHUD
{
	private bool _enoughLevel;

	private bool _freeBuilder;

	private bool _enoughCost;

	private bool _secondResourceRegister;

	private bool _moving;

	/// <summary>
	/// Hides the marker at the end, so it stays hidden until checkIfShow finds every condition met.
	/// </summary>
	public override void init()
	{
		base.init();
		this.setPositionInMiddleTop();
		SpriteRenderer spriteRenderer = base.GetComponent<SpriteRenderer>();
		spriteRenderer.sortingOrder = 1;
		spriteRenderer.color = Color.white;
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += new SceneManager.Loading(this.battleMapLoaded);
		if (!SingletonMono<SceneManager>.Instance.isLoadingScene())
		{
			this.battleMapLoaded(null);
		}
		this.hide();
	}

	public override void setPositionInMiddleTop()
	{
		// Traps are placed on the grid, one cell up and at the right edge of their collision area;
		// all other entities are cast to Building and placed above their bottom centre.
		if (this._bmEntity.getCommonModel().getTID().isTrap())
		{
			Point p = this._bmEntity.calculateAndGetCollisionPivot() + new Point(this._bmEntity.cellsCollW - 1, 1);
			base.transform.position = p.gridSpaceToWorldSpace(Constants.BATTLE_MAP_GRID_SPACE);
		}
		else
		{
			Building building = (Building)this._bmEntity;
			CSTransform.setPosition(base.transform, building.getBottomCenter() + new Vector2(0f, building.buildingModel.StartOffsetY));
		}
	}

	/// <summary>
	/// Runs once. An entity already at its last level gets no listeners and its marker is
	/// destroyed, because it can never upgrade again.
	/// </summary>
	private void battleMapLoaded(GameScene gameScene)
	{
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= new SceneManager.Loading(this.battleMapLoaded);
		if (this._bmEntity.getCommonModel().getLastLevel().getLevel() != this._bmEntity.getCommonModel().getLevel())
		{
			ResourceManager resourceManager = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager();
			EResource resourceCost = this._bmEntity.getCommonModel().getResourceCost();
			resourceManager.addListener(resourceCost, new ResourceManager.ResourceListener(this.changeInResource));
			resourceManager.addListener(EResource.BUILDER, new ResourceManager.ResourceListener(this.changeInBuilders));
			this._bmEntity.getListenersInterface().addStartUpgradeListener(new BuildingControllerListeners.StartUpgradeListener(this.handleStartUpgrade));
			this._bmEntity.getListenersInterface().addFinishUpgradeListener(new BuildingControllerListeners.FinishUpgradeListener(this.handleFinishUpgrade));
			// The can-build callback only starts the drag re-sorting loop in moving; its return
			// value is always true.
			this._bmEntity.getListenersInterface().addCanBuildListener(new BuildingControllerListeners.CanBuildListener(this.canBuildHandler), 0);
			Singleton<BuildingManager>.Instance.OnTownLevelChange += new BuildingManager.ChangeInTownHallLevel(this.handleTownLevelChange);
			this.setLayering();
			this.checkIfShow();
		}
		else
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	public override void unRegisterAllListeners()
	{
		// Entity-side listeners are removed only when the entity and its listener interface exist.
		// The town-level handler is removed in every case.
		if (this._bmEntity != null && this._bmEntity.getListenersInterface() != null)
		{
			this._bmEntity.getListenersInterface().removeStartUpgradeListener(new BuildingControllerListeners.StartUpgradeListener(this.handleStartUpgrade));
			this._bmEntity.getListenersInterface().removeFinishUpgradeListener(new BuildingControllerListeners.FinishUpgradeListener(this.handleFinishUpgrade));
			this._bmEntity.getListenersInterface().removeCanBuildListener(new BuildingControllerListeners.CanBuildListener(this.canBuildHandler));
			EResource resourceCost = this._bmEntity.getCommonModel().getResourceCost();
			if (Singleton<DataPersistent>.Instance != null && Singleton<DataPersistent>.Instance.getMainPlayer() != null)
			{
				Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().removeListener(resourceCost, new ResourceManager.ResourceListener(this.changeInResource));
				Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().removeListener(EResource.BUILDER, new ResourceManager.ResourceListener(this.changeInBuilders));
			}
		}
		Singleton<BuildingManager>.Instance.OnTownLevelChange -= new BuildingManager.ChangeInTownHallLevel(this.handleTownLevelChange);
	}

	/// <summary>
	/// The _moving flag keeps a second timer chain from starting while one is already running.
	/// </summary>
	private bool canBuildHandler(bool canBuild)
	{
		if (!this._moving)
		{
			this.moving();
		}
		return true;
	}

	/// <summary>
	/// Re-sorts, then schedules itself again after about 0.1 s for as long as the touch state is
	/// MOVING_BUILDING. When the drag ends, the flag clears and the chain stops.
	/// </summary>
	public void moving()
	{
		this._moving = true;
		this.setLayering();
		if (SingletonMono<TouchController>.Instance.getState() == TouchController.TouchState.MOVING_BUILDING)
		{
			SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 0.10000000149011612, new InvokeTimeFinish(new Battle(this.moving)), 0.1f, 1f);
		}
		else
		{
			this._moving = false;
		}
	}

	public override void show()
	{
		// Walls, stone walls and gem collectors never show this marker, even if show is called
		// directly.
		if (this._bmEntity.getCommonModel().getTID() != TID.TID_BUILDING_WALL && this._bmEntity.getCommonModel().getTID() != TID.TID_BUILDING_STONE_WALL && this._bmEntity.getCommonModel().getTID() != TID.TID_BUILDING_GEM_COLLECTOR)
		{
			base.show();
			SpriteRenderer spriteRenderer = base.GetComponent<SpriteRenderer>();
			spriteRenderer.enabled = true;
		}
	}

	public override void hide()
	{
		base.hide();
	}

	public override bool isVisible()
	{
		return base.isVisible() && base.GetComponent<SpriteRenderer>().enabled;
	}

	private void handleTownLevelChange(int level)
	{
		this.checkIfShow();
	}

	private void handleStartUpgrade()
	{
		this.checkIfShow();
	}

	private void handleFinishUpgrade(bool ok)
	{
		if (this._bmEntity.getCommonModel().getLevel() == this._bmEntity.getCommonModel().getLastLevel().getLevel())
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
		else
		{
			this.checkIfShow();
		}
	}

	public void changeInResource(int currentValue, int maxValue)
	{
		this.checkIfShow();
	}

	public void changeInBuilders(int currentValue, int maxValue)
	{
		this.checkIfShow();
	}

	/// <summary>
	/// Visible only when all four tests pass; for example, enough gold but no free builder hides
	/// it. The isVisible check keeps show from being repeated while already shown.
	/// </summary>
	public void checkIfShow()
	{
		if (this._bmEntity.getCommonModel().getTID() != TID.TID_BUILDING_WALL && this._bmEntity.getCommonModel().getTID() != TID.TID_BUILDING_STONE_WALL && this._bmEntity.getCommonModel().getTID() != TID.TID_BUILDING_GEM_COLLECTOR)
		{
			if (this.haveCondition() && this.haveResources() && this.haveBuilder() && this.haveLevel())
			{
				if (!this.isVisible())
				{
					this.show();
				}
			}
			else
			{
				this.hide();
			}
		}
		else
		{
			this.hide();
		}
	}

	/// <summary>
	/// Pre-creating, creating and upgrading each block the marker, since none of them allows
	/// starting an upgrade.
	/// </summary>
	private bool haveCondition()
	{
		bool preCreating = this._bmEntity.getController().isPreCreating();
		bool creating = this._bmEntity.getController().isCreating();
		bool upgrading = this._bmEntity.getController().isUpgrading();
		bool result = !preCreating && !upgrading && !creating;
		return result;
	}

	private bool haveResources()
	{
		int currentValue = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getCurrentValue(this._bmEntity.getCommonModel().getResourceCost());
		bool result = false;
		try
		{
			// If the cost lookup throws, the error is logged and the result stays false, so the
			// marker hides instead of crashing the handler.
			result = (this._bmEntity.getCommonModel().getUpgradeCost() <= currentValue);
		}
		catch (Exception ex)
		{
			Debug.LogError("e " + ex);
		}
		return result;
	}

	private bool haveBuilder()
	{
		bool result = Singleton<Requirements>.Instance.thereAreFreeBuilder();
		return result;
	}

	private bool haveLevel()
	{
		bool result = false;
		// At the last level this returns false without asking Requirements; otherwise the town
		// hall level must allow the next level.
		if (this._bmEntity.getCommonModel().getLevel() < this._bmEntity.getCommonModel().getLastLevel().getLevel())
		{
			result = Singleton<Requirements>.Instance.haveEnoughBuildingLevel(this._bmEntity.getCommonModel(), TID.TID_BUILDING_TOWN_HALL, false);
		}
		return result;
	}

	private void setLayering()
	{
		SpriteRenderer spriteRenderer = base.GetComponent<SpriteRenderer>();
		spriteRenderer.sortingLayerName = "Items";
		Transform transform = base.GetComponent<Transform>();
		// Sorting uses the sprite's bottom edge, which is its position minus half its height, so
		// the marker layers like the tile row it stands on.
		Vector3 p = transform.position - new Vector3(0f, spriteRenderer.sprite.bounds.size.y / 2f);
		int layerSortingOrder = TileUtils.calculateLayerSortingOrder(p.y);
		spriteRenderer.sortingOrder = layerSortingOrder;
	}

	protected override void OnDestroy()
	{
		// During a reload or quit, the method returns before unsubscribing or calling the base
		// OnDestroy.
		if (GameApplication.reLoading || GameApplication.quitting)
		{
			return;
		}
		Singleton<BuildingManager>.Instance.OnTownLevelChange -= new BuildingManager.ChangeInTownHallLevel(this.handleTownLevelChange);
		base.OnDestroy();
		this.unRegisterAllListeners();
	}
}
