/*
 * Base state machine for abilities: status starts inactive, activate moves it on, process is
 * called repeatedly and returns the status, and terminate ends it. Parents treat completed or
 * failed as finished.
 */
namespace EvtaDor.Abilities {
	public abstract class AbilitySimple {
		public enum AbilityStatus {
			active, inactive, completed, failed, terminated
		}
		
		protected AbilityModel abilityModel;
		
		protected Unit owner;
		protected AbilityStatus status;
		
		/// <summary>
		/// Counts apply attempts for attempToApply; init does not reset it.
		/// </summary>
		protected int applyAttempsCount =0;

		protected object extraInfo;
		
		public abstract void activate();

		public abstract AbilityStatus process();

		public abstract void terminate();

		public AbilitySimple(Unit owner, AbilityModel abilityModel) {
			this.abilityModel = abilityModel;
			this.owner = owner;
			this.status = AbilityStatus.inactive;
		}

		public virtual void init() {
			this.status = AbilityStatus.inactive;
		}

		protected void activateIfInactive() {
			if(this.status == AbilityStatus.inactive)
				this.activate();
		}

		public bool attempToApply() {
			// A setting of 0 applies every time; otherwise only every Nth call passes, so N=3
			// gives false, false, true. The counter only advances when N is nonzero.
			return abilityModel.ApplyEveryAttempt == 0 || ++ applyAttempsCount % abilityModel.ApplyEveryAttempt ==0 ;
		}

		/// <summary>
		/// Turning failed back to inactive makes the next activateIfInactive call try activate
		/// again.
		/// </summary>
		protected void reactivateIfFailed() {
			if(status == AbilityStatus.failed)
				status = AbilityStatus.inactive;
		}

		public virtual bool handleMessage(Telegram msg) {
			return false;
		}

		/// <summary>
		/// Leaf abilities throw here; AbilityComposite overrides this to accept children.
		/// </summary>
		public virtual void addSubability(AbilitySimple ability) {
			throw new UnityEngine.UnityException("Cannot add abilities to atomic ability");
		}

		public bool isComplete() {
			return status == AbilityStatus.completed;
		}

		public bool isActive() {
			return status == AbilityStatus.active;
		}

		public bool isInactive() {
			return status == AbilityStatus.inactive;
		}

		public bool hasFailed() {
			return status == AbilityStatus.failed;
		}

		public AbilityModel getAbilityModel() {
			return abilityModel;
		}

		public virtual void render() {
		}

		public void setExtraInfo(object extraInfo) {
			this.extraInfo = extraInfo;
		}
	}
}
