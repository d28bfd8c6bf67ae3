using C5;

/// <summary>
/// Represents result of a buff.
/// </summary>
public struct EntityBuff {
	public AffectPropertiesModel apModel;

	public IAffectProps extraProps;
	public float bufftimeTargetPerSec;
	public int curCount; // Remaining periodic attribute change counter
	public int maxCount; // Maximum periodic attribute change count
	public IPriorityQueueHandle<Telegram> handler;
	public int senderId;
	public bool delayApplied;

	public EntityBuff(AffectPropertiesModel apModel, IAffectProps extraProps, int senderId) {
		this.apModel = apModel;

		this.bufftimeTargetPerSec = extraProps.getBufftimeTargetPerSec();
		this.extraProps = extraProps;
		float buffTime = extraProps.getBuffTime();
		// If buffTime <= 0, it means buff is permanent
		this.maxCount = (this.bufftimeTargetPerSec > 0 && buffTime > 0) ? (int) (buffTime / this.bufftimeTargetPerSec) : 1;
		this.bufftimeTargetPerSec = (this.bufftimeTargetPerSec == 0 && buffTime > 0) ? buffTime : this.bufftimeTargetPerSec;

		this.senderId = senderId;

		curCount = maxCount;
		handler = null;
		delayApplied = false;
	}

	public void init() {
		curCount = maxCount;
		handler = null;
		delayApplied = false;
	}
}
