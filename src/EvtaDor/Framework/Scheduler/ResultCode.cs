/*
 * Result of Scheduler.ExecuteFrame.
 */
namespace EvtaDor.Framework.Scheduler
{
	public static class ResultCode
	{
		public const int OK = 0;
	}
}
