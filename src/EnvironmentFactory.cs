/*
 * Builds, restyles and releases environment entities from three prefab pools, with the pool chosen
 * by model TID. createEnvEntity takes a pooled object, initialises the entity and its controller,
 * sets its state, applies sprites and then, for models with HasGround, adds an environment ground
 * through CellsFactory.createGround. Forest TIDs fill up to four area renderers, and other TIDs
 * use a single "Sprite" child. changeEntityState re-runs the sprite setup so state-based sprites
 * follow the new state. free uses the same TID mapping to return the object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EnvironmentFactory
{
	/// <summary>
	/// The pools must be registered here before createEnvEntity or free can use them.
	/// </summary>
	public EnvironmentFactory(Transform container)
	{
		initThePools(container);
	}

	void initThePools(Transform container)
	{
		GameObject envTreePrefab = Resources.Load<GameObject>("items/environment/environment/TreePrefab");
		GameObject envWaterPrefab = Resources.Load<GameObject>("items/environment/environment/WaterPrefab");
		GameObject envForestPrefab = Resources.Load<GameObject>("items/environment/environment/ForestPrefab");
		PoolSystem.initPrefabPool("TreePool", envTreePrefab, container,0, 30);
		PoolSystem.initPrefabPool("WaterPool", envWaterPrefab, container, 0, 300);
		PoolSystem.initPrefabPool("ForestPool", envForestPrefab, container, 0, 52);

	}

	/// <summary>
	/// The state is set before setSprite because dynamic sprite names are built from entityState.
	/// </summary>
	public EnvironmentEntity createEnvEntity(EnvironmentModel model, Player p, Point cell, BattleMap world, int ID, EntityProcessor.EntityState eState)
	{
		string poolName = getPoolName(model);
		GameObject envEntityObj = PoolSystem.newObject(poolName);
		envEntityObj.name = model.Name;
		EnvironmentEntity envEntity = envEntityObj.GetComponent<EnvironmentEntity>();
		envEntity.init(world, model, p, cell, ID);
		if (envEntity.getController() != null)
		{
			envEntity.getController().init(envEntity);
		}
		envEntity.setEntityState(eState);

		bool isInVillage = SingletonMono<SceneManager>.Instance.isVillage();

		setSprite(envEntityObj, envEntity, cell);

		if (model.HasGround)
			createGround(envEntity);

		return envEntity;
	}

	public void changeEntityState(EnvironmentEntity envEntity, EntityProcessor.EntityState newState)
	{
		envEntity.setEntityState(newState);
		setSprite(envEntity.gameObject, envEntity, envEntity.cell);
	}

	void setSprite(GameObject obsStructureGObj, EnvironmentEntity envEntity, Point cell)
	{
		EnvironmentModel model = envEntity.envModel;
		// These three TIDs are the same set that getPoolName sends to "ForestPool".
		if (TID.TID_ENV_FOREST_1 == model.TID || TID.TID_ENV_FOREST_2 == model.TID || TID.TID_ENV_FOREST_3 == model.TID)
		{
			setForestSprite(obsStructureGObj, envEntity, cell);
		} else
		{
			setOtherSprite(obsStructureGObj, envEntity, cell);
		}
	}

	void setForestSprite(GameObject obsStructureGObj, EnvironmentEntity envEntity, Point cell)
	{
		EnvironmentModel model = envEntity.envModel;
		Sprite spriteToRender = SpriteCache<Prot2DSpriteCache>.Instance.spriteFrameByName(model.ExportName,model.ExportNameBase);
		Point nwCorner = new Point();
		Point size = new Point();
		int areasCount = 4;
		// The post-decrement visits areas 3, 2, 1 and 0, casting each index to EnvEntityArea.
		while (areasCount-- > 0)
		{
			var trNode = (EnvironmentEntity.EnvEntityArea)areasCount;
			bool active = envEntity.needToBlockArea(trNode);
			SpriteRenderer sr = envEntity.envEntityAreaSprites[areasCount];
			// The assignment both enables or disables the renderer and tests the result. Only
			// active areas get a sorting order, taken from the world y of the block's NW corner.
			// Inactive areas still receive the sprite and a BuildingGraphic init.
			if (sr.enabled = active)
			{
				envEntity.getBlockArea(trNode, ref nwCorner, ref size);
				sr.sortingOrder = TileUtils.calculateLayerSortingOrder(nwCorner.gridSpaceToWorldSpace(Constants.BATTLE_MAP_GRID_SPACE).y);
			}
			sr.sprite = spriteToRender;
			initBuildingGraphic(envEntity, sr.gameObject);
		}
	}

	/// <summary>
	/// Collects renderers from children of "Trees" named after each area plus "Sprite", in the
	/// order 3 to 0, and skips missing children. The list can therefore be shorter than four, and
	/// its indices need not match area values.
	/// </summary>
	IList<SpriteRenderer> getSpriteRenderers(EnvironmentEntity envEntity)
	{
		int areasCount = 4;
		Transform treesRootT = envEntity.transform.Search("Trees");
		IList<SpriteRenderer> areaSpriteRenderers = new List<SpriteRenderer>(areasCount);
		while (areasCount-- > 0)
		{
			var trNode = (EnvironmentEntity.EnvEntityArea)areasCount;
			string nextNodeFullName = trNode + "Sprite";
			Transform nextChild = treesRootT.Find(nextNodeFullName);
			if (nextChild != null)
			{
				areaSpriteRenderers.Add(nextChild.GetComponent<SpriteRenderer>());
			}
		}
		return areaSpriteRenderers;
	}

	/// <summary>
	/// Non-forest models are left alone. In PVE the VolcanoExportName is used when it is non-empty,
	/// otherwise ExportName. Renderers are found by child name under "Trees", and missing ones are
	/// skipped.
	/// </summary>
	public void updateForestSprite(EnvironmentEntity envEntity, bool isPVE)
	{
		EnvironmentModel model = envEntity.envModel;
		if (TID.TID_ENV_FOREST_1 == model.TID || TID.TID_ENV_FOREST_2 == model.TID || TID.TID_ENV_FOREST_3 == model.TID)
		{
			string resourceName = string.Empty;
			if (!isPVE)
			{
				resourceName = model.ExportName;
			}
			else
			{
				resourceName = !string.IsNullOrEmpty(model.VolcanoExportName) ? model.VolcanoExportName : model.ExportName;
			}


			Sprite spriteToRender =  SpriteCache<Prot2DSpriteCache>.Instance.spriteFrameByName(resourceName,model.ExportNameBase);

			int areasCount = 4;
			Transform treesRootT = envEntity.transform.Search("Trees");
			while (areasCount-- > 0)
			{
				var trNode = (EnvironmentEntity.EnvEntityArea)areasCount;
				string nextNodeFullName = trNode + "Sprite";
				Transform nextChild = treesRootT.Find(nextNodeFullName);
				if (nextChild != null)
				{
					SpriteRenderer sr = nextChild.GetComponent<SpriteRenderer>();
					sr.sprite = spriteToRender;
				}
			}
		}
	}

	/// <summary>
	/// Places the "Sprite" child at the blocking center, lowered by a quarter of the sprite height;
	/// a sprite 2 units tall is shifted down 0.5. The sprite must already be assigned, which
	/// setOtherSprite does before calling this.
	/// </summary>
	void setSpritePosition(EnvironmentEntity envEntity)
	{
		SpriteRenderer sr = envEntity.transform.Search<SpriteRenderer>("Sprite");
		Point envSize = new Point(envEntity.envModel.EnvWidth, envEntity.envModel.EnvHeight);
		int mapSizeSum = envEntity.width / 2 - envSize.x / 2;
		int heightSum = envEntity.height / 2 - envSize.y / 2;
		Point midEntityArea = new Point(mapSizeSum, heightSum);
		Point leftCorner = envEntity.cell + midEntityArea; // SW corner
		Point sum = leftCorner + new Point(envEntity.envModel.EnvWidth - 1, 0);    // SE corner
		float height = sr.sprite.bounds.size.y;
		sr.transform.setPosition(envEntity.getBlockingCenter() - new Vector2(0, height) / 4);
	}

	void setOtherSprite(GameObject obsStructureGObj, EnvironmentEntity envEntity, Point cell)
	{
		EnvironmentModel model = envEntity.envModel;
		Transform treeT = obsStructureGObj.transform.Find("Sprite");
		SwapVisibilityHelper.setVisibleRecursive(treeT, true);

		string resourceName = null;
		if (envEntity.envModel.DynamicSprite)
		{
			// With DynamicSprite the frame name is ExportName, "_", then the lowercased state
			// name, so each state needs its own frame.
			string stateSpritePostfix = envEntity.entityState.ToString().ToLower();
			resourceName = model.ExportName + "_" + stateSpritePostfix;
		} else
		{
			resourceName = model.ExportName;
		}
		Sprite spriteToRender = SpriteCache<Prot2DSpriteCache>.Instance.spriteFrameByName(resourceName,model.ExportNameBase);

		SpriteRenderer sr = treeT.GetComponent<SpriteRenderer>();
		sr.sprite = spriteToRender;

		// The sorting order is taken from the world y of the entity's cell.
		sr.sortingOrder = TileUtils.calculateLayerSortingOrder(cell.gridSpaceToWorldSpace(Constants.BATTLE_MAP_GRID_SPACE).y);
		// Water sits at the cell position plus the same shift CellsFactory uses, on the ground
		// layer. Every other model is centered on its blocking area on the "Items" layer.
		if (envEntity.envModel.TID == TID.TID_ENV_WATER)
		{
			Vector2 gridPos = cell.gridSpaceToWorldSpace(Constants.BATTLE_MAP_GRID_SPACE) + new Vector2(0.41250f, 0);
			treeT.setPosition(gridPos);
			sr.sortingLayerName = "BuildingGround";
		} else
		{
			setSpritePosition(envEntity);
			sr.sortingLayerName = "Items";
		}

		// Here only interactable models get a BuildingGraphic init, while setForestSprite
		// initialises every area.
		if (model.Interactuable)
			initBuildingGraphic(envEntity, treeT.gameObject);
	}

	void createGround(EnvironmentEntity envEntity)
	{
		 CellsFactory.createGround(envEntity, true);
	}

	/// <summary>
	/// The object must carry a BuildingGraphic component.
	/// </summary>
	void initBuildingGraphic(EnvironmentEntity envEntity, GameObject gameObj)
	{
		BuildingGraphic grafic = gameObj.GetComponent<BuildingGraphic>();
		grafic.init(envEntity);
	}


	public void free(EnvironmentEntity envEntity)
	{
		string poolName = getPoolName(envEntity.envModel);
		PoolSystem.free(poolName, envEntity.gameObject);
	}

	/// <summary>
	/// Rocks share "TreePool", and the extra protection spawn area shares "WaterPool". An unmapped
	/// TID throws, so both createEnvEntity and free fail before touching any pool.
	/// </summary>
	string getPoolName(EnvironmentModel model)
	{
		
		string poolName = null;
		switch (model.TID)
		{
		case TID.TID_ENV_FOREST_1:
		case TID.TID_ENV_FOREST_2:
		case TID.TID_ENV_FOREST_3:
			poolName = "ForestPool";
			break;
		case TID.TID_ENV_TREE_BIG:
		case TID.TID_ENV_TREE_SMALL_1:
		case TID.TID_ENV_TREE_SMALL_2:
		case TID.TID_ENV_STONE_BIG_1:
		case TID.TID_ENV_STONE_BIG_2:
		case TID.TID_ENV_STONE_SMALL_1:
		case TID.TID_ENV_GOLD_ROCK:
		case TID.TID_ENV_FOOD_ROCK:
		case TID.TID_ENV_GOLDFOOD_ROCK:
			poolName = "TreePool";
			break;
		case TID.TID_ENV_WATER:
		case TID.TID_ENV_EXTRA_PROTECTION_SPAWN_AREA:
			poolName = "WaterPool";
			break;
		default:
			throw new NotImplementedException("The new envirorment doesnt not have a pool assigned: " + model.Name);
		}
	
		return poolName;
	}
}
