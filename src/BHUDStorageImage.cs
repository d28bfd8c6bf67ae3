/*
 * Draws a fill-level image (low, mid or full) over a storage or collector building. The sprite is
 * picked by resource type, building kind and fill, and is offset by level. In the village, fill
 * comes from the building's stored amount over its maximum, refreshed on resource changes,
 * capacity additions and the battle-map-loaded event. Elsewhere, fill comes from the loot left to
 * steal, refreshed by ResourceStolenEvent. Sorting follows the building's own sprite, except while
 * the building is being dragged. Destroying the building unregisters everything and deactivates
 * the image.
 */
using System;
using UnityEngine;

public class BHUDStorageImage : BHUD
{
	public enum TCapacity
	{
		LOW,
		MID,
		FULL
	}

	private SpriteRenderer _graphic;

	private BuildingResource _bRes;

	/// <summary>
	/// Draws one order above the building's first child SpriteRenderer on the same layer;
	/// setPositionInMiddleTop then loads the LOW sprite as the starting image.
	/// </summary>
	public override void init()
	{
		base.init();
		this._graphic = this._bmEntity.GetComponentInChildren<SpriteRenderer>();
		base.GetComponent<SpriteRenderer>().sortingLayerName = this._graphic.sortingLayerName;
		base.GetComponent<SpriteRenderer>().sortingOrder = this._graphic.sortingOrder + 1;
		this.setPositionInMiddleTop();
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += new SceneManager.Loading(this.SceneManager_Instance_OnBattleMapSceneWasLoaded);
	}

	private void SceneManager_Instance_OnBattleMapSceneWasLoaded(GameScene newScene)
	{
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= new SceneManager.Loading(this.SceneManager_Instance_OnBattleMapSceneWasLoaded);
		this.checkCapacity(0, 0);
	}

	public override void setPositionInMiddleTop()
	{
		base.setPositionInMiddleTop();
		this.loadSprite(BHUDStorageImage.TCapacity.LOW);
	}

	public override void unRegisterAllListeners()
	{
		base.unRegisterAllListeners();
		if (!this._bRes.isBuildingCollector() && this._bmEntity.getPlayer().getResourceManager() != null)
		{
			this._bmEntity.getPlayer().getResourceManager().removeListener(this._bRes.getResourceStored(), new ResourceManager.ResourceListener(this.checkCapacity));
		}
		this._bRes.getListenersInterface().removeCanBuildListener(new BuildingControllerListeners.CanBuildListener(this.moving));
		this._bRes.OnAddCapacity -= new AddCapacity(this.checkCapacity);
		BattleMapGameEntity.BuildingDestroyedEvent -= new BuildingDelegate(this.OnBuildingDestroy);
		BattleMapGameEntity.ResourceStolenEvent -= new ResourceStolenDelegate(this.BattleMapGameEntity_ResourceStolenEvent);
	}

	protected override void registerAllListeners()
	{
		this._bRes = (BuildingResource)this._bmEntity;
		// Resource listeners, drag layering and the first fill check are set up only in the
		// village; capacity, destroy and steal events are subscribed in every scene.
		if (SingletonMono<SceneManager>.Instance.isVillage())
		{
			// Collectors skip the player resource listener and are refreshed through OnAddCapacity
			// instead.
			if (!this._bRes.isBuildingCollector())
			{
				this._bmEntity.getPlayer().getResourceManager().addListener(this._bRes.getResourceStored(), new ResourceManager.ResourceListener(this.checkCapacity));
			}
			this._bRes.getListenersInterface().addCanBuildListener(new BuildingControllerListeners.CanBuildListener(this.moving), 1);
			this.checkCapacity(0);
		}
		this._bRes.OnAddCapacity += new AddCapacity(this.checkCapacity);
		BattleMapGameEntity.BuildingDestroyedEvent += new BuildingDelegate(this.OnBuildingDestroy);
		BattleMapGameEntity.ResourceStolenEvent += new ResourceStolenDelegate(this.BattleMapGameEntity_ResourceStolenEvent);
	}

	private void BattleMapGameEntity_ResourceStolenEvent(Building buildingRes, EResource res, int stolen)
	{
		if (buildingRes.getID() == this._bmEntity.getID())
		{
			BuildingResource buildingResource = (BuildingResource)buildingRes;
			this.checkCapacity(buildingResource.getMainStorage().get(), buildingResource.getMainStorage().getMax());
		}
	}

	/// <summary>
	/// While dragging, the image moves to the ItemsGUI layer at order 0. In every other case it
	/// returns to one above the building sprite. Always returns true.
	/// </summary>
	private bool moving(bool canBuild)
	{
		if (canBuild)
		{
			if (SingletonMono<TouchController>.Instance.getState() == TouchController.TouchState.MOVING_BUILDING)
			{
				base.GetComponent<SpriteRenderer>().sortingLayerName = "ItemsGUI";
				base.GetComponent<SpriteRenderer>().sortingOrder = 0;
			}
			else
			{
				base.GetComponent<SpriteRenderer>().sortingLayerName = this._graphic.sortingLayerName;
				base.GetComponent<SpriteRenderer>().sortingOrder = this._graphic.sortingOrder + 1;
			}
		}
		else
		{
			base.GetComponent<SpriteRenderer>().sortingLayerName = this._graphic.sortingLayerName;
			base.GetComponent<SpriteRenderer>().sortingOrder = this._graphic.sortingOrder + 1;
		}
		return true;
	}

	private void OnBuildingDestroy(Building building)
	{
		// A null _bRes also counts as a match, so the image is torn down before any building check
		// is made.
		if (this._bRes == null || building.getID() == this._bRes.getID())
		{
			this.unRegisterAllListeners();
			base.gameObject.SetActive(false);
		}
	}

	private void checkCapacity(int amount)
	{
		this.checkCapacity(0, 0);
	}

	/// <summary>
	/// The arguments are not read; fill is recomputed from the building each time. In the village,
	/// 300 stored of 1000 gives 0.3, which is 30 when compared as a percentage. Outside the
	/// village, the loot still stealable is divided by EffectiveStolen and by storage max, and a
	/// missing gold loot record returns without changing the sprite.
	/// </summary>
	private void checkCapacity(int current, int max)
	{
		this._bRes.getLootCanBeStolen();
		float fill = 1f;
		if (SingletonMono<SceneManager>.Instance.isVillage())
		{
			fill = this._bRes.getStorage(this._bRes.getResourceStored()).get() / (float)this._bRes.getStorage(this._bRes.getResourceStored()).getMax();
		}
		else
		{
			StolenLoot goldLootCanBeStolen = this._bRes.getGoldLootCanBeStolen();
			if (goldLootCanBeStolen == null)
			{
				return;
			}
			int amount = goldLootCanBeStolen.getLootCanBeStolen() - goldLootCanBeStolen.getLootyStolen();
			float storageMax = this._bRes.getStorage(this._bRes.getResourceStored()).getMax();
			fill = amount / goldLootCanBeStolen.EffectiveStolen / storageMax;
		}
		// With, say, a medium threshold of 30 and a full threshold of 80, a value of 30 is LOW, 31
		// to 80 is MID and 81 or more is FULL.
		if (fill * 100f <= BaseModel<GlobalsModel>.FindByName("STORAGE_MEDIUM_START", 1).NumberValue)
		{
			this.loadSprite(BHUDStorageImage.TCapacity.LOW);
		}
		else if (fill * 100f <= BaseModel<GlobalsModel>.FindByName("STORAGE_FULL_START", 1).NumberValue)
		{
			this.loadSprite(BHUDStorageImage.TCapacity.MID);
		}
		else if (fill * 100f > BaseModel<GlobalsModel>.FindByName("STORAGE_FULL_START", 1).NumberValue)
		{
			this.loadSprite(BHUDStorageImage.TCapacity.FULL);
		}
	}

	/// <summary>
	/// Builds names like elixir_storage_mid, gold_mine_low or food_collector_full: the resource
	/// name in lowercase, then storage for non-collectors, mine for gold collectors and collector
	/// for the rest, then the capacity.
	/// </summary>
	private void loadSprite(BHUDStorageImage.TCapacity capacity)
	{
		string spriteName = this._bRes.getResourceStored().ToString().ToLower();
		spriteName = spriteName + "_" + ((!this._bRes.isBuildingCollector()) ? "storage" : ((this._bRes.getResourceStored() != EResource.GOLD) ? "collector" : "mine"));
		spriteName = spriteName + "_" + capacity.ToString().ToLower();
		Sprite sprite = SpriteCache<Prot2DSpriteCache>.Instance.spriteFrameByName(spriteName, "textures/buildings");
		base.GetComponent<SpriteRenderer>().sprite = sprite;
		this.setStoragePosition(capacity);
	}

	/// <summary>
	/// Collectors are offset by resource, and for stones and elixir also by level. An elixir
	/// collector outside levels 1–7, or a collector of any other resource, keeps Vector3.zero.
	/// Non-collector stone storage is offset by level only. Other storages use a LOW table and a
	/// non-LOW table by level.
	/// </summary>
	private void setStoragePosition(BHUDStorageImage.TCapacity capacity)
	{
		Vector3 position = Vector3.zero;
		if (this._bRes.isBuildingCollector())
		{
			if (this._bRes.getResourceStored() == EResource.FOOD)
			{
				position = new Vector3(-0.304f, 0.217f, 0f);
			}
			else if (this._bRes.getResourceStored() == EResource.GOLD)
			{
				position = new Vector3(-0.304f, 0.26f, 0f);
			}
			else if (this._bRes.getResourceStored() == EResource.STONES)
			{
				switch (this._bRes.getCommonModel().getLevel())
				{
				case 4:
				case 5:
					position = new Vector3(-0.281f, 0.274f, 0f);
					break;
				default:
					position = new Vector3(-0.304f, 0.218f, 0f);
					break;
				}
			}
			else if (this._bRes.getResourceStored() == EResource.ELIXIR)
			{
				switch (this._bRes.getCommonModel().getLevel())
				{
				case 1:
					position = new Vector3(-0.261f, 0.226f, 0f);
					break;
				case 2:
					position = new Vector3(-0.235f, 0.267f, 0f);
					break;
				case 3:
				case 4:
				case 5:
					position = new Vector3(-0.22f, 0.316f, 0f);
					break;
				case 6:
				case 7:
					position = new Vector3(-0.22f, 0.353f, 0f);
					break;
				}
			}
		}
		else if (this._bRes.getResourceStored() == EResource.STONES)
		{
			switch (this._bRes.getCommonModel().getLevel())
			{
			case 1:
				position = new Vector3(-0.02f, 0.59f, 0f);
				break;
			case 2:
				position = new Vector3(-0.02f, 0.68f, 0f);
				break;
			default:
				position = new Vector3(-0.02f, 0.68f, 0f);
				break;
			}
		}
		else if (capacity == BHUDStorageImage.TCapacity.LOW)
		{
			switch (this._bRes.getCommonModel().getLevel())
			{
			case 1:
			case 2:
			case 3:
				position = new Vector3(-0.02f, 0.561f, 0f);
				break;
			default:
				position = new Vector3(-0.02f, 0.685f, 0f);
				break;
			}
		}
		else
		{
			switch (this._bRes.getCommonModel().getLevel())
			{
			case 1:
				position = new Vector3(-0.02f, 0.343f, 0f);
				break;
			case 2:
				position = new Vector3(-0.02f, 0.369f, 0f);
				break;
			case 3:
				position = new Vector3(-0.02f, 0.41f, 0f);
				break;
			case 4:
				position = new Vector3(-0.02f, 0.51f, 0f);
				break;
			case 5:
				position = new Vector3(-0.02f, 0.56f, 0f);
				break;
			case 6:
				position = new Vector3(-0.02f, 0.61f, 0f);
				break;
			case 7:
				position = new Vector3(-0.02f, 0.64f, 0f);
				break;
			case 8:
				position = new Vector3(-0.02f, 0.68f, 0f);
				break;
			default:
				position = new Vector3(-0.02f, 0.68f, 0f);
				break;
			}
		}
		// LOW is lifted 0.03 more; for example, a level 2 gold storage at LOW ends at y 0.561 +
		// 0.03 = 0.591.
		if (capacity == BHUDStorageImage.TCapacity.LOW)
		{
			position += Vector3.up * 0.03f;
		}
		base.transform.localPosition = position;
	}

	private void OnDestroy()
	{
		if (GameApplication.reLoading || GameApplication.quitting)
		{
			return;
		}
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= new SceneManager.Loading(this.SceneManager_Instance_OnBattleMapSceneWasLoaded);
		this.unRegisterAllListeners();
	}
}
