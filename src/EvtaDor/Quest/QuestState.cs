/*
 * Declares quest states and the trigger kinds Stars and MustUse.
 */
namespace EvtaDor.Quest
{
    public enum QuestState
    {
        Active,
        Lock,
        LeagueReq,
        Complete,
        Claimed,
        Opening,
        Expired
    }

    public enum TriggerValue
    {
        Stars,
        MustUse,
        /// <summary>
        /// Len is 2, the number of members above it.
        /// </summary>
        Len
    }
}
