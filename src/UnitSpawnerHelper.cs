/*
 * Brings units onto the battle map for abilities and spells: a number of units of one model (and
 * level) at a cell, each its own captain, children of a parent unit when there is one, and gone
 * again after their duration (when it is above 0). Units are placed on the cell or, with AddOffset,
 * on free cells around it (in a shuffled order after ApplyRandomStartOrder, drawn from the
 * battle's deterministic random numbers so replays place them the same way).
 *
 * Two ways to use it: give count and interval and call spawnUnit(out unit, dt) every frame, one
 * unit comes each interval until all are there (State.Done); or init(cell, count) and call
 * spawnUnit(out unit) until it returns false, which brings them all at once.
 */
using System.Collections.Generic;
using EvtaDor.Messages;
using UnityEngine;

public class UnitSpawnerHelper
{
	public enum State
	{
		Waiting,
		Spawned,
		Done
	}

	// small-grid offsets around the spawn cell, nearest first
	private static readonly Point[] OFFSETS = {
		new Point(0, 0), new Point(2, 0), new Point(0, 2), new Point(-2, 0), new Point(0, -2),
		new Point(2, 2), new Point(-2, 2), new Point(2, -2), new Point(-2, -2),
		new Point(4, 0), new Point(0, 4), new Point(-4, 0), new Point(0, -4)
	};

	private UnitModel unitModel;
	private float duration;
	private Unit owner;
	private Player player;
	private Point cell;
	private int count;
	private int spawned;
	private float interval;
	private float elapsed;
	private int offsetIndx;
	private int[] offsetOrder;
	// the children of Parent brought here and still on the map
	private HashSet<Unit> children = new HashSet<Unit>();
	private bool listening;

	public bool AddOffset { get; set; }
	public Unit Parent { get; set; }

	public UnitSpawnerHelper(string unitName, int unitLevel, int count, float duration, Point cell, float interval, Unit owner)
		: this(unitName, unitLevel, duration, owner)
	{
		this.count = count;
		this.cell = cell;
		this.interval = interval;
		// the first unit comes at once
		elapsed = interval;
	}

	public UnitSpawnerHelper(string unitName, int unitLevel, float duration, Unit owner)
		: this(unitName, unitLevel, duration, owner != null ? owner.getPlayer() : null)
	{
		this.owner = owner;
	}

	public UnitSpawnerHelper(string unitName, int unitLevel, float duration, Player player)
	{
		unitModel = BaseModel<UnitModel>.FindByName(unitName, unitLevel);
		if (unitModel == null)
		{
			Debug.LogError("UnitSpawnerHelper: no unit " + unitName + " of level " + unitLevel);
		}
		this.duration = duration;
		this.player = player;
		offsetOrder = new int[OFFSETS.Length];
		for (int i = 0; i < offsetOrder.Length; i++)
		{
			offsetOrder[i] = i;
		}
	}

	// Shuffles the places around the cell (the cell itself stays first).
	public void ApplyRandomStartOrder()
	{
		for (int i = offsetOrder.Length - 1; i > 1; i--)
		{
			int j = 1 + Utils.genNextDeterministicRandNum(i);
			int tmp = offsetOrder[i];
			offsetOrder[i] = offsetOrder[j];
			offsetOrder[j] = tmp;
		}
	}

	// Ready to bring count units at cell.
	public void init(Point cell, int count)
	{
		this.cell = cell;
		this.count = count;
		spawned = 0;
		offsetIndx = 0;
	}

	//-----------------------------------------------------------------------------------
	// One unit each interval at the helper's cell.
	public State spawnUnit(out Unit unit, float dt)
	{
		return spawnUnit(out unit, dt, cell);
	}

	// One unit each interval at the given cell.
	public State spawnUnit(out Unit unit, float dt, Point atCell)
	{
		unit = null;
		if (spawned >= count || unitModel == null)
		{
			return State.Done;
		}
		elapsed += dt;
		if (elapsed < interval)
		{
			return State.Waiting;
		}
		elapsed -= interval;
		cell = atCell;
		unit = spawnOne();
		if (spawned >= count)
		{
			return State.Done;
		}
		return State.Spawned;
	}

	// All of the units at once: true while one more came.
	public bool spawnUnit(out Unit unit)
	{
		unit = null;
		if (spawned >= count || unitModel == null)
		{
			return false;
		}
		unit = spawnOne();
		return unit != null;
	}

	//-----------------------------------------------------------------------------------
	private Unit spawnOne()
	{
		spawned++;
		BattleMap battleMap = SingletonMono<BattleMap>.Instance;
		Point spawnCell = findSpawnCell(battleMap);

		bool atkRole = owner != null ? owner.hasAttackRole() : player != null && player.isAttacker();
		Unit unit = battleMap.create(unitModel, player, AdminID.getNextValidUnitBattleID(), atkRole, true, true);
		unit.setFormationProps(AdminID.getNextValidID(), true, 1);
		if (Parent != null)
		{
			unit.Parent = Parent;
			Parent.ChildSpawnCount++;
			children.Add(unit);
			if (!listening)
			{
				listening = true;
				player.getEntitties().OnUnitRemoved += onUnitRemoved;
			}
		}
		unit.spawn(spawnCell);

		if (duration > 0f)
		{
			SingletonMono<MessageDispatcher>.Instance.DispatchMsg(duration, MessageDispatcher.SENDER_ID_IRRELEVANT, unit.getID(),
				MessageType.Msg_TakeHitPoints, int.MaxValue);
		}
		return unit;
	}

	// The spawn cell, or with AddOffset the next free place around it.
	private Point findSpawnCell(BattleMap battleMap)
	{
		if (!AddOffset)
		{
			return cell;
		}
		GridSpace gs = Constants.BATTLE_MAP_GRID_SPACE;
		for (int tries = 0; tries < OFFSETS.Length; tries++)
		{
			Point candidate = cell + OFFSETS[offsetOrder[offsetIndx % OFFSETS.Length]];
			offsetIndx++;
			if (!GridExtensions.validCell(candidate.x, candidate.y, gs.numCols, gs.numRows))
			{
				continue;
			}
			Vector2 pos = GridExtensions.gridSpaceToWorldSpace(candidate, gs);
			if (!battleMap.isPointObstructed(pos, false, unitModel.IsFlying, unitModel.JumpWalls))
			{
				return candidate;
			}
		}
		return cell;
	}

	private void onUnitRemoved(Unit unit)
	{
		if (children.Remove(unit) && Parent != null)
		{
			Parent.ChildSpawnCount = Mathf.Max(0, Parent.ChildSpawnCount - 1);
		}
		if (children.Count == 0 && spawned >= count && listening)
		{
			listening = false;
			player.getEntitties().OnUnitRemoved -= onUnitRemoved;
		}
	}

	public int getSpawnedCount()
	{
		return spawned;
	}
}
