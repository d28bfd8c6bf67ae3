/*
 * Keeps one player's battle entities in typed lists and keeps the defense-building subset in step
 * with the building list. update ticks units, heroes, projectiles and active defense buildings
 * each frame. Finished units and projectiles are removed there and returned to their pools. The
 * notify methods send messages to teammates through the MessageDispatcher singleton, and the
 * lookups find entities by TID, cell or world position. clear tears everything down, and the board
 * is then reused.
 */
using System.Collections.Generic;
using EvtaDor.Messages;
using UnityEngine;

/// <summary>
/// Contains all dynamic entities that belong to a player (units, bulidings, spells, traps, etc.)
/// </summary>
public class PlayerEntities
{
	public delegate void UnitRemoved (Unit unit);

	public delegate void BuildingDel (Building building);

	/// <summary>
	/// Raised by removeUnit after the unit has been reset and pooled, so handlers see id 0 and the
	/// reset cell.
	/// </summary>
	public event UnitRemoved OnUnitRemoved;
	public event BuildingDel OnBuildingAdded;
	public event BuildingDel OnBuildingRemoved;

	private List<Unit> units;
	private List<Building> buildings;
	/// <summary>
	/// Subset of buildings whose TID is a defense TID; add and remove keep it in step, and only
	/// these get per-frame updates.
	/// </summary>
	private List<DefenseBuilding> defenseBuildings;
	private LinkedList<UnitHero> unitHerosLL;
	/// <summary>
	/// Hands out hero health-bar ids by hero TID; reset by clear.
	/// </summary>
	private HeroHPBarIdRepository heroHPBarIdRep;
	private List<Projectile> projectiles;
	private List<Spell> spells;
	private List<EnvironmentEntity> environment;
	private List<Trap> traps;
	private List<GameObject> others;
	private List<DeadCharacter> deadCharacters;

	public PlayerEntities ()
	{
		this.heroHPBarIdRep = new HeroHPBarIdRepository (); 

		// The numbers only set initial capacities; the lists grow past them as needed.
		this.units = new List<Unit> (50);
		this.buildings = new List<Building> ();
		this.defenseBuildings = new List<DefenseBuilding> ();
		this.unitHerosLL = new LinkedList<UnitHero> ();
		this.projectiles = new List<Projectile> (10);
		this.spells = new List<Spell> (5);
		this.traps = new List<Trap> ();
		this.others = new List<GameObject> ();
		this.deadCharacters = new List<DeadCharacter> (10);
		this.environment = new List<EnvironmentEntity> ();
	}

	public void add (DeadCharacter dc)
	{
		deadCharacters.Add (dc);
	}

	public void add (Projectile p)
	{
		projectiles.Add (p);
	}

	/// <summary>
	/// Also files defense-TID buildings in the defense subset; the cast throws if such a building
	/// is not a DefenseBuilding. Subscribers of OnBuildingAdded are notified last.
	/// </summary>
	public void add (Building b)
	{
		buildings.Add (b);
		if (b.buildingModel.TID.isBuildingDefense ())
		{
			defenseBuildings.Add ((DefenseBuilding)b);
		}

		if (OnBuildingAdded != null)
		{
			OnBuildingAdded (b);
		}
	}

	public void add (Unit u)
	{
		units.Add (u);
	}

	public void add (Trap trap)
	{
		traps.Add (trap);
	}

	public void add (EnvironmentEntity e)
	{
		environment.Add (e);
	}

	public void add (Spell s)
	{
		spells.Add (s);
	}

	public void add (GameObject other)
	{
		others.Add (other);
	}

	/// <summary>
	/// Destroys the entity before removing it, so it is destroyed even when it was not in the list;
	/// the result tells whether it was found.
	/// </summary>
	public bool remove (EnvironmentEntity entity)
	{
		entity.destroy ();
		return environment.Remove (entity);
	}

	public bool remove (Trap entity)
	{
		entity.destroy ();
		return traps.Remove (entity);
	}

	/// <summary>
	/// The result reflects only the main building list. The building is destroyed whether or not it
	/// was found, and OnBuildingRemoved fires after destroy.
	/// </summary>
	public bool remove (Building building)
	{
		bool result = buildings.Remove (building);
		if (building.buildingModel.TID.isBuildingDefense ())
		{
			defenseBuildings.Remove ((DefenseBuilding)building);
		}

		building.destroy ();
		if (OnBuildingRemoved != null)
		{
			OnBuildingRemoved (building);
		}

		return result;
	}

	/// <summary>
	/// Hands the character back to its battle map's dead-character factory before dropping it from
	/// the list.
	/// </summary>
	public bool remove (DeadCharacter dc)
	{
		dc.battleMap.factories.deadCharFactory.free (dc);
		return this.deadCharacters.Remove (dc);
	}

	public void remove (Spell s)
	{
		s.destroy ();
		this.spells.Remove (s);
	}

	/// <summary>
	/// Ticks in a fixed order: units, heroes, projectiles, then defense buildings.
	/// </summary>
	public void update (float dt)
	{
		updateUnits (dt);
		updateHeros (dt);
		updateProjectiles (dt);
		updateDefenseBuildings (dt);
	}

	private void updateDefenseBuildings (float dt)
	{
		for (int i = 0; i < defenseBuildings.Count; i++)
		{
			// Inactive defense buildings are skipped but remain in the list.
			if (defenseBuildings[i].isDefenseActive ())
			{
				defenseBuildings[i].myUpdate (dt);
			}
		}
	}

	private void updateUnits (float dt)
	{
		Unit unit;
		int i = units.Count;
		// Walks backwards so that RemoveAt at index i never shifts entries still to be visited;
		// with 3 units, i takes 2, 1, 0. Disabled units are removed instead of updated.
		while (i-- > 0)
		{
			unit = units[i];
			if (unit.state == BattleMapGameEntity.Status.disabled)
			{
				removeUnit (unit, i);
			}
			else
			{
				unit.update (dt);
			}
		}
	}

	public void updateHeros (float dt)
	{
		if (unitHerosLL.Count > 0)
		{
			for (LinkedListNode<UnitHero> ptr = unitHerosLL.First; ptr != null; ptr = ptr.Next)
			{
				ptr.Value.heroUpdate (dt);
			}
		}
	}

	private void updateProjectiles (float dt)
	{
		Projectile projectile;
		int i = projectiles.Count;
		while (i-- > 0)
		{
			projectile = projectiles[i];
			if (projectile.isDead ())
			{
				// Dead projectiles leave the list, are recycled, and their GameObject goes back to
				// the pool named after the projectile model.
				projectiles.RemoveAt (i);
				projectile.recycle ();

				PoolSystem.free (projectile.projModel.Name, projectile.gameObject);
			}
			else
			{
				projectile.update (dt);
			}
		}
	}

	public void removeUnitAtIndx (int indx)
	{
		removeUnit (units[indx], indx);
	}

	/// <summary>
	/// With indx -1 the unit is searched for by value. Otherwise the caller must pass the unit's
	/// own index, because RemoveAt removes whatever sits there. On an empty list nothing happens,
	/// not even the event.
	/// </summary>
	public void removeUnit (Unit unit, int indx = -1)
	{
        if (units.Count > 0)
        {
            if (indx != -1)
            {
                units.RemoveAt(indx);
            }
            else
            {
                units.Remove(unit);
            }
            unit.recycle();
            // Parks the unit at (-10000, -10000) and clears its id before its GameObject is
            // returned to the unit prefab pool.
            unit.setCell(-10000, -10000);
            unit.setID(0);
                       
            PoolSystem.unitPrefabPool.free(unit.gameObject);
           

            if (OnUnitRemoved != null)
            {
                OnUnitRemoved(unit);
            }
        }
	}

	/// <summary>
	/// Fetches an existing entity by id from the EntityManager singleton, casts it to Unit and
	/// spawns it; it is not added to units here.
	/// </summary>
	public Unit spawnUnitInBattle (int unitID, Point cell)
	{
		Unit unit = (Unit)Singleton<EntityManager>.Instance.getEntityFromID (unitID);
		unit.spawn (cell);

		return unit;
	}

	/// <summary>
	/// Removes only from the defense subset; the building stays in buildings and keeps its other
	/// behavior.
	/// </summary>
	public void removeDefenseBuilding (DefenseBuilding b)
	{
		defenseBuildings.Remove (b);
	}

	public int getNumUnits ()
	{
		return units.Count;
	}

	public int getNumBuildings ()
	{
		return buildings.Count;
	}

	public List<Unit> getUnits ()
	{
		return units;
	}

	public List<DeadCharacter> getDeadCharacters ()
	{
		return deadCharacters;
	}

	public List<Building> getBuildings ()
	{
		return buildings;
	}

	public List<Projectile> getProjectiles ()
	{
		return projectiles;
	}

	public List<EnvironmentEntity> getEnv ()
	{
		return environment;
	}

	public List<Trap> getTraps ()
	{
		return traps;
	}

	/// <summary>
	/// clearBuildings empties only the main list, so the defense subset is cleared separately.
	/// clearUnits goes through removeUnit, so OnUnitRemoved fires once per unit. Shared static
	/// state of Building and Spell and the hero bar ids are reset last.
	/// </summary>
	public void clear ()
	{
		clearUnits ();
		clearBuildings ();
		clearProjectiles ();
		clearOtherGameObjects ();
		clearEnvEntities ();
		clearTraps ();
		clearDeadCharacters ();
		clearSpells ();
		defenseBuildings.Clear ();

		Building.clearStaticVars ();

		heroHPBarIdRep.clear ();
	}

	/// <summary>
	/// Tells units that are not spawning, are ready for battle and are not the removed unit
	/// (compared by id). Every defense building is told with no filter. Messages go out with delay
	/// 0 and sender 0.
	/// </summary>
	public void notifyTeamOfUnitRemoval (Unit unitRemoved)
	{
		int i = units.Count;
		while (i-- > 0)
		{
			if (!units[i].isSpawning () && unitRemoved.getID () != units[i].getID () && units[i].readyForBattle)
			{
				MessageDispatcher.Instance.DispatchMsg (0, 0, units[i].getID (), EvtaDor.Messages.MessageType.Msg_UnitRemoved, unitRemoved, true, true);
			}
		}

		for (int j = 0; j < defenseBuildings.Count; j++)
		{
			MessageDispatcher.Instance.DispatchMsg (0, 0, defenseBuildings[j].getID (), EvtaDor.Messages.MessageType.Msg_UnitRemoved, unitRemoved, true, true);
		}
	}

	/// <summary>
	/// Units only; spawning units and the sender, matched by id, are skipped.
	/// </summary>
	public void notifyTeamILeftAttackingEntity (BattleMapGameEntity entityLeftAttacking, Unit sender)
	{
		for (int i = 0; i < units.Count; i++)
		{
			if (!units[i].isSpawning () && units[i].getID () != sender.getID ())
			{
				MessageDispatcher.Instance.DispatchMsg (0, 0, units[i].getID (), EvtaDor.Messages.MessageType.Msg_EntityLeftAttacking, entityLeftAttacking, true, true);
			}
		}
	}

	/// <summary>
	/// The delay and sender id go into every message; the sender is skipped among units, but all
	/// defense buildings receive it.
	/// </summary>
	public void notifyTeam (double delay, int sender, EvtaDor.Messages.MessageType msgType, object additionalInfo)
	{
		int i = units.Count;
		while (i-- > 0)
		{
			if (!units[i].isSpawning () && units[i].getID () != sender)
			{
				MessageDispatcher.Instance.DispatchMsg (delay, sender, units[i].getID (), msgType, additionalInfo, true, true);
			}
		}
		for (int j = 0; j < defenseBuildings.Count; j++)
		{
			MessageDispatcher.Instance.DispatchMsg (delay, sender, defenseBuildings[j].getID (), msgType, additionalInfo, true, true);
		}
	}

	/// <summary>
	/// Units only; the sender is skipped by reference rather than by id.
	/// </summary>
	public void notifyTeamOfBuildingRemoval (Building buildingEntity, Unit sender)
	{
		for (int i = 0; i < units.Count; i++)
		{
			if (!units[i].isSpawning () && sender != units[i])
			{
				MessageDispatcher.Instance.DispatchMsg (0, 0, units[i].getID (), EvtaDor.Messages.MessageType.Msg_BuildingRemoved, buildingEntity, true, true);
			}
		}
	}

	public List<DefenseBuilding> getDefBuildings ()
	{
		return defenseBuildings;
	}

	//debug only
	public void render ()
	{
		if (DebugConstants.Instance.drawBuildings)
		{
			for (int i = 0; i < buildings.Count; i++)
			{
				buildings[i].render ();
			}
			for (int i = 0; i < traps.Count; i++)
			{
				traps[i].render ();
			}
		}

		if (DebugConstants.Instance.drawUnits)
		{
			for (int i = 0; i < units.Count; i++)
			{
				units[i].render ();
			}
		}
	}

	public void onGUI ()
	{
		if (DebugConstants.Instance.drawBuildings)
		{
			for (int i = 0; i < buildings.Count; i++)
			{
				buildings[i].onGUI ();
			}
		}
		if (DebugConstants.Instance.drawUnits)
		{
			for (int i = 0; i < units.Count; i++)
			{
				units[i].onGUI ();
			}
		}
	}

	/// <summary>
	/// Drops only OnUnitRemoved subscribers; the building events keep theirs.
	/// </summary>
	public void dispose ()
	{
		OnUnitRemoved = null;
	}

	/// <summary>
	/// Keyed by the hero's unit model TID, so heroes sharing a TID get the same id.
	/// </summary>
	public byte getHeroHPBarId (UnitHero hero)
	{
		return this.heroHPBarIdRep.getHeroHPBarId (hero.unitModel.TID);
	}

	/// <summary>
	/// Scans from the end, so matches come back newest first; the capacity guess is half the
	/// building count.
	/// </summary>
	public List<Building> getAllBuildingsByType (TID tid)
	{
		List<Building> buildingsOfType = new List<Building> ((buildings.Count / 2));
		for (int i = buildings.Count - 1; i >= 0; i--)
		{
			if (buildings[i].buildingModel.TID == tid)
			{
				buildingsOfType.Add (buildings[i]);
			}
		}
		return buildingsOfType;
	}

	/// <summary>
	/// The cast throws InvalidCastException if a building with this TID is not a T.
	/// </summary>
	public List<T> getAllBuildingsByType<T> (TID tid) where T : Building
	{
		List<T> buildingsOfType = new List<T> ((buildings.Count / 2));
		for (int i = buildings.Count - 1; i >= 0; i--)
		{
			if (buildings[i].buildingModel.TID == tid)
			{
				buildingsOfType.Add ((T)buildings[i]);
			}
		}
		return buildingsOfType;
	}

	public LinkedList<T> getAllBuildingsByTypeLink<T> (TID tid) where T : Building
	{
		LinkedList<T> buildingsOfType = new LinkedList<T> ();
		for (int i = buildings.Count - 1; i >= 0; i--)
		{
			if (buildings[i].buildingModel.TID == tid)
			{
				buildingsOfType.AddLast ((T)buildings[i]);
			}
		}
		return buildingsOfType;
	}

	/// <summary>
	/// Returns the most recently added match, or null if none has this TID.
	/// </summary>
	public T getBuildingByType<T> (TID tid) where T : Building
	{
		if (buildings != null)
		{
			for (int i = buildings.Count - 1; i >= 0; i--)
			{
				if (buildings[i].buildingModel.TID == tid)
				{
					return (T)buildings[i];
				}
			}

		}
		return null;
	}

	public Building getBuildingByTID (TID tid)
	{
		for (int i = buildings.Count - 1; i >= 0; i--)
		{
			if (buildings[i].buildingModel.TID == tid)
			{
				return buildings[i];
			}
		}
		return null;
	}

	private void clearUnits ()
	{
		int i = units.Count;
		while (i-- > 0)
		{
			removeUnitAtIndx (i);
		}

		units.Clear ();
	}

	private void clearBuildings ()
	{
		for (int i = 0; i < buildings.Count; i++)
		{
			buildings[i].destroy ();
		}

		buildings.Clear ();
	}

	private void clearTraps ()
	{
		for (int i = 0; i < traps.Count; i++)
		{
			if (traps[i] != null)
			{
				traps[i].destroy ();
			}
		}

		traps.Clear ();
	}

	private void clearSpells ()
	{
		int i = spells.Count;
		while (i-- > 0)
		{
			spells[i].destroy ();
		}

		spells.Clear ();
		Spell.clearShared ();
	}

	private void clearDeadCharacters ()
	{
		for (int i = 0; i < deadCharacters.Count; i++)
		{
			if (deadCharacters[i] != null)
			{
				deadCharacters[i].recycle ();
				PoolSystem.free ("DeadCharactersPool", deadCharacters[i].gameObject);
			}
		}

		deadCharacters.Clear ();
	}

	private void clearProjectiles ()
	{
		for (int i = 0; i < projectiles.Count; i++)
		{
			projectiles[i].destroy ();
		}
		projectiles.Clear ();
	}

	private void clearOtherGameObjects ()
	{
		int i = others.Count;
		while (i-- > 0)
		{
			Object.Destroy (others[i]);
		}

		others.Clear ();
	}

	private void clearEnvEntities ()
	{
		for (int i = 0; i < environment.Count; i++)
		{
			environment[i].recycle ();
			environment[i].battleMap.factories.envFactory.free (environment[i]);
		}
		environment.Clear ();
	}

	/// <summary>
	/// Converts both positions from battle-map grid space to hierarchy grid space. The sizes are
	/// divided by 4 and reduced by one, so collW 8 gives w 1. The query size is clamped at 0, so
	/// collW 3 gives 0 rather than -1, while environment sizes are not clamped.
	/// </summary>
	public bool isEnvEntityAtCell (Point cell, int collW, int collH)
	{
		Point newHierarchyCell = cell.gridSpaceToGridSpace (Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);

		int w = Mathf.Max (0, collW / 4 - 1);
		int h = Mathf.Max (0, collH / 4 - 1);

		for (int i = 0; i < environment.Count; i++)
		{
			Point environmentEntityCell = environment[i].cell.gridSpaceToGridSpace (Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);

			int envW = environment[i].envModel.Width / 4 - 1;
			int envH = environment[i].envModel.Height / 4 - 1;

			if (TileUtils.cellGroupInCellGroupEqual (newHierarchyCell.x, newHierarchyCell.y, w, h, environmentEntityCell.x, environmentEntityCell.y, envW, envH))
			{
				return true;
			}
		}
		return false;
	}

	public Building getBuildingAtCell (Point cell)
	{
		for (int i = 0; i < buildings.Count; i++)
		{
			// A building with model width 3 covers its cell plus an extent of 2; the first match
			// in list order wins.
			if (TileUtils.cellInCellGroupEqual (cell.x, cell.y, buildings[i].cell.x, buildings[i].cell.y, buildings[i].buildingModel.Width - 1, buildings[i].buildingModel.Height - 1))
			{
				return buildings[i];
			}
		}
		return null;
	}

	public Unit getUnitAtPos (Vector2 worldPos)
	{
		for (int i = 0; i < units.Count; i++)
		{
			// Compares squared distances to avoid a square root; with bounding radius 1 the hit
			// threshold is 1.1.
			if (Vector2Utils.distanceSq (units[i].getBlockingCenter (), worldPos) < units[i].getBoundingRadius () * units[i].getBoundingRadius () + 0.1f)
			{
				return units[i];
			}
		}
        return null;
    }

    /// <summary>
    /// Needs an exact cell match through Point equality.
    /// </summary>
    public bool isUnitAtCell(Point cell)
    {
        for (int i = 0; i < units.Count; i++)
        {
            if (units[i].cell == cell)
            {
                return true;
            }
        }
        return false;
    }

	/// <summary>
	/// Unblocks the building's map cells before removal and empties a DefenseArmy first. Only the
	/// first building covering the cell is deleted, and the method returns right after changing the
	/// list.
	/// </summary>
	public bool tryToDeleteBuilding (Point cell)
	{
		for (int i = 0; i < buildings.Count; i++)
		{
			Point buildingCell = buildings[i].cell;

			bool cellInBuilding = TileUtils.cellInCellGroupEqual (cell.x, cell.y, buildingCell.x, buildingCell.y, buildings[i].buildingModel.Width - 1, buildings[i].buildingModel.Height - 1);

			if (cellInBuilding)
			{
				buildings[i].battleMap.map.unblockFromCenter (buildings[i], true);
				if (buildings[i] is DefenseArmy)
				{
					DefenseArmy a = (DefenseArmy)buildings[i];
					a.clear ();
				}
				this.remove (buildings[i]);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Looks for units within 3 cells on each axis: a unit at (10,10) and a cell of (12,7) differ
	/// by (-2,3) and match. Only units tied to a DefenseArmy are deleted, and the newest match goes
	/// first; other nearby units are skipped.
	/// </summary>
	public bool tryToDeleteUnit (Point cell)
	{
		int i = units.Count;
		while (i-- > 0)
		{
			Point cellDiff = units[i].cell - cell;

			if (Mathf.Abs (cellDiff.x) <= 3 && Mathf.Abs (cellDiff.y) <= 3)
			{
				Unit u = units[i];

				Building assBuilding = u.getBuildingAssociated ();

				if (assBuilding is DefenseArmy)
				{
					DefenseArmy da = (DefenseArmy)assBuilding;
					da.removeUnit (u);

					this.removeUnitAtIndx (i);

					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the first unit in list order whose path planner is a captain of the formation, or
	/// null.
	/// </summary>
	public Unit captainOf (int formationId)
	{
		for (int i = 0; i < units.Count; i++)
		{
			if (units[i].getPathPlanner ().captain && units[i].getPathPlanner ().formationId == formationId)
			{
				return units[i];
			}
		}
		return null;
	}
}
