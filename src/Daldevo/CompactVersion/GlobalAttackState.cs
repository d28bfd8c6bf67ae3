/*
 * Shared attack state that reports through one event: every assignment to State, and each drag
 * pause request, which also pauses or resumes the game's media only when the paused flag actually
 * changes.
 */
namespace Daldevo.CompactVersion
{
public class GlobalAttackState : SingletonMono<GlobalAttackState>
{
	private WLEventType state;

	private bool wasPaused;

	public AttackItem AttackItem { get; set; }

	public WLEventType State
	{
		get
		{
			return state;
		}
		set
		{
			state = value;
			if (OnAGlobalAttackEvent != null)
			{
				OnAGlobalAttackEvent(this, state);
			}
		}
	}

	public delegate void GlobalAttackEvent(GlobalAttackState item, WLEventType eventType);

	public event GlobalAttackEvent OnAGlobalAttackEvent;

	public override void Awake()
	{
		base.Awake();
		// Assigned to the field, not the property, so no event is raised during startup.
		state = WLEventType.None;
	}

	public void setDragPause(bool pause)
	{
		if (!wasPaused && pause)
		{
			Singleton<DataPersistent>.Instance.getMedia().pause(pause: true);
		}
		// Raised on every pause request, even when already paused, while the media pause above
		// only happens on the first one.
		if (pause && OnAGlobalAttackEvent != null)
		{
			OnAGlobalAttackEvent(this, WLEventType.DragPauseOn);
		}
		if (wasPaused && !pause)
		{
			Singleton<DataPersistent>.Instance.getMedia().pause(pause: false);
			if (OnAGlobalAttackEvent != null)
			{
				OnAGlobalAttackEvent(this, WLEventType.DragPauseOff);
			}
		}
		wasPaused = pause;
		if (OnAGlobalAttackEvent != null)
		{
			OnAGlobalAttackEvent(this, WLEventType.DragPauseChange);
		}
	}
}
}
