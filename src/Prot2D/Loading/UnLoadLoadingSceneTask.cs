/*
 * Startup task that unloads the LoadingScene in a single call and then runs a garbage collection.
 */
using Cocos2D;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;


namespace Prot2D.Loading
{
	public class UnLoadLoadingSceneTask : Task
	{
		public UnLoadLoadingSceneTask( StartGameFlow sgf, Task[] startTaskDependences, Task[] endTaskDependences ) : base( TaskID.UnLoadLoadScene, sgf, startTaskDependences, endTaskDependences )
		{}
		
		public override void execute()
		{
			_Start_Watch();
			
			// Doing lasts only until unload returns, because unload sets ReadyToComplete itself.
			state = State.Doing;
			
			unload();
		}
		
		private void unload()
		{
			// KHONG XOA !
			UnityEngine.SceneManagement.SceneManager.UnloadScene( "LoadingScene" );

			GC.Collect();
			
			state = State.ReadyToComplete;
			
			Singleton<CCActionManager>.Instance.scheduleUpdate();
		}
		
		public override void executeComplete()
		{
			state = State.Completed;
			_Stop_Watch();
		}
	}
}
