/*
 * Makes the buildings of the battle map. The building class comes from the building's TID: the
 * town hall, storages and collectors, army camps and the support camp, the production buildings
 * (barrack, beastiary, hero altar, spell house, attack station, research labs), the worker hut,
 * walls, and the defenses: towers that shoot projectiles, area and bomb towers, the mana charge
 * ray tower, the ice beam tower, the booster, the anti-magic flare tower and the chain lighting
 * tower.
 *
 * A building is a copy of the building prefab with a "Sprite" child (its renderer and graphic);
 * after init its controller is set up, its graphic and animations are loaded, and the pieces that
 * hang from it are added: range rings in battle, scouting and the village, the charge gauge of
 * the mana charge tower in battle, the village GUI and the construction posts.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingFactory
{
	private ComplementFactory complementFactory;
	private Transform container;
	private GameObject buildingRef;
	private List<GameObject> created;

	public BuildingFactory(ComplementFactory complementFactory, Transform container)
	{
		this.complementFactory = complementFactory;
		this.container = container;
		buildingRef = Resources.Load<GameObject>(ResourcePaths.buildingRefPath);
		created = new List<GameObject>();
	}

	//-----------------------------------------------------------------------------------
	public Building createBuilding(BattleMap world, BuildingModel model, Player p, Point cell, int id, bool readyForBattle)
	{
		GameObject obj = Object.Instantiate(buildingRef);
		obj.transform.SetParent(container);
		obj.name = model.Name;
		obj.SetActive(true);

		Transform sprite = prepareSprite(obj, model.TID);
		Building building = addBuildingComponent(obj, model.TID);
		if (building is Wall)
		{
			((Wall)building).setGraphics(sprite.GetComponent<BuildingWallGraphic>());
		}
		building.init(world, model, p, cell, id, readyForBattle);
		if (building.getController() != null)
		{
			building.getController().init(building);
		}

		setSprite(sprite, building);

		SceneManager scene = SingletonMono<SceneManager>.Instance;
		if (scene.isVillage())
		{
			ComplementFactory.attachVillageEntityGUI(obj, building, true);
			ComplementFactory.addRanges(obj, building, model);
		}
		else if (scene.isAttackOrReplay() || scene.isScout())
		{
			ComplementFactory.addRanges(obj, building, model);
			if (model.TID == TID.TID_BUILDING_MANA_CHARGE_TOWER)
			{
				complementFactory.addManaChargeAmount((RayDefenseBuilding)building);
			}
		}
		complementFactory.initConstructionPost(building);

		created.Add(obj);
		return building;
	}

	// Forgets the buildings made so far (the battle map destroys them with its players).
	public void clear()
	{
		created.Clear();
	}

	//-----------------------------------------------------------------------------------
	// The building class of each TID.
	private static Building addBuildingComponent(GameObject obj, TID tid)
	{
		switch (tid)
		{
			case TID.TID_BUILDING_TOWN_HALL:
				return add<TownHall>(obj);
			case TID.TID_BUILDING_FOOD_COLLECTOR:
			case TID.TID_BUILDING_FOOD_STORAGE:
			case TID.TID_BUILDING_GOLD_MINE:
			case TID.TID_BUILDING_GOLD_STORAGE:
			case TID.TID_BUILDING_MANA_STORAGE:
			case TID.TID_BUILDING_STONE_STORAGE:
			case TID.TID_BUILDING_STONE_COLLECTOR:
			case TID.TID_BUILDING_GEM_COLLECTOR:
				return add<BuildingResource>(obj);
			case TID.TID_BUILDING_ARMY_CAMP:
			case TID.TID_BUILDING_PVE_DEFENSE_ARMY:
				return add<DefenseArmy>(obj);
			case TID.TID_BUILDING_SUPPORT_ARMY:
			case TID.TID_BUILDING_ALLIANCE_CASTLE:
				return add<SupportArmy>(obj);
			case TID.TID_BUILDING_FLAG_CAMP:
				return add<ArmyCamp>(obj);
			case TID.TID_BUILDING_BARRACK:
				return add<Barrack>(obj);
			case TID.TID_BUILDING_BEASTIARY:
				return add<Beastiary>(obj);
			case TID.TID_BUILDING_HERO_ALTAR:
				return add<HeroAltar>(obj);
			case TID.TID_BUILDING_SPELL_HOUSE:
				return add<SpellHouse>(obj);
			case TID.TID_BUILDING_ATTACK_STATION:
				return add<AttackStation>(obj);
			case TID.TID_BUILDING_LABORATORY:
			case TID.TID_BUILDING_RESEARCH_LAB:
			case TID.TID_BUILDING_SPECIAL_RESEARCH_LAB:
				return add<ResearchLab>(obj);
			case TID.TID_BUILDING_WORKER:
				return add<WorkerBuilding>(obj);
			case TID.TID_BUILDING_WALL:
			case TID.TID_BUILDING_STONE_WALL:
				return add<Wall>(obj);

			// defenses
			case TID.TID_BUILDING_BOMB_TOWER:
			case TID.TID_BUILDING_HEALING_TOTEM:
				return add<AoEDefenseBuilding>(obj);
			case TID.TID_BUILDING_MANA_CHARGE_TOWER:
				return add<RayDefenseBuilding>(obj);
			case TID.TID_BUILDING_ICE_BEAM_TOWER:
				return add<PointAndRayDefenseBuilding>(obj);
			case TID.TID_BUILDING_BOOSTER_TOWER:
				return add<BoosterTower>(obj);
			case TID.TID_BUILDING_AIR_FLARE_TOWER:
				return add<AntiMagicDefenseBuilding>(obj);
			case TID.TID_BUILDING_DOOM_TOWER:
				return add<ChainLightingDefenseBuilding>(obj);
		}

		if (tid.isBuildingDefense())
		{
			// cannons, archer towers, mortars, air defenses ...: they shoot their projectile
			return add<DefenseBuilding>(obj);
		}
		return add<Building>(obj);
	}

	private static T add<T>(GameObject obj) where T : Building
	{
		T building = obj.GetComponent<T>();
		if (building == null)
		{
			building = obj.AddComponent<T>();
		}
		return building;
	}

	//-----------------------------------------------------------------------------------
	// The "Sprite" child that the building's animator and graphic work on (and the extra
	// sprites that the town hall's graphic shows), ready before the building wakes up.
	private static Transform prepareSprite(GameObject obj, TID tid)
	{
		Transform sprite = obj.transform.Search("Sprite");
		if (sprite == null)
		{
			GameObject go = new GameObject("Sprite");
			go.transform.SetParent(obj.transform);
			sprite = go.transform;
		}
		if (sprite.GetComponent<SpriteRenderer>() == null)
		{
			sprite.gameObject.AddComponent<SpriteRenderer>();
		}

		if (tid == TID.TID_BUILDING_TOWN_HALL)
		{
			childSprite(obj.transform, "HonorTHDecBackSprite");
			childSprite(obj.transform, "HonorTHDecMiddleSprite");
			childSprite(obj.transform, "HonorTHDecTopSprite");
		}
		if (tid.isBuildingResource())
		{
			childSprite(sprite, "StorageImage");
		}
		if (tid == TID.TID_BUILDING_MANA_CHARGE_TOWER)
		{
			childSprite(sprite, "MCSprite");
		}

		if (sprite.GetComponent<BuildingGraphic>() == null)
		{
			if (tid == TID.TID_BUILDING_TOWN_HALL)
			{
				sprite.gameObject.AddComponent<BuildingTHGraphic>();
			}
			else if (tid == TID.TID_BUILDING_WALL || tid == TID.TID_BUILDING_STONE_WALL)
			{
				sprite.gameObject.AddComponent<BuildingWallGraphic>();
			}
			else
			{
				sprite.gameObject.AddComponent<BuildingGraphic>();
			}
		}
		return sprite;
	}

	private static void childSprite(Transform parent, string name)
	{
		Transform child = parent.Search(name);
		if (child == null)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent);
			child = go.transform;
		}
		if (child.GetComponent<SpriteRenderer>() == null)
		{
			child.gameObject.AddComponent<SpriteRenderer>();
		}
	}

	// The building's picture (or animations), standing on the lower right corner of its
	// footprint and drawn in the order of its depth on the map.
	private static void setSprite(Transform sprite, Building building)
	{
		BuildingGraphic graphic = sprite.GetComponent<BuildingGraphic>();
		graphic.init(building);
		building.loadAnimations();

		Point anchorCell = building.cell + new Point(building.width - 1, 0);
		Vector2 position = GridExtensions.gridSpaceToWorldSpace(anchorCell, Constants.BATTLE_MAP_GRID_SPACE);
		CSTransform.setPosition(sprite, position);

		SpriteRenderer renderer = sprite.GetComponent<SpriteRenderer>();
		float height = renderer.sprite != null ? renderer.sprite.bounds.size.y : building.spriteHeight;
		graphic.setSoringOrder(TileUtils.calculateLayerSortingOrder(position.y + height / 2f));
	}
}
