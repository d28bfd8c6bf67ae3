/*
 * Logical connectors for joining trigger conditions: AND, OR or XOR.
 */
namespace EvtaDor.Framework.TriggerSys
{
    public enum Connector
    {
        AND,
        OR,
        XOR
    }
}
