/*
 * Abstract base for battle-map spells. init must run first: it assigns the id, world, player,
 * target, model and position, starts the pre-deploy and deploy effects, and hooks the GameTrigger
 * so its fire and removal events reach the subclass's onTriggerHandler and onRemoveTrigger. A
 * targeted spell also registers in the static SharedSpells registry, where a newer spell of the
 * same TID on that target cancels the older one's trigger. destroy reverses the battle-end
 * subscription, the registry entry and both effects.
 */
using UnityEngine;

using EvtaDor.Messages;

public abstract class Spell : BattleMapGameEntity
{
    public SpellModel spellModel;

    /// <summary>
    /// Stays null when init receives no trigger; isValidSpellForEntity dereferences it.
    /// </summary>
    protected GameTrigger gameTrigger;
    protected BattleMapGameEntity target;
    protected int preDeployEffectId;
    protected int deployEffectId;

    protected Spell()
    {
    }

    /// <summary>
    /// One registry for every Spell instance, emptied only by clearShared.
    /// </summary>
    protected static SharedSpells sharedSpells = new SharedSpells();

    public virtual bool init(BattleMap world, SpellModel spellModel, Player p,
        Point centerCell, BattleMapGameEntity entityTarget, GameTrigger gameTrigger)
    {
        // Sets up the id and battleMap that setTrigger and the effect arguments rely on, so it
        // must precede them.
        init(AdminID.getNextValidID(), world);
        this.setPlayer(p);
        this.target = entityTarget;
        this.spellModel = spellModel;
        this.cell = centerCell;
        this.updatePosFromCell(Constants.BATTLE_MAP_GRID_SPACE);

        // The pre-deploy effect lasts StartDelay; the deploy effect starts after StartDelay and
        // runs for DurationActive.
        EffectArgs preDeployArgs = new EffectArgs()
        {
            {EffKey.origin_x, this.position.x},
            {EffKey.origin_y, this.position.y},
            {EffKey.radius, this.spellModel.Radius},
            {EffKey.duration, this.spellModel.StartDelay}
        };
        EffectArgs deployArgs = new EffectArgs()
        {
            {EffKey.owner_id, this.id},
            {EffKey.origin_x, this.position.x},
            {EffKey.origin_y, this.position.y},
            {EffKey.radius, this.spellModel.Radius},
            {EffKey.delay, this.spellModel.StartDelay},
            {EffKey.duration, this.spellModel.DurationActive},
            {EffKey.buff_duration, this.spellModel.BuffTime}
        };
        // The effect ids are kept so destroy can stop both effects.
        this.preDeployEffectId = Locator.getEffectSys().playEffect(this.spellModel.PreDeployEffect, preDeployArgs, false);
        this.deployEffectId = Locator.getEffectSys().playEffect(this.spellModel.DeployEffect, deployArgs, false);
        this.state = Status.alive;
        this.setTrigger(gameTrigger);

        if (this.target != null)
        {
            // An earlier spell with the same TID on this target has its trigger marked for
            // removal, and its registry entry is replaced by this spell.
            Spell s = Spell.sharedSpells.findSpellEqualAffectOnEntity(this, this.target.getID());
            if (s != null)
            {
                s.gameTrigger.setToBeRemovedFromGame();
                Spell.sharedSpells.overrideEffectFromEntity(this, this.target.getID());
            }
            Spell.sharedSpells.applyEffectOnEntity(this, this.target.getID());
        }
        return true;
    }


    /// <summary>
    /// Subclasses that override this call the base first so the spell is disabled.
    /// </summary>
    protected virtual void onRemoveTrigger()
    {
        this.setDisabled();
    }


    /// <summary>
    /// Unsubscribes itself, so the battle end removes the trigger only once per spell.
    /// </summary>
    private void handleOnEndBattle()
    {
        this.gameTrigger.setToBeRemovedFromGame();
        this.battleMap.getAttackManager().getBattleController().OnEndBattle -= this.handleOnEndBattle;
    }

    public void setTrigger(GameTrigger gameTrigger)
    {
        if (gameTrigger != null)
        {
            // Ending the battle thereby removes this spell's trigger, even if it is still active.
            this.battleMap.getAttackManager().getBattleController().OnEndBattle += this.handleOnEndBattle;
            this.battleMap.map.registerGameTrigger(gameTrigger);
            this.gameTrigger = gameTrigger;
            this.gameTrigger.OnTrigger += onTriggerHandler;
            this.gameTrigger.OnRemoveTrigger += onRemoveTrigger;
        }
    }

    protected virtual void onTriggerHandler(BattleMapGameEntity mapGameEntity)
    {
    }

    public virtual bool isValidSpellForEntity(BattleMapGameEntity entity)
    {
        return this.gameTrigger.isValidTriggerForEntity(entity);
    }

    public override void destroy()
    {
        // Mirrors setTrigger, which subscribes only when a trigger was given.
        if (this.gameTrigger != null)
        {
            this.battleMap.getAttackManager().getBattleController().OnEndBattle -= this.handleOnEndBattle;
        }
        base.destroy();
        setDisabled();

        if (this.target != null)
        {
            // Removal matches by TID, as in SharedSpells.removeEffectFromEntity.
            Spell.sharedSpells.removeEffectFromEntity(this, this.target.getID());
        }
        Locator.getEffectSys().removeEffect(this.preDeployEffectId);
        Locator.getEffectSys().removeEffect(this.deployEffectId);
    }

    public override bool handleMessage(Telegram msg)
    {
        switch (msg.msg)
        {
            case MessageType.Msg_YouKillMe:
                // The sender id must resolve to a live BattleMapGameEntity, or this cast or the
                // next call fails.
                var en = (BattleMapGameEntity)Singleton<EntityManager>.Instance.getEntityFromID(msg.sender);
                if (en.getCommonModel().getTID().isBuilding())
                {
                    this.player.getEntitties().notifyTeamOfBuildingRemoval((Building)en, null);
                }
                // Msg_YouKillMe counts as handled whether or not the sender was a building.
                return true;
        }
        return false;
    }

    public BattleMapGameEntity getTarget()
    {
        return this.target;
    }

    public static void clearShared()
    {
        Spell.sharedSpells.clear();
    }

    public override ICommonModel getCommonModel()
    {
        return this.spellModel;
    }
}
