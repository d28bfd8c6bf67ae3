/*
 * Counts down to an absolute completion time by asking GlobalTimePlanner how many seconds are
 * left, and exposes progress against a fixed total. Callers must poll update() repeatedly. The
 * first poll that sees zero or less runs the finish callback once and marks the bar finished.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;

	public class BarHelper
	{
		protected ObscuredDouble remainingSec;
		protected ObscuredDouble totalSec;
		private Action onFinish;
		private ObscuredDouble completeTimeSec;
		protected bool _finished;
		protected bool _creating;
		private GlobalTimePlanner globalTimeP;

		public BarHelper(Action onFinish, double completeTimeSec, int totalS ) 
		{
			this.globalTimeP = SingletonMono<GlobalTimePlanner>.Instance;
			this.onFinish = onFinish;
			this.completeTimeSec = completeTimeSec;
			this.totalSec = (ObscuredDouble)totalS;
			this.remainingSec = (ObscuredDouble)this.globalTimeP.remainingTimeSec(completeTimeSec);
		}

		public float getPertentageCompletedInversed()
		{
			// Progress is 1 minus the remaining fraction: with totalSec 100 and remainingSec 25
			// this returns 0.75.
			return (float)(1.0 - this.remainingSec / this.totalSec);
		}

		public void update(){
			if (this._finished) {
				return;
			}

			this.remainingSec = (ObscuredDouble)this.globalTimeP.remainingTimeSec(this.completeTimeSec);

			// The callback runs before _finished is set, and later calls return early at the top,
			// so it fires only once.
			if(this.remainingSec <= 0) {
				updateFinish();
				this._finished = true;
			}
		}

		protected virtual void updateFinish() {
			if (this.onFinish != null) {
				this.onFinish();
			}
		}

		/**
	* Called when the user request to upgrade immediately.
	*/
		public virtual void finishNow()
		{
			this.remainingSec = (ObscuredDouble)0.0;
		}

		public bool isFinished()
		{
			return this._finished;
		}

		public float getRemainingTime(){
			return (float)this.remainingSec;
		}

		public double getCompletedTimeSec() {
			return this.completeTimeSec;
		}

		public bool getCreating()
		{
			return this._creating;
		}

		public void setCreating(bool creating){
			this._creating = creating;
		}

		public void setCompleteTimeSec(double completeTimeSec)
		{
			// remainingSec is recomputed here so getters reflect the new time before the next
			// update().
			this.remainingSec =  (ObscuredDouble)this.globalTimeP.remainingTimeSec(completeTimeSec);
			this.completeTimeSec = completeTimeSec;
		}

		public void setTotalSec(double totalS)
		{
			this.totalSec = (ObscuredDouble)totalS;
		}
	}
