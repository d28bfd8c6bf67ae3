/*
 * Shows a panel by activating it, fading its CanvasGroup in and sliding it up into place, and
 * hides it in two phases. The first hide() call plays the fade-out and slide-down, sets _hiding
 * and schedules a second call through GlobalTimePlanner. The second call sees _hiding, deactivates
 * the object, restores its position and raises OnHide. GUIManager is told when a popup opens and
 * is asked to recheck when one closes.
 */
using UnityEngine;
using Cocos2D;

public class GUIElement : MonoBehaviour
{
	public static int TEST = 0;
	
	public delegate void VoidEvent();
	
    public event VoidEvent OnHide;
	
    protected int _invokeId;
    protected bool _hiden=true;
	
    protected float _timeToShow=0.2f;
    protected float _timeToHide=0.2f;
	
    protected float _distanceMove=40f;
	
	private bool _initialized;
	private bool _hiding;
	
	private bool _haveAnims=true;
	
	private Vector3 _downAnimInitalPos;

	protected virtual void 	Awake ()
	{
		if(_initialized)
			return;
			
		init();
	}

	/// <summary>
	/// Guarded by _initialized so that Awake and show() can both call it; the first call
	/// deactivates the object so panels start hidden.
	/// </summary>
	public virtual void init()
	{
		if(_initialized)
			return;
			
		if(gameObject.activeSelf)
			gameObject.SetActive(false);
			
		_initialized=true;
	}

    public virtual void show(bool addToPopUpOpen=true)
	{
		if(!_initialized)
			init();
			
        if(!gameObject.activeSelf)
            gameObject.SetActive(true);
		
        _hiden = false;
        _hiding = false;			

		// Cancels any delayed hide scheduled by hide(float), so a show during a fade-out is not
		// undone by the pending call.
		SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);

		// A show during the hide's fade-out and slide-down stops them and puts the panel back first.
		if(_downAnimInitalPos!=Vector3.zero)
		{
			transform.position=_downAnimInitalPos;
			_downAnimInitalPos=Vector3.zero;
			Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(transform);
			Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(GetComponent<CanvasGroup>());
		}
		
        if(!gameObject.activeSelf)
            gameObject.SetActive(true);
			
		CanvasGroup grp=GetComponent<CanvasGroup>();
		
		if(_haveAnims)
		{
			Singleton<CCActionManager>.Instance.AddAction(new CCActionFadeInCanvasGroup(_timeToShow,0,1),grp,false);
	
			// The current position is the target: the panel jumps _distanceMove (40) units down,
			// then moves back up to it over _timeToShow.
			Vector3 downPos=transform.position;
			transform.position+=-Vector3.up*_distanceMove;
			Singleton<CCActionManager>.Instance.AddAction(new CCMoveTo(_timeToShow,(Vector2)downPos),transform,false);
		}
		else
		{
			grp.alpha=1;
		}

        if(addToPopUpOpen && SingletonMono<GUIManager>.Instance != null)
			SingletonMono<GUIManager>.Instance.setSomePopUpOpen(true);
    }

    public virtual void hide(float time)
    {
        if(_hiden)
            return;

        _hiding = true;

        if (time > 0)
		{
            // The scheduled callback runs hide() after the delay; because _hiding is now true,
            // that call takes the finishing branch.
            _invokeId = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), time, new InvokeTimeFinish(new Battle(hide)), time, time).id;
		}
        else
		{
            hide();
        }
    }

    public virtual void hide()
    {
        if(_hiden)
            return;

        if(!_hiding)
        {
			if(_haveAnims)
			{
				if(_timeToHide>0)
				{				
					CCActionManager mgr=Singleton<CCActionManager>.Instance;
					mgr.AddAction(new CCActionFadeOutCanvasGroup(_timeToHide,1,0),GetComponent<CanvasGroup>(),false);
					
					_downAnimInitalPos=transform.position;
					Vector3 downPos=transform.position-Vector3.up*_distanceMove;
					
					Singleton<CCActionManager>.Instance.AddAction(new CCMoveTo(_timeToHide,(Vector2)downPos),transform,false);

                    // With the default timing this waits 0.217 s, just past the 0.2 s animation.
                    hide(_timeToHide + 0.017f);
				}
				else
				{
					hide(0);
				}
			}
			else
			{
				hide(0);
			}
        }
        else
        {
			if(SingletonMono<GUIManager>.Instance != null)
				SingletonMono<GUIManager>.Instance.checkSomePopUpOpen(this);

            gameObject.SetActive(false);
            _hiden = true;
            _hiding = false;

			// Vector3.zero means no position was saved by the slide-down.
			if(_downAnimInitalPos!=Vector3.zero)
			{
				transform.position=_downAnimInitalPos;
				_downAnimInitalPos=Vector3.zero;
				
				Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(transform);
			}

            if (this.OnHide != null)
                this.OnHide();
        }
    }

    public bool isHiding()
    {
        return _hiding;
    }

    public virtual bool isVisible()
    {
        return gameObject.activeSelf;
    }

    protected virtual void onEnable(){}
    protected virtual void onDisable(){}
    protected virtual void OnDestroy()
    {
        OnHide = null;
    }

	/// <summary>
	/// Unity's lower-case-free callbacks forward to the virtual hooks that subclasses override.
	/// </summary>
	private void OnEnable()
	{
		onEnable();
    }

	private void OnDisable()
	{
		onDisable();
	}

	public void setShowAndHideAnim(bool anims)
	{
		_haveAnims=anims;
	}
}
