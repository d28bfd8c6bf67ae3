/*
 * Anchors the spell on its target building and pushes Msg_AffectedByABTrigger, with the spell
 * itself as extra info, to each entity the trigger fires for. Once the target building is
 * disabled, the trigger is marked for removal instead and the spell stops counting as valid. The
 * trigger region is drawn only when the debug drawTriggers flag is on.
 */
using UnityEngine;
using EvtaDor.Messages;

public class AttackBuildingSpell : Spell
{
    public AttackBuildingSpell()
        : base()
    {
    }

    public override bool init(BattleMap world, SpellModel spellModel, Player p,
        Point centerCell, BattleMapGameEntity target, GameTrigger gameTrigger)
    {
        // The centerCell argument is ignored in favour of the target's blocking center cell, so
        // target must be non-null here.
        return base.init(world,  spellModel, p, target.getBlockingCenterCell(), target, gameTrigger);
    }

    public override void render()
    {
        if (SingletonMono<DebugConstants>.Instance.drawTriggers)
        {
            base.render();
        }
    }

    protected override void onTriggerHandler(BattleMapGameEntity mapGameEntity)
    {
        // This checks the spell's own target, not the entity passed in, so one disabled building
        // ends the effect for every entity.
        if (target.isDisabled())    // target building disabled, remove effect
        {
            gameTrigger.setToBeRemovedFromGame();
        }
        else
        {
            SingletonMono<MessageDispatcher>.Instance.DispatchMsg(
                0,
                0,
                mapGameEntity.getID(),
                MessageType.Msg_AffectedByABTrigger, // tell target building he was hit for instabilization.
                this  // extrainfo is the casts for damage.
            );
        }
    }
 
    public override bool isValidSpellForEntity(BattleMapGameEntity entity)
    {
        // Validity depends on the base trigger check and on the spell's target being enabled,
        // whatever entity is being asked about.
        return ( base.isValidSpellForEntity(entity) && ! target.isDisabled() );
    }

    public override void destroy()
    {
        base.destroy();
    }

}
