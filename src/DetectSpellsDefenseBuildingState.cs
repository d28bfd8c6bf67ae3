/*
 * Lets a defense building react only to spell spawns. execute is empty; a Msg_SpellSpawn telegram
 * makes it detect, pick a target and attack once if one was found.
 */
using EvtaDor.Messages;

//green spikes - poison spell
public class DetectSpellsDefenseBuildingState : DefenseBuildingState
{
    private DetectSpellsDefenseBuildingState() { }

    private static DetectSpellsDefenseBuildingState instance = new DetectSpellsDefenseBuildingState();
    public static DefenseBuildingState Instance
    {
        get
        {
            return instance;
        }
    }

    public override void enter(DefenseBuilding entity)
    { }

    public override void execute(DefenseBuilding entity, float dt)
    { }

    public override void exit(DefenseBuilding entity)
    { }

    public override bool onMessage(DefenseBuilding agent, Telegram msg)
    {
        // Returns true for Msg_SpellSpawn, so the state machine does not also pass it to the
        // global state. Every other message returns false and falls through to the global state.
        switch (msg.msg)
        {
            case MessageType.Msg_SpellSpawn:
                {//green spikes spark the smell of an unit to attack, the defense buildings will rebember the unit and get into target&attack state
                    agent.detectUnits();
                    agent.targetUnits();
                    if (agent.getTargetSys().isTargetPresent())
                    {
                        agent.attackUnit();
                    }
                }
                return true;
        }

        //send msg to global state if no msg received here
        return false;
    }
}
