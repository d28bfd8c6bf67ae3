/*
 * Creates a circular area trigger on the battle map and, for each entity the trigger reports,
 * dispatches the given message from the sender to that entity with the given extra payload. The
 * constructor builds the trigger through the map's trigger factory, attaches the handler and then
 * registers the trigger. The static helpers build an area from a unit's or projectile's trigger
 * profile at its cell. For a dying unit, the payload is the unit's damage, scaled when it has a
 * preferred target.
 */
using C5;
using UnityEngine;
using EvtaDor.Messages;

public class AOE
{
    private int damage;
    private int senderId;
    private MessageType msg;
    private object extraInfo;
    public GameTrigger gameTrigger;

    public AOE(GameTrigger.TriggerInfo profile, Point centerCell, int cellCollW, int cellCollH, int senderId, MessageType msg, object extraInfo)
    {
        this.msg = msg;
        this.extraInfo = extraInfo;
        this.senderId = senderId;
        gameTrigger = BattleMap.Instance.map.getTriggerFactory().createGameTrigger(profile, centerCell, cellCollW, cellCollH, GameTriggerRegion.Shape.Circular);
        // The delegate is built from a virtual method, so it calls a subclass's override when one
        // exists.
        gameTrigger.OnTrigger += onTriggerHandler;
        BattleMap.Instance.map.registerGameTrigger(gameTrigger);
    }

    protected virtual void onTriggerHandler(BattleMapGameEntity entity)
    {
        SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0, senderId, entity.getID(), msg, extraInfo);
    }

    public static void createDieAOE(Unit unit)
    {
        GameTrigger.TriggerInfo profile = unit.TriggerInfo();
        // This damage value, possibly multiplied, travels as the message's extra info to each
        // entity hit.
        int extraDmg = tryPreferedTarget(unit);
        // Uses sender ID 0 and a 1x1 cell collision size; the new object is not stored and acts
        // only through the handler on the registered trigger.
        new AOE(profile, unit.cell, 1, 1, 0, MessageType.Msg_TakeHitPoints, extraDmg);
    }

    protected static int tryPreferedTarget(Unit unitOwner)
    {
        // Set by the target system only when it reports a preferred target: damage 40 with
        // multiplier 3 returns 120, otherwise 40 is returned unchanged.
        int preferedClassDmgMult = 0;
        bool isPrefered = unitOwner.getTargetSys().isPreferedTarget(ref preferedClassDmgMult);
        int finalDmg = unitOwner.unitModel.Damage;
        if (isPrefered)
        {
            finalDmg *= preferedClassDmgMult;
        }
        return finalDmg;
    }

    public static void createProjectileAOE(Projectile projectile, MessageType msg, object extraInfo)
    {
        GameTrigger.TriggerInfo profile = projectile.TriggerInfo();
        new AOE(profile, projectile.cell, 1, 1, 0, msg, extraInfo);
    }
}
