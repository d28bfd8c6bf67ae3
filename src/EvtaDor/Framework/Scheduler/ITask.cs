/*
 * Contract for schedulable work, invoked with an id, a time and an argument.
 */
namespace EvtaDor.Framework.Scheduler
{
    public interface ITask
    {
        void Execute(int id, long time, object arg);        
    }
}
