/*
 * Holds the game's Scheduler and runs it: its clock starts with the component and every frame
 * executes the tasks that are due (Collector's resource ticks, the battle Media's 60 Hz steps).
 */
using UnityEngine;
using EvtaDor.Framework.Scheduler;

public class SchedulerMono : SingletonMono<SchedulerMono>
{
	private Scheduler scheduler;

	public override void Awake() {
		base.Awake();
		getScheduler();
	}

	public Scheduler getScheduler() {
		if (scheduler == null) {
			scheduler = new Scheduler(null);
			scheduler.Run();
		}
		return scheduler;
	}

	void Update() {
		getScheduler().ExecuteFrame();
	}
}
