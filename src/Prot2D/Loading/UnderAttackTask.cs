/*
 * Startup task that either passes at once or waits and then reloads the game, depending on
 * StartGameFlow.underAttackCt.
 */
using SimpleJSON;
using Prot2D.Game;
using UnityEngine;

namespace Prot2D.Loading
{
	public class UnderAttackTask : Task
	{
		public UnderAttackTask( StartGameFlow sgf, Task[] startTaskDependences, Task[] endTaskDependences ) : base( TaskID.UnderAttackTask, sgf, startTaskDependences, endTaskDependences )
		{}
	
		public override void execute()
		{
			_Start_Watch();	
			
			// Zero means there is nothing to wait for. Otherwise the wait length comes from
			// GlobalTimePlanner for that value, and the callback reloads the game instead of
			// advancing this task.
			if( startGameFlow.underAttackCt == 0 )
			{
				state = State.ReadyToComplete;
			}
			else
			{
				startGameFlow.waitThenCallFunc( SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec( startGameFlow.underAttackCt ) , underAttackComplete );
				state = State.Doing;
			}
		}
		
		private void underAttackComplete()
		{
			SingletonMono<GameApplication>.Instance.doReload();
		}
		
		public override void executeComplete()
		{
			state = State.Completed;
			_Stop_Watch();
		}
	}
}
