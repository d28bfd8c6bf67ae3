/*
 * Adds to the entities of the battle map the pieces that hang from them: the rings of their
 * attack range (what a selected defense or trap reaches; anti-magic towers show theirs during a
 * battle), the charge gauge of a mana charge tower, the village GUI holder over a building, the
 * construction posts shown while it is built or upgraded, and the hit-point bars of units and
 * heroes.
 */
using UnityEngine;
using UnityEngine.UI;

public class ComplementFactory
{
	private const int POLES_POOL_SIZE = 16;
	private const float HP_BAR_HEIGHT = 0.2f;

	public ComplementFactory()
	{
		// a pool for this map: the posts pooled for an earlier one went with its scene
		GameObject poleRef = Resources.Load<GameObject>(ResourcePaths.constructingPostsRefPath);
		PoolSystem.initBuildingConstructionPolesPrefabPool(poleRef, null, 0, POLES_POOL_SIZE);
	}

	//-----------------------------------------------------------------------------------
	// The range rings of an entity that reaches out (defenses, traps): hidden until it is
	// selected. Defense buildings get a ring for their maximum range and one for their minimum.
	public static void addRanges(GameObject obj, BattleMapGameEntity entity, ICommonModel model)
	{
		int maxRange = model.getMaxRange();
		if (maxRange <= 0)
		{
			return;
		}
		int width = entity.cellsCollW;
		VillageObjectRange max = createRange(obj.transform, entity, "MaxRange", maxRange, width, false);

		DefenseBuilding defense = entity as DefenseBuilding;
		if (defense != null)
		{
			defense.MaxRange = max;
			int minRange = model.getMinRange();
			if (minRange > 0)
			{
				defense.MinRange = createRange(obj.transform, entity, "MinRange", minRange, width, true);
			}
			return;
		}

		Trap trap = entity as Trap;
		if (trap != null)
		{
			trap.Range = max;
		}
	}

	private static VillageObjectRange createRange(Transform parent, BattleMapGameEntity entity, string name, int range, int width, bool reversed)
	{
		GameObject template = Resources.Load<GameObject>("items/complements/range/Range");
		GameObject rangeObj = Object.Instantiate(template);
		rangeObj.name = name;
		rangeObj.transform.SetParent(parent);
		CSTransform.setPosition(rangeObj.transform, entity.getBlockingCenter());

		if (rangeObj.GetComponent<LineRenderer>() == null)
		{
			rangeObj.AddComponent<LineRenderer>();
		}
		VillageObjectRange ring = rangeObj.GetComponent<VillageObjectRange>();
		if (ring == null)
		{
			ring = rangeObj.AddComponent<VillageObjectRange>();
		}
		ring.Init(range, width, reversed);
		return ring;
	}

	// The gauge over a mana charge tower that fills with its charge phases.
	public void addManaChargeAmount(RayDefenseBuilding tower)
	{
		GameObject template = Resources.Load<GameObject>(ResourcePaths.manaChargeTowerAmountRefPath);
		GameObject gauge = Object.Instantiate(template);
		gauge.name = "ManaChargeTowerAmountSprite";
		gauge.transform.SetParent(tower.transform);
		Vector2 top = tower.getBlockingCenter() + new Vector2(0f, tower.spriteHeight);
		CSTransform.setPosition(gauge.transform, top);

		ManaChargePhaseAmountDefBuilding amount = gauge.GetComponent<ManaChargePhaseAmountDefBuilding>();
		if (amount == null)
		{
			amount = gauge.AddComponent<ManaChargePhaseAmountDefBuilding>();
		}
		amount.init(tower);
	}

	//-----------------------------------------------------------------------------------
	// The holder of the entity's village GUI (names, bars, signals): over the top of the
	// entity's sprite, or on its middle when onTop is false.
	public static void attachVillageEntityGUI(GameObject obj, BattleMapGameEntity entity, bool onTop)
	{
		GameObject template = Resources.Load<GameObject>(ResourcePaths.villageEntityGUIRefPath);
		GameObject gui = Object.Instantiate(template);
		gui.name = "VillageEntityGUI";
		gui.transform.SetParent(obj.transform);
		Vector2 pos = entity.getBlockingCenter();
		if (onTop)
		{
			pos += new Vector2(0f, entity.spriteHeight * 0.5f);
		}
		CSTransform.setPosition(gui.transform, pos);
	}

	//-----------------------------------------------------------------------------------
	// The posts of the entity's building site: a holder that shows them while the entity is
	// created, upgraded, removed or repaired.
	public void initConstructionPost(BattleMapGameEntity entity)
	{
		Transform posts = entity.transform.Search("ConstructingPosts");
		if (posts == null)
		{
			GameObject holder = new GameObject("ConstructingPosts");
			holder.transform.SetParent(entity.transform);
			CSTransform.setLocalPosition(holder.transform, 0f, 0f);
			posts = holder.transform;
		}
		ConstructionPoleController poles = posts.GetComponent<ConstructionPoleController>();
		if (poles == null)
		{
			poles = posts.gameObject.AddComponent<ConstructionPoleController>();
		}
		if (entity.getController() != null)
		{
			poles.initListeners(entity.getController());
		}
	}

	// Puts a post on each corner of the entity's footprint.
	public void setupConstructionPosts(BattleMapGameEntity entity, ConstructionPoleController poles)
	{
		Point lowerLeft = entity.getBlockingPivotCell();
		int w = Mathf.Max(1, entity.cellsCollW);
		int h = Mathf.Max(1, entity.cellsCollH);
		Point[] corners = {
			lowerLeft,
			lowerLeft + new Point(w - 1, 0),
			lowerLeft + new Point(w - 1, h - 1),
			lowerLeft + new Point(0, h - 1)
		};

		Transform holder = poles.transform;
		int order = TileUtils.calculateLayerSortingOrder(entity.getBlockingCenter().y);
		for (int i = 0; i < corners.Length; i++)
		{
			GameObject pole = PoolSystem.buildingConstructionPolesPrefabPool.newObject();
			pole.name = "Pole" + i;
			pole.transform.SetParent(holder);
			Vector2 pos = GridExtensions.gridSpaceToWorldSpace(corners[i], Constants.BATTLE_MAP_GRID_SPACE);
			CSTransform.setPosition(pole.transform, pos);
			SpriteRenderer sr = pole.GetComponent<SpriteRenderer>();
			if (sr == null)
			{
				sr = pole.AddComponent<SpriteRenderer>();
			}
			sr.sortingOrder = order + 1;
			poles.addPole(pole.transform);
		}
	}

	//-----------------------------------------------------------------------------------
	// The hit-point bar over a unit (a hero's bar shows its level too). A unit back from its pool
	// keeps the bar made the first time.
	public HPBar createHPBar(BattleMapGameEntity entity, bool hero)
	{
		string name = hero ? "HeroHPBar" : "HPBar";
		Transform barTrans = entity.transform.Search(name);
		if (barTrans == null)
		{
			GameObject template = Resources.Load<GameObject>(hero ? ResourcePaths.heroHPBarRefPath : ResourcePaths.HPBarRefPath);
			GameObject created = Object.Instantiate(template);
			created.name = name;
			created.transform.SetParent(entity.transform);
			barTrans = created.transform;
		}
		GameObject barObj = barTrans.gameObject;
		CSTransform.setLocalPosition(barTrans, 0f, entity.spriteHeight + HP_BAR_HEIGHT);

		HPBar bar;
		if (hero)
		{
			bar = barObj.GetComponent<HeroHPBar>();
			if (bar == null)
			{
				bar = barObj.AddComponent<HeroHPBar>();
			}
		}
		else
		{
			bar = barObj.GetComponent<HPBar>();
			if (bar == null)
			{
				bar = barObj.AddComponent<HPBar>();
			}
		}

		// the bar's parts: a background and the hit points over it
		if (bar.images == null || bar.images.Length < 2)
		{
			bar.images = new Image[] { barPart(barTrans, "Background"), barPart(barTrans, "HitPoints") };
			bar.hitPointsTrans = bar.images[1].transform;
		}
		if (bar.hitPointsTrans == null)
		{
			bar.hitPointsTrans = bar.images[1].transform;
		}
		return bar;
	}

	private static Image barPart(Transform parent, string name)
	{
		Transform part = parent.Search(name);
		if (part == null)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent);
			part = go.transform;
		}
		Image image = part.GetComponent<Image>();
		if (image == null)
		{
			image = part.gameObject.AddComponent<Image>();
		}
		return image;
	}
}
