/*
 * States of a scheduled task (TaskInfo.status) and the results of Scheduler.Schedule.
 */
namespace EvtaDor.Framework.Scheduler
{
	public static class TaskStatus
	{
		public const int IDLE = 0;
		public const int SUCCEED = 1;
		public const int FAILED = 2;
		public const int TERMINATED = 3;
	}
}
