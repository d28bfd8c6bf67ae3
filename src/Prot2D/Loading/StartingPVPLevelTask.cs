/*
 * Startup task that creates the StartingPVPLevel prefab from Resources and then finishes.
 */
using UnityEngine;
using System;
using SimpleJSON;
using Prot2D.Game;


namespace Prot2D.Loading
{
	public class StartingPVPLevelTask : Task
	{
		private ClientAction clientAction;
		
		public StartingPVPLevelTask( StartGameFlow sgf, Task[] startTaskDependences, Task[] endTaskDependences ) : base( TaskID.StartingPVPLevelTask, sgf, startTaskDependences, endTaskDependences )
		{}
		
		public override void execute()
		{
			_Start_Watch();
				
			// Loading and instantiation happen inside this call, so the task goes straight to
			// ReadyToComplete without passing through Doing.
			UnityEngine.Object.Instantiate( Resources.Load<GameObject>( "StartingPVPLevel/StartingPVPLevel" ) );
			state = State.ReadyToComplete;
		}
		
		public override void executeComplete()
		{
			state = State.Completed;
			_Stop_Watch();
		}
	}
}
