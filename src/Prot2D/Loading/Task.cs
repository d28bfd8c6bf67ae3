/*
 * Base for startup steps driven by StartGameFlow: a task moves from NotStarted through Doing or
 * ReadyToComplete to Completed, or it ends in Fail. The flow polls canExecute, isReadyToComplete,
 * isCompleted and isFail every frame, and subclasses change state inside execute and
 * executeComplete.
 */
using System.Text;
using UnityEngine;
using System.Collections.Generic;


namespace Prot2D.Loading
{
	public abstract class Task
	{
		public delegate void TaskProgressChanged( float progress );
		public event TaskProgressChanged OnTaskProgressChanged;
		
		public const float SOCKET_TIME_OUT = 60;

		public enum State { NotStarted, Doing, ReadyToComplete, Completed, Fail }
		
		public TaskID id;
		
		private IList<Task> startTaskDependencies;
		private IList<Task> endTaskDependencies;
		/// <summary>
		/// Set by subclasses; the flow reads it every frame to decide what to call next.
		/// </summary>
		public State state;
		public float progress;
		
		protected StartGameFlow startGameFlow;
		
		public Task( TaskID id, StartGameFlow startGameFlow, Task[] startTaskDependences, Task[] endTaskDependences )
		{
			this.id = id;
			this.startGameFlow = startGameFlow;
			this.startTaskDependencies = startTaskDependences;
			this.endTaskDependencies = endTaskDependences;
		}
		
		public bool canExecute()
		{
			// Only a task that has not started can execute, and a null dependency list counts as
			// satisfied.
			bool isOk = state == State.NotStarted;
			
			if( isOk && startTaskDependencies != null )
			{
				int i = startTaskDependencies.Count;
				// Stops at the first start dependency that is not Completed.
				while( isOk && i-- > 0 )
				{
					isOk &= startTaskDependencies[ i ].isCompleted();
				}
			}
			
			return isOk;
		}
		
		private bool canComplete()
		{
			bool isOk = true;
			
			if( isOk && endTaskDependencies != null )
			{
				int i = endTaskDependencies.Count;
				while( isOk && i-- > 0 )
				{
					isOk &= endTaskDependencies[ i ].isCompleted();
				}
			}
			
			return isOk;
		}
		
		public abstract void execute();
		
		public abstract void executeComplete();

		public bool isCompleted()
		{
			return state == State.Completed;
		}
		
		public bool isReadyToComplete()
		{
			// Reaching ReadyToComplete is not enough: every end dependency must also be Completed
			// before the flow calls executeComplete.
			return state == State.ReadyToComplete && canComplete();
		}
		
		public bool isDoing()
		{
			return state == State.Doing;
		}
		
		public bool isFail()
		{
			return state == State.Fail;
		}
		
		public void setProgress( float progress )
		{
			this.progress = progress;

			if( OnTaskProgressChanged != null )
			{
				OnTaskProgressChanged( this.progress );
			}
			
			// Listeners are told about 1 and then dropped, so later progress changes reach nobody.
			if( this.progress == 1 )
			{
				OnTaskProgressChanged = null;
			}
		}
		
		// watcher
		
		public void _Start_Watch()
		{
		}
		
		public void _Stop_Watch()
		{
		}
		
		public long WatchMiliseconds()
		{
			long result = -1;
			
			return result;
		}
		
		public void WatchInfo( StringBuilder sb )
		{
		}
	}
}
