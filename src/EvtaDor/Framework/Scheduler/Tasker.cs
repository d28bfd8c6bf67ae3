/*
 * Enumerations for a scheduled task's timing basis (time, frame or render) and its lifecycle
 * state.
 */
namespace EvtaDor.Framework.Scheduler
{
    public enum TaskType
    {
        TASK_TIME,
        TASK_FRAME,
        TASK_RENDER
    }

    public enum TaskState
    {
        TASK_ACTIVE,
        TASK_PAUSE,
        TASK_DELETE
    }
}
