/*
 * Runs the game's startup as a graph of Task objects and advances it once per frame until every
 * task completes. prepareTasksAndLoad builds the tasks and then enables the component so Update
 * starts polling. Each task gets start dependencies, which must be Completed before it executes,
 * and end dependencies, which must be Completed before it finishes. Each Update pass starts ready
 * tasks, finishes those whose end dependencies are done, removes completed ones and raises the
 * progress events; a failed task or a thrown exception halts the flow. Tasks read this component's
 * public fields and use its coroutine helpers, so stopping its coroutines also cancels their
 * pending waits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cocos2D;
using UnityEngine;
using UnityEngine.UI;
using EvtaDor;
using Prot2D.Game;

namespace Prot2D.Loading
{
	public class StartGameFlow : MonoBehaviour
	{
		/// <summary>
		/// Subscribers receive the task whose state just changed; the three task events share this
		/// signature.
		/// </summary>
		public delegate void TaskChanged(Task task);
		public event TaskChanged OnTaskCompleted;
		public event TaskChanged OnTaskFail;
		public event TaskChanged OnTaskStarted;
		/// <summary>
		/// Raised after each completion with the running done count and the fixed total.
		/// </summary>
		public delegate void TaskCountChanged( short taskDone, short taskTotal );
		public event TaskCountChanged OnTaskCountChanged;

	    /// <summary>
	    /// Holds pending tasks only, because completed tasks are removed. Only tasks in this list
	    /// are ever executed, so a task used as a dependency must also be added here or its
	    /// dependents wait forever.
	    /// </summary>
	    private IList<Task> tasks = new List<Task>( 16 );
		/// <summary>
		/// Fixed once the graph is built: between 16 and 19, depending on the credentials and
		/// tutorial branches.
		/// </summary>
		private short totalTasksToDoCount;
		private short taskDoneCount;
		
		public bool hasToSignUp;
		/// <summary>
		/// Read by UnderAttackTask; zero means that task passes at once.
		/// </summary>
		public int underAttackCt;
		public GameObject logoAndLoadingScreenCamera;
		
		void Start()
		{
			prepareTasksAndLoad();
		}
		
		private void handleOnAppPauseEvent( object sender, GameApplication.GameAppEventArgs args )
		{
			// Only a pause during startup stops the flow: the component is disabled, pending waits
			// are cancelled and all tasks are dropped, so this flow does not continue by itself.
			if( args.pause && isStartingTheGame() )
			{
				enabled = false;
				StopAllCoroutines();
				tasks.Clear();
			}
		}
		
		private void prepareTasksAndLoad()
		{
			// Read before building so the tutorial branch can insert its extra step.
			bool needToPlayTutorial = CheckPlayTutorialTask.needToPlayTutorial();
			// In every constructor below, the second array holds start dependencies and the third
			// holds end dependencies; null means none.
			Task loadLoadingSceneTask = new LoadLoadingSceneTask( this, null, null );
			
			Task loadCSVAssetsTask = new LoadCSVAssetsTask( this, new Task[] { loadLoadingSceneTask }, null );
			
			// This task has only an end dependency, so it may start at once but cannot finish
			// until the CSV assets are loaded.
			Task initLoadingScreenTask = new InitLoadingScreenElements( this, null, new Task[] { loadCSVAssetsTask } );
			
			Task getDomainTask = new GetDomain( this, null, new Task[] { loadCSVAssetsTask } );
			
			Task getServerStatusTask = new GetServerStatusTask( this, new Task[] { getDomainTask }, new Task[] { loadCSVAssetsTask } );
			
			Task loadSpecialNameAndPwTask = new LoadSpecialCredentials( this, new Task[] { loadLoadingSceneTask, getDomainTask, getServerStatusTask }, null );
			
			Task loginOrSignUpTask = null;
			// With stored credentials, login starts once the domain is known and cannot finish
			// before the server status check. Without them, the decide and sign-up steps come
			// first and login follows sign-up.
			if( Client.hasCredentials() )
			{
				loginOrSignUpTask = new LoginTask( this, new Task[] { getDomainTask }, new Task[] { getServerStatusTask } );
			}
			else
			{
				Task decideToSignUpOrLogin = new DecideToSignUpOrLogingTask( this, new Task[] { loadSpecialNameAndPwTask }, null );
				Task signUpTask = new SignUpTask( this, new Task[] { getServerStatusTask, decideToSignUpOrLogin }, null );
				loginOrSignUpTask = new LoginTask( this, new Task[] { signUpTask }, null );
				tasks.Add( decideToSignUpOrLogin );
				tasks.Add( signUpTask );
			}
			
			Task loadAssetsTask = new LoadAssetsTask( this, new Task[] { loadCSVAssetsTask }, null );
			Task loadScenesTask = new LoadScenesTask( this, new Task[] { loadAssetsTask }, null );
			Task loadManagersTask = new LoadManagers( this, new Task[] { loadScenesTask }, null );
			
			// Waits for both login and scene loading, and the save system download in turn waits
			// for it.
			Task underAttackTask = new UnderAttackTask( this, new Task[] { loginOrSignUpTask, loadScenesTask }, null );
			
			Task connectSocketTask = new ConnectSocketTask( this, new Task[] { getDomainTask }, null );
			
			Task downloadSaveSystemTask = new DownloadSaveSystemTask( this, new Task[] { loadScenesTask, underAttackTask }, null );
			
			Task loadPlayerGSTask;
			Task unLoadLoadingSceneTask;
			
			// The tutorial branch inserts a check between the save system download and the player
			// GS load.
			if( needToPlayTutorial )
			{
				Task checkPlayTutorialTask = new CheckPlayTutorialTask( this, new Task[] { downloadSaveSystemTask }, null );
				loadPlayerGSTask = new LoadPlayerGSTask( this, new Task[] { checkPlayTutorialTask }, null );
				tasks.Add( checkPlayTutorialTask );
			}
			else
			{
				loadPlayerGSTask = new LoadPlayerGSTask( this, new Task[] { downloadSaveSystemTask }, null );
			}
			
			Task updateNodePropsTask = new UpdateNodeProps( this, new Task[] { connectSocketTask, loadPlayerGSTask }, null );
			if( !needToPlayTutorial )
			{
				unLoadLoadingSceneTask = new UnLoadLoadingSceneTask( this, new Task[] { updateNodePropsTask }, null );
			}
			else
			{
				unLoadLoadingSceneTask = new UnLoadLoadingSceneTask( this, new Task[] { updateNodePropsTask }, null );
			}
			
			// The order of the adds sets the visit order. Update walks the list from the end, so
			// connectSocketTask is checked first each frame. A task checked after its dependency
			// in the same pass can start in the frame that dependency completes; otherwise it
			// waits for the next frame.
			tasks.Add( unLoadLoadingSceneTask );
			
			tasks.Add( updateNodePropsTask );
			tasks.Add( downloadSaveSystemTask );
			tasks.Add( loadPlayerGSTask );
			
			tasks.Add( loadManagersTask );
			tasks.Add( loadCSVAssetsTask );
			tasks.Add( initLoadingScreenTask );
			tasks.Add( getDomainTask );
			tasks.Add( loadAssetsTask );
			tasks.Add( getServerStatusTask );
			tasks.Add( loadLoadingSceneTask );
			tasks.Add( loadScenesTask );
			tasks.Add( loadSpecialNameAndPwTask );
			
			tasks.Add( loginOrSignUpTask );
			tasks.Add( underAttackTask );
			tasks.Add( connectSocketTask );

			taskDoneCount = 0;
			// Taken after all adds: 16 with stored credentials and no tutorial, 19 with sign-up
			// and the tutorial.
			totalTasksToDoCount = (short)tasks.Count;

			// Update only starts polling from here.
			enabled = true;
		}
		
		private void Update()
		{
			// Polling is suspended while a reload is under way.
			if( GameApplication.reLoading )
				return;
				
			bool isThrowException = false;
			
			try
			{
				// use this instead of foreach to avoid InvalidOperationException
				int i = tasks.Count;
				// Walking backward means RemoveAt(i) only shifts entries already visited in this
				// pass.
				while( i-- > 0 )
				{
					Task task = tasks[ i ];
					// A task can start, finish and be removed in one pass if execute leaves it
					// ReadyToComplete and its end dependencies are already done.
					if( task.canExecute() )
					{
						task.execute();
						if( OnTaskStarted != null ) OnTaskStarted( task );
					}
					
					if( task.isReadyToComplete() )
					{
						task.executeComplete();
					}
					
					if( task.isCompleted() )
					{
						// The count moves once per removed task, so it reaches the total exactly
						// when the list empties; that last task sits at index 0, so the loop ends
						// afterwards.
						bool finishedAll = ( ++taskDoneCount >= totalTasksToDoCount );
						
						if( OnTaskCompleted != null ) OnTaskCompleted( task );
						if( OnTaskCountChanged != null ) OnTaskCountChanged( taskDoneCount, totalTasksToDoCount );
						
						tasks.RemoveAt( i );
						if( finishedAll )
						{
							finishAllTasks();
						}
					}
					else if( task.isFail() )
					{
						// Any failure halts the whole flow: coroutines are stopped, the component
						// is disabled so Update stops running, input is re-enabled and the pass
						// ends at once.
						if( OnTaskFail != null ) OnTaskFail( task );
						
						UnityEngine.Debug.LogError( ". Fail: " + task.GetType().Name );
						
						// stop all tasks if fail
						StopAllCoroutines();
						enabled = false;
						SingletonEntity<GameInput>.Instance.setState( InputState.Active );
						break;
					}
				}
			}
			catch( Exception e )
			{
				// An exception from any task triggers a full game reload rather than the failure
				// path, and disabling the component makes this the last pass.
				isThrowException = true;
				Debug.LogError( e );
			}
			
			if( isThrowException )
			{
				SingletonMono<GameApplication>.Instance.doReload();
				enabled = false;
			}
		}
		
		private void finishAllTasks()
		{
			// Marks startup as finished and reactivates input before the flow object is destroyed;
			// OnDestroy then clears the subscribers.
			SingletonMono<SceneManager>.Instance.setStartingTheGame( false );
			GameApplication.reLoading = false;
			SingletonEntity<GameInput>.Instance.setState( InputState.Active );
			
			Destroy( gameObject );
		}
		
		public void printUncompletedTasks()
		{
			// The builder is shared, so its contents are reset first.
			Utils.sharedSB.Length = 0;
			
			for( int i = 0, size = tasks.Count; i < size; i++ )
			{
				// Completed tasks are already gone from the list, and tasks that are
				// ReadyToComplete or Fail are not printed.
				if( tasks[ i ].state == Task.State.Doing || tasks[ i ].state == Task.State.NotStarted )
				{
					Utils.sharedSB.AppendLine( tasks[ i ].GetType().Name + "  " + tasks[ i ].state );
				}
			}

			Debug.Log( Utils.sharedSB.ToString() );
		}
		
		public short getTotalTasksToDoCount()
		{
			return totalTasksToDoCount;
		}
		
		public short getTaskDoneCount()
		{
			return taskDoneCount;
		}
		
		public bool isStartingTheGame()
		{
			// Before the graph is built both counts are zero, so this is false; after that it
			// stays true until the last task completes.
			return taskDoneCount < totalTasksToDoCount;
		}

		private bool isTaskInDoingState( TaskID id )
		{
			Task task = GetTaskById( id );
			// A null result means the id is not pending, which includes a task already completed
			// and removed.
			return task == null ? false : task.isDoing();
		}

		public Task GetTaskById( TaskID id )
		{
			foreach( Task task in tasks )
			{
				// The first match wins; completed tasks can no longer be found.
				if( task.id == id )
					return task;
			}
			return null;
		}
		
		public void waitThenCallFunc( float waitSec, System.Action callFunc )
		{
			// The coroutine runs on this component, so a failure, an app pause or destruction
			// stops it and the callback never runs.
			StartCoroutine( waitThenCallFuncCo( waitSec, callFunc ) );
		}
		
		public void waitFramesThenCallFunc( float waitFrames, System.Action callFunc )
		{
			StartCoroutine( waitFramesThenCallFuncCo( waitFrames, callFunc ) );
		}
		
		public IEnumerator waitThenCallFuncCo( float waitSec, System.Action callFunc )
		{
			yield return new WaitForSeconds( waitSec );
			callFunc();
		}
		
		public IEnumerator waitFramesThenCallFuncCo( float waitFrames, System.Action callFunc )
		{
			// The count is a float that is decremented after each check: 2 yields twice, and 1.5
			// also yields twice before the callback.
			while( waitFrames-- > 0 )
			{
				yield return null;
			}
			callFunc();
		}
		
		public void logoAndLoadingSceneCameraActive( bool active )
		{
			logoAndLoadingScreenCamera.SetActive( active );
		}
		
		void OnDestroy()
		{
			// Subscriptions go away with the object, and any pending waits are cancelled.
			OnTaskCompleted = null;
			OnTaskStarted = null;
			OnTaskCountChanged = null;
			StopAllCoroutines();
		}
	}
}
