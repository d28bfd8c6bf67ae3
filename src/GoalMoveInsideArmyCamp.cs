/*
 * Keeps a unit inside its army camp busy with a loop of random actions. The camp area comes from
 * the building or, while the player is placing that same camp, from its last valid placement
 * position. Each activation either idles in place for 1 to 6 seconds or walks to a random empty
 * cell in the area, and completing one action starts the next. The placement handler is registered
 * in the constructor and removed in terminate.
 */
using System;
using EvtaDor.Messages;
using UnityEngine;

public class GoalMoveInsideArmyCamp : GoalComposite
{
	Point cell;
	Point oldCell;

	EntityLocalArea armycampLocalArea;

 bool hasToSleep;
 Building armycamp;

	public GoalMoveInsideArmyCamp(Unit pUnit) : 
		base(pUnit, GoalType.goal_move_inside_army_camp)
	{
		armycamp = pUnit.getBuildingAssociated();

		var buildingToPlace = SingletonMono<TouchController>.Instance.getTouchOnBattleMapEntity().getBuildingSelect();
		bool isPlacing = SingletonMono<TouchController>.Instance.getTouchOnBattleMapEntity().isPlacing();
		
		if (isPlacing && buildingToPlace.getID() == armycamp.getID())
		{
			armycampLocalArea = new EntityLocalArea(
				SingletonMono<TouchController>.Instance.getTouchOnBattleMapEntity().getLasPositionValid(),  //lower left cell
				buildingToPlace.width, 
				buildingToPlace.height,
				buildingToPlace.cellsCollW,
				buildingToPlace.cellsCollH);
		} else 
		{
			armycampLocalArea = EntityLocalArea.create(armycamp);
		}
		
		SingletonMono<TouchController>.Instance.getTouchOnBattleMapEntity().OnBattleMapEntityPlaced += OnBattleMapEntityPlaced;
	}

	void OnBattleMapEntityPlaced(BattleMapGameEntity entity, bool placed)
	{
		if (placed && entity.getID() == armycamp.getID())
		{
			owner.setArrivedAtBuilding(false);
			owner.getAnimSys().setAnim("walk", 0);
		}
	}

	public override void terminate()
	{
		SingletonMono<TouchController>.Instance.getTouchOnBattleMapEntity().OnBattleMapEntityPlaced -= OnBattleMapEntityPlaced;
	}

	public override void activate()
	{
		// Because randBool is compared with true, hasToSleep simply takes randBool's result.
		bool hasToSleepTest = true;

		status = GoalResults.active;
		removeAllSubgoals();

		hasToSleep = Utils.randBool() == hasToSleepTest;
		if (hasToSleep)
		{
			owner.becomeStatic(true);
			owner.getAnimSys().setAnim("idle", 0);
			addSubgoal(PoolSystem.GoalWaitPool.newObject().init(owner, UnityEngine.Random.Range(1f, 6f)));
		} else 
		{
			owner.becomeStatic(false);
			owner.getAnimSys().setAnim("walk", 0);
			cell = TileUtils.getRandEmptyCell(owner.battleMap.map.hrchyNavGrid, armycampLocalArea.lowerLeft, armycampLocalArea.topRight);
			addSubgoal(new GoalMoveToCell(owner, cell));
		}
	}

	public override Goal.GoalResults process()
	{
		activateIfInactive();

		status = processSubgoals();

		if (!hasToSleep)
		{
			// A squared distance below 16 means the unit is within 4 cells. An offset of (3, 2)
			// gives 13 and completes, while (4, 0) gives 16 and keeps walking.
			if (owner.cell.distSq(cell) < 16)
			{
				status = GoalResults.completed;
			} else if (oldCell.x != owner.cell.x || oldCell.y != owner.cell.y)
			{
				oldCell.x = owner.cell.x;
				oldCell.y = owner.cell.y;

				// This is checked only when the unit changes cell. The target is divided by 4 to
				// index the coarser grid, so cell (10, 7) is tested at (2, 1), and any value other
				// than Navigation.NULL there fails the goal.
				if (!owner.battleMap.map.hrchyNavGrid.isValue(cell.x / 4, cell.y / 4, Navigation.NULL))
				{
					status = GoalResults.failed;
				}
			}
		}

		if (status == GoalResults.completed)
		{
			activate();
		}

		reactivateIfFailed();

		return status;
	}

	public override bool handleMessage(Telegram msg)
	{

		bool handled = forwardMessageToFrontMostSubgoal(msg);

		return handled;
	}

	public override void render()
	{
		base.render();
	}
}
