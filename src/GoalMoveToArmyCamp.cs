/*
 * Walks a unit to the entrance of its army camp and, once it is close, sends
 * Msg_UnitArrivedAtArmyCamp and completes. While the player is placing this camp, the camp area is
 * built from the pending placement position; otherwise it comes from the building. Placing the
 * camp, or a Msg_EntityMoved message that no subgoal handles, marks the goal failed, and
 * reactivateIfFailed in process then rebuilds the walk.
 */
using EvtaDor.Messages;
using UnityEngine;

public class GoalMoveToArmyCamp : GoalComposite
{
	const int MARGIN_CELL_ERROR = 8;
	EntityLocalArea armycampLocalArea;
	Building armycamp;

	public GoalMoveToArmyCamp(Unit pUnit) : 
		base(pUnit, GoalType.goal_move_to_army_camp)
	{
		armycamp = owner.getBuildingAssociated();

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
		if (entity.getID() == armycamp.getID() && placed)
		{
			status = GoalResults.failed;
			owner.getAnimSys().setAnim("walk", 0);
		}
	}
	
	public override void terminate()
	{
		SingletonMono<TouchController>.Instance.getTouchOnBattleMapEntity().OnBattleMapEntityPlaced -= OnBattleMapEntityPlaced;
	}

	public override void activate() 
	{
		status = GoalResults.active;

		removeAllSubgoals();

		if (armycampLocalArea != null) 
		{
			Point cellTest = armycampLocalArea.entranceCell;

			// cellTest is passed by ref, so the fix-up for a 1x1 size applies to the cell handed
			// to GoalMoveToCell.
			TileUtils.fixCellGivenSize(ref cellTest, 1, 1);

			addSubgoal(new GoalMoveToCell(owner, cellTest));
			owner.getAnimSys().setAnim("walk", 0);
		}
	}

	public override Goal.GoalResults process()
	{
		activateIfInactive();

		status = processSubgoals();

		// Arrival is tested against the unadjusted entrance cell: a squared distance below 64
		// means within 8 cells, so an offset of (7, 3) gives 58 and counts as arrived.
		if (owner.cell.distSq(armycampLocalArea.entranceCell) < 64)
		{
			SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0, 
				0,
				owner.getID(),
				MessageType.Msg_UnitArrivedAtArmyCamp,
				null,
				true,
				true);
			status = GoalResults.completed;
		}

		reactivateIfFailed();

		return status;
	}

	public override bool handleMessage(Telegram msg)
	{

		bool handled = forwardMessageToFrontMostSubgoal(msg);

		if (!handled)
		{
			MessageType type = msg.msg;
			switch (type)
			{
				// This case is reached only when no subgoal handled the message, and failing here
				// makes the next process rebuild the route.
				case MessageType.Msg_EntityMoved:
					status = GoalResults.failed;
					return true;
				default:
					break;
			}	
		}

		return handled;
	}

	public override void render()
	{
		base.render();
	}
}
