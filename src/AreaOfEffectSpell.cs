/*
 * Gives each entity the trigger fires for an affect-properties buff. init resolves the level-1
 * AffectPropertiesModel named by the spell model. onTriggerHandler then sends that entity an
 * immediate Msg_NewAffectProperties message carrying a new EntityBuff built from that model, the
 * spell model and this spell's id.
 */
using UnityEngine;
using EvtaDor.Messages;
public class AreaOfEffectSpell : Spell
{
    private AffectPropertiesModel affectPropsModel;

    public AreaOfEffectSpell()
        : base()
    {
    }

    public override bool init(BattleMap world, SpellModel spellModel, Player p, Point centerCell, BattleMapGameEntity entityTarget, GameTrigger gameTrigger)
    {
        var rt = base.init(world, spellModel, p, centerCell, entityTarget, gameTrigger);

        // Resolved once here, so every buff this spell sends shares the same properties model.
        this.affectPropsModel = AffectPropertiesModel.FindByName(this.spellModel.AffectProperties, 1); // level

        return rt;
    }
    protected override void onTriggerHandler(BattleMapGameEntity mapGameEntity)
    {
        SingletonMono<MessageDispatcher>.Instance.DispatchMsg(
            0,
            0,
            mapGameEntity.getID(),
            MessageType.Msg_NewAffectProperties,
            new EntityBuff(this.affectPropsModel, this.spellModel, this.id));
    }
}
