/*
 * Base for abilities that hold an ordered list of child abilities. init resets the children too,
 * and the two process helpers walk the list from the back. One helper removes finished children
 * and the other keeps them in place. Messages and rendering go only to the first child.
 */
using System.Collections.Generic;

namespace EvtaDor.Abilities {
	public abstract class AbilityComposite : AbilitySimple {

		protected List<AbilitySimple> subAbilities;

		public AbilityComposite(Unit owner, AbilityModel type): base(owner, type){
			subAbilities = new List<AbilitySimple>(1);
		}

        public override void addSubability(AbilitySimple e) {
            subAbilities.Add(e);
        }

		public override void init() {
			base.init();
			initSubAbilities();
		}

		protected void initSubAbilities() {
			int count = subAbilities.Count;
			while(count-- > 0)
				subAbilities[count].init();
		}

		/// <summary>
		/// Terminates each child and then empties the list, while terminateAllSubabilities below
		/// leaves them in it.
		/// </summary>
		public void removeAllSubabilities() {
			for(int i=0;i< subAbilities.Count;i++) {
				subAbilities[i].terminate();
			}
			subAbilities.Clear();
		}
		
		public void terminateAllSubabilities() {
			for(int i=0;i< subAbilities.Count;i++) {
				subAbilities[i].terminate();
			}
		}

        protected AbilityStatus processSubabilities() {
			int count = subAbilities.Count;
			// Walking from the end keeps RemoveAt safe: with three children, removing index 1
			// shifts only index 2, which was already processed.
			while(count-- > 0) {
				var s = subAbilities[count].process();
				if(s == AbilityStatus.completed || s == AbilityStatus.failed) {
					subAbilities[count].terminate();
					subAbilities.RemoveAt(count);
				}
			}
            // An empty list counts as completed.
            return subAbilities.Count > 0 ? AbilityStatus.active : AbilityStatus.completed;
        }
		
		protected AbilityStatus processSubabilitiesWithoutRemoving() {
			int count = subAbilities.Count;
			bool completedAll = true;
			while(count-- > 0) {
				AbilityStatus  s = subAbilities[count].process();
				// Kept children that finished are terminated again on every later call; terminated
				// ones count as done, so an empty list or an all-finished list yields completed.
				if(s == AbilityStatus.completed || s == AbilityStatus.failed) {
					subAbilities[count].terminate();
				}else if(s != AbilityStatus.terminated){
					completedAll = false;
				}
					
			}
			return completedAll ? AbilityStatus.completed : AbilityStatus.active;
		}

		/// <summary>
		/// Only index 0 receives messages; later children never see them.
		/// </summary>
		protected bool forwardMessageToFrontMostSubAbility(Telegram msg) {
			if (subAbilities.Count>0)
				return subAbilities[0].handleMessage(msg);
			return false;
		}
		
		public override bool handleMessage(Telegram msg) {
			return forwardMessageToFrontMostSubAbility(msg);
		}
		
		public override void render() {
			if (subAbilities.Count>0)
				subAbilities[0].render();
		}

	}
}
