public class GoalAffectedBySpell : global::GoalComposite
{
	private global::Point centerCell;
	private global::Spell spell;
	public GoalAffectedBySpell(global::Unit pUnit) : base(pUnit, global::GoalType.goal_affected_by_spell)
    {
    }

	public override void activate()
	{
		global::UnitSpellSystem spellSys = this.owner.getSpellSys();
		if(spellSys.isSpellPressent())
		{
			this.spell = this.owner.getSpellSys().getCurSpell();
			if(this.spell.spellModel.TID == global::TID.TID_SPELL_ATTACK_BUILDING)
			{
				base.removeAllSubgoals();
				base.addSubgoal(new global::GoalAffectedByAttackBuildingSpell(this.owner, (global::AttackBuildingSpell)this.spell));
			}
			this.status = global::Goal.GoalResults.active;
		}
		else
		{
			this.status = global::Goal.GoalResults.completed;
		}
	}

	public override global::Goal.GoalResults process()
	{
		this.activateIfInactive();
		this.status = base.processSubgoals();
		if(this.status == global::Goal.GoalResults.failed)
		{
			this.activate();
		}
		if(this.spell != this.owner.getSpellSys().getCurSpell())
		{
			this.status = global::Goal.GoalResults.inactive;
		}
		return this.status;
	}

	public override void terminate()
	{
	}

	public override bool handleMessage(global::Telegram msg)
	{
		bool handled = base.forwardMessageToFrontMostSubgoal(msg);
		if(!handled)
		{
			global::EvtaDor.Messages.MessageType messageType = msg.msg;
			if(messageType != global::EvtaDor.Messages.MessageType.Msg_TriggerEffectCompleted)
			{
				return false;
			}
			this.status = global::Goal.GoalResults.completed;
			this.owner.getSpellSys().clearSpell();
			return true;
		}
		return true;
	}
}
