/*
 * Fills a progress image for a building that is being created or upgraded. startUpgrade, called
 * from init or the start-upgrade listener, resets the fill and sets _upgrading so that LateUpdate
 * polls the controller's BarHelper each frame. hide clears that flag, and finishUpgrade also
 * disables the component. Resuming from pause forces one refresh.
 */
#pragma warning disable 0168
#pragma warning disable 0219
using UnityEngine;
using UnityEngine.UI;
using System;


public class BHUDUpgradeBar : BHUD{
	private Image _bar;
	public Color _defaultColor = Color.white; 
	private bool _upgrading;
	
    public BHUDUpgradeBar()
        : base()
    {
    }

	
	public override void init()
	{
		
		base.init();
		
		_bar = GetComponent<Image>();
		
		_bar.color = _defaultColor;

		// Que hacer cuando inicie el building
		if(_bmEntity.getController().isCreating() || _bmEntity.getController().isUpgrading())
		{
			startUpgrade();
		}
		else
		{
			hide();
		}
	}
	
	protected override void registerAllListeners()
	{
		_bmEntity.getListenersInterface().addStartUpgradeListener(new BuildingControllerListeners.StartUpgradeListener(startUpgrade));
		_bmEntity.getListenersInterface().addFinishUpgradeListener(new BuildingControllerListeners.FinishUpgradeListener(finishUpgrade));
		SingletonMono<GameApplication>.Instance.OnAppPauseEvent += new EventHandler<GameApplication.GameAppEventArgs>(handleOnAppPauseEvent);
	}
	
	public override void unRegisterAllListeners()
	{
		if(_bmEntity != null)
		{
			_bmEntity.getListenersInterface().removeStartUpgradeListener(new BuildingControllerListeners.StartUpgradeListener(startUpgrade));	
			_bmEntity.getListenersInterface().removeFinishUpgradeListener(new BuildingControllerListeners.FinishUpgradeListener(finishUpgrade));
			SingletonMono<GameApplication>.Instance.OnAppPauseEvent -= new EventHandler<GameApplication.GameAppEventArgs>(handleOnAppPauseEvent);
		}
	}
	
	
	private void startUpgrade()
	{
		_upgrading=true;
		show();
		resetBar();
		checkBar();
	}
	

	private void finishUpgrade(bool ok)
	{
		hide();	
		// Disabling the component also stops Unity from calling LateUpdate.
		enabled = false;
	}

	public override void show()
	{
		if (_bmEntity != null) {
			// Visibility is gated on controller state, so a show call outside upgrading, removing,
			// creating or pre-creating does nothing.
			if(_bmEntity.getController().isUpgrading()||_bmEntity.getController().isRemoving()
			    ||_bmEntity.getController().isCreating()||_bmEntity.getController().isPreCreating() ) {
				base.show();
			}
		}

	}

	public override void hide()
	{
		// Clearing the flag here stops LateUpdate polling whenever the bar is hidden.
		_upgrading=false;
		// With no upgrade time the bar is force-hidden rather than hidden through the base class.
		if(_bmEntity != null && _bmEntity.getCommonModel().getTotalUpgradeInSec()<=0)
		{
			forceHide();
		}else{
			base.hide();
		}
	}

	private void resetBar()
	{
		_bar.fillAmount = 0f;
	}
	
	private void checkBar()
	{
		if(_bmEntity != null)
		{
			BarHelper bh = _bmEntity.getController().getBarHelper();
			if (bh != null) {
				float x = bh.getPertentageCompletedInversed ();
				// A NaN percentage is shown as a full bar (fill 1.0).
				if(float.IsNaN(x)){
					x = 1.0f;
				}
				_bar.fillAmount = x;
			}
		}
	}
	
	private void LateUpdate(){
		if(!_upgrading) return;
		checkBar();
	}
	
	private void handleOnAppPauseEvent(object sender, GameApplication.GameAppEventArgs e){
		if(!e.pause){
			checkBar();
		}
	}
}
