/// <summary>
/// Follows the unit's spell system and, when the current spell is an attack-building spell, hands
/// control to a GoalAffectedByAttackBuildingSpell subgoal. The goal completes when no spell is
/// present, or when an unhandled Msg_TriggerEffectCompleted arrives, which also clears the spell.
/// </summary>
public class GoalAffectedBySpell : GoalComposite
{
	private Point centerCell;
	private Spell spell;
	public GoalAffectedBySpell(Unit pUnit) : base(pUnit, GoalType.goal_affected_by_spell)
    {
    }

	public override void activate()
	{
		UnitSpellSystem spellSys = this.owner.getSpellSys();
		if(spellSys.isSpellPressent())
		{
			this.spell = this.owner.getSpellSys().getCurSpell();
			// Other spell types add no subgoal, so processSubgoals reports completed on the next
			// tick.
			if(this.spell.spellModel.TID == TID.TID_SPELL_ATTACK_BUILDING)
			{
				base.removeAllSubgoals();
				base.addSubgoal(new GoalAffectedByAttackBuildingSpell(this.owner, (AttackBuildingSpell)this.spell));
			}
			this.status = Goal.GoalResults.active;
		}
		else
		{
			this.status = Goal.GoalResults.completed;
		}
	}

	public override Goal.GoalResults process()
	{
		this.activateIfInactive();
		this.status = base.processSubgoals();
		if(this.status == Goal.GoalResults.failed)
		{
			this.activate();
		}
		// If the spell system now holds a different spell, or none, going inactive makes the next
		// process call rerun activate and pick up the change.
		if(this.spell != this.owner.getSpellSys().getCurSpell())
		{
			this.status = Goal.GoalResults.inactive;
		}
		return this.status;
	}

	public override void terminate()
	{
	}

	public override bool handleMessage(Telegram msg)
	{
		bool handled = base.forwardMessageToFrontMostSubgoal(msg);
		if(!handled)
		{
			EvtaDor.Messages.MessageType messageType = msg.msg;
			if(messageType != EvtaDor.Messages.MessageType.Msg_TriggerEffectCompleted)
			{
				return false;
			}
			this.status = Goal.GoalResults.completed;
			this.owner.getSpellSys().clearSpell();
			return true;
		}
		return true;
	}
}
