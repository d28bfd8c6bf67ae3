/*
 * States an input can be in, including delayed transitions and timed durations.
 */
namespace EvtaDor
{
    public enum InputState
    {
        Active,
        Inactive,
        DelayToActive,
        DelayToInative,
        ActiveDuration,
        InactiveDuration
    }
}
