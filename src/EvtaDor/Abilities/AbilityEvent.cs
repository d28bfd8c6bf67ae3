/*
 * Ability trigger events stored as a byte; Len, valued 11, counts the events before it.
 */
namespace EvtaDor.Abilities
{
    public enum AbilityEvent : byte
    {
        OnClick = 0,
        OnSpawn,
        OnDeath,
        OnTargetDeath,
        OnTargetKill,
        OnHit,
        OnAfterHit,
        OnFirstHit,
        OnFirstHitEver,
        OnAfterFirstHitEver,
        OnGetHit,
        Len
    }
}
