/*
 * Base class for timed production jobs. It keeps a building id, total and remaining second
 * counters, a pause flag and a per-frame flag that update raises when output is due. Subclasses
 * implement update and isCompleted, and they change both counters together through the add and
 * take helpers.
 */
using System;
using EvtaDor.Production;
using CodeStage.AntiCheat.ObscuredTypes;

namespace EvtaDor.Production
{
	[Serializable]
	public abstract class Production
	{
		public const int IN_PROGRESS = 0;
		protected double pausedSec;
	
		protected int _buildingID;

		protected bool paused;
	
		protected ObscuredInt _totalSec;
		protected ObscuredFloat _remainingSec;
	
		protected bool produceThisFrame;

		protected bool isUnitProd;
	
		public abstract void update (float dt);
		public abstract bool isCompleted ();
	
		protected Production ()
		{
		}

		public void setPaused (bool paused) 
		{
			// Pausing records the current planner time in pausedSec; resuming only clears the flag
			// and leaves pausedSec unchanged.
			if (paused) 
			    pausedSec = SingletonMono<GlobalTimePlanner>.Instance.nowSec ();
		
			this.paused = paused;		
		}

		public bool isPaused () { return paused; }

		public bool needToProduce () { return produceThisFrame; }

		public void setNeedToProduce (bool needToProduce)
		{
			produceThisFrame = needToProduce;
		}

		public bool isUnitProdution ()
		{
			return isUnitProd;
		}

		protected void addProductionTime (int time)
		{
			addProductionTotalTime (time);
			addProductionRemainingTime (time);
		}	
	
		/// <summary>
		/// The total is cut to whole seconds while the remaining count takes the full float, so
		/// taking 7.6 removes 7 from the total and 7.6 from the remaining.
		/// </summary>
		protected void takeProductionTime (float time)
		{
			takeProductionTotalTime ((int) time);
			takeProductionRemainingTime (time);
		}
	
		protected void addProductionTotalTime (int time)
		{
			_totalSec += time;
		}
	
		protected void addProductionRemainingTime (float time)
		{
			_remainingSec +=  time;
		}
	
		public void takeProductionTotalTime (int time)
		{
			_totalSec -= time;
		}
	
		protected void takeProductionRemainingTime (float time)
		{
			_remainingSec -= time ;
		}

		public float getTotalSec() { return (int) _totalSec; }
		public float getRemainingSec() { return _remainingSec; }
		public int getBuildingID() { return _buildingID; }
	}
}
