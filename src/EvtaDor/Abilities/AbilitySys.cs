/*
 * Builds one ability slot per game event from the ability names in the unit's model, and fires the
 * slot when that event occurs. Update steps every running ability, and Reset resets all slots and
 * restores the unit's scale. Captain units never fire abilities. A tap that fires an ability also
 * plays a short scale pulse on the unit's transform, and Reset undoes it using the scale captured
 * at construction.
 */
using EvtaDor.Abilities;
using UnityEngine;

namespace EvtaDor.Abilities
{
	public sealed class AbilitySys
	{
		/// <summary>
		/// Indexed by the event's byte value; a slot stays null when the model names no ability for
		/// that event.
		/// </summary>
		private AbilityBase[] abilityPerEvent;

		private Unit owner;

		private Vector3 defaultScale;

		public Unit Owner
		{
			get
			{
				return owner;
			}
		}

		public AbilitySys(Unit owner)
		{
			this.owner = owner;
			// Eleven slots, one per event mapped below; an event whose byte value is 11 or more
			// would index past the end.
			abilityPerEvent = new AbilityBase[11];
			MapAbilityToEvent(AbilityEvent.OnClick, owner.unitModel.OnClick);
			MapAbilityToEvent(AbilityEvent.OnSpawn, owner.unitModel.OnSpawn);
			MapAbilityToEvent(AbilityEvent.OnTargetKill, owner.unitModel.OnTargetKill);
			MapAbilityToEvent(AbilityEvent.OnFirstHit, owner.unitModel.OnHitFirst);
			MapAbilityToEvent(AbilityEvent.OnAfterFirstHitEver, owner.unitModel.OnAfterHitFirstEver);
			MapAbilityToEvent(AbilityEvent.OnDeath, owner.unitModel.OnDeath);
			MapAbilityToEvent(AbilityEvent.OnTargetDeath, owner.unitModel.OnTargetDeath);
			MapAbilityToEvent(AbilityEvent.OnHit, owner.unitModel.OnHit);
			MapAbilityToEvent(AbilityEvent.OnAfterHit, owner.unitModel.OnAfterHit);
			MapAbilityToEvent(AbilityEvent.OnFirstHitEver, owner.unitModel.OnHitFirstEver);
			MapAbilityToEvent(AbilityEvent.OnGetHit, owner.unitModel.OnGetHit);
			// Captured once here so Reset can put back the scale even if a click pulse was cut off
			// mid-way.
			defaultScale = owner.getAnimSys().getTransform().localScale;
		}

		private void MapAbilityToEvent(AbilityEvent abilityEvent, string abilityName)
		{
			// A null or empty name leaves the slot null, which abilityEvent, Update and Reset all
			// skip.
			if (!string.IsNullOrEmpty(abilityName))
			{
				int slot = (byte)abilityEvent;
				AbilityModel[] abilities = AbilityModel.FindByNameAll(abilityName);
				abilityPerEvent[slot] = new AbilityBase((byte)abilityEvent, abilities);
				abilityPerEvent[slot].Parent = this;
			}
		}

		/// <summary>
		/// Does nothing for captains or for events with no slot, and then there is no click pulse
		/// either.
		/// </summary>
		public void abilityEvent(AbilityEvent eventType, BattleMapGameEntity extraInfo = null)
		{
			if (!owner.getPathPlanner().captain)
			{
				AbilityBase abilityBase = abilityPerEvent[(byte)eventType];
				if (abilityBase != null)
				{
					abilityBase.Activate();
					if (eventType == AbilityEvent.OnClick)
					{
						// Scales by 1.1 over 0.1s, then reverses: a unit at scale 1 grows to 1.1
						// and returns to 1 after 0.2s in total.
						Cocos2D.CCScaleBy scaleUp = new Cocos2D.CCScaleBy(0.1f, 1.1f);
						Cocos2D.CCFiniteTimeAction scaleDown = scaleUp.Reverse();
						Cocos2D.CCSequence action = new Cocos2D.CCSequence(scaleUp, scaleDown);
						Singleton<Cocos2D.CCActionManager>.Instance.AddAction(action, owner.getAnimSys().getTransform(), false);
					}
				}
			}
		}

		public void Update()
		{
			for (int i = 0; i < abilityPerEvent.Length; i++)
			{
				if (abilityPerEvent[i] != null && abilityPerEvent[i].State == AbilityBase.EState.Running)
				{
					abilityPerEvent[i].UpdateAbility();
				}
			}
		}

		public void Reset()
		{
			for (int i = 0; i < abilityPerEvent.Length; i++)
			{
				if (abilityPerEvent[i] != null)
				{
					abilityPerEvent[i].ResetAbility();
				}
			}
			owner.getAnimSys().getTransform().localScale = defaultScale;
		}
	}
}
