/*
 * Shows the remaining upgrade or creation time above the building as text. show sets _upgrading
 * and writes the time once; OnEnable then starts a coroutine that rewrites the text every second,
 * and resuming from pause forces one refresh. hide clears the flag, but stops the coroutine only
 * when the building has no upgrade time.
 */
#pragma warning disable 0168
#pragma warning disable 0219
using UnityEngine;
using System;
using System.Collections;
using EvtaDor.Production;
using System.Collections.Generic;
using TMPro;

public class BHUDUpgradeBarTimeText : BHUD{
	
	private TextMeshProUGUI _text;
	private bool _upgrading;
	private Coroutine _updateTimeCo;
    public BHUDUpgradeBarTimeText()
        : base()
    {
    }

	public override void init()
	{
		
		base.init();

		_text = GetComponent<TextMeshProUGUI>();
		_text.color = Color.white;

		setPositionInMiddleTop();
		show();
		SingletonMono<GameApplication>.Instance.OnAppPauseEvent += new EventHandler<GameApplication.GameAppEventArgs>(handleOnAppPauseEvent);
	}
	
	private IEnumerator updateTimeCo(){
		while(true){
			checkTime();
			// Waits in scaled game time, so the text refreshes about once per second.
			yield return new WaitForSeconds (1f);
		}
	}

	protected override void registerAllListeners()
	{
		if(_bmEntity != null)
		{
			// Repositions the text whenever the can-build listener fires, so it tracks the
			// building's position.
			_bmEntity.getListenersInterface().addCanBuildListener(new BuildingControllerListeners.CanBuildListener(moveBuilding));
		}
	}
	
	public override void unRegisterAllListeners()
	{
		if(_bmEntity != null)
		{
			_bmEntity.getListenersInterface().removeCanBuildListener(new BuildingControllerListeners.CanBuildListener(moveBuilding));
		}
	}
	
	private void onSpellHouseStart (int buildingID, Production p)
	{
		if (_bmEntity.getID () == buildingID) {
			hide();
		}
	}
	private void onSpellHouseFinish (int buildingID, Production p)
	{
		if (_bmEntity.getID () == buildingID) {
			
			show();
		}
	}
	
	private bool moveBuilding(bool canBuild)
	{
		setPositionInMiddleTop();
		
		return true;                
	}
	public override void setPositionInMiddleTop() {
		
		Point tSize = _bmEntity.getCommonModel().getTotalSize();
		
		transform.position = tSize.y*0.5f*Vector3.up*Constants.TILE_SIZE_Y*0.5f + Vector3.up*_offsetYPosition;
		
		float x = _bmEntity.getBlockingCenter().x;
		float y = _bmEntity.getBlockingCenter().y;
		
		CSTransform.setPosition(transform,x,y+transform.position.y);
	}
	
	public override void show()
	{
		if (_bmEntity != null) {
			if (_bmEntity.getController ().isCreating () || _bmEntity.getController ().isUpgrading ()) {
				_upgrading = true;
				base.show ();
				checkTime ();
			}
		}
	}
	
	public override void hide()
	{
		if (_bmEntity != null && _bmEntity.getCommonModel ().getTotalUpgradeInSec () <= 0) {
			if (_updateTimeCo != null) {
				StopCoroutine (_updateTimeCo);
				_updateTimeCo = null;
			}
			forceHide ();
		} else {
			base.hide ();
		}
		// The flag is cleared in both branches, so a later OnEnable does not restart the countdown
		// until show runs again.
		_upgrading = false;
	}

	public void OnEnable() {
		base.OnEnable ();
		// The coroutine is started only here, so the countdown ticks only if show set _upgrading
		// before the component became enabled.
		if (_upgrading) {
			_updateTimeCo = StartCoroutine (updateTimeCo ());
		}
	}

	private void checkTime()
	{
	
		BarHelper bh = _bmEntity.getController().getBarHelper();
		if(bh != null && _text != null)
		{
			// The text comes from the seconds left until the BarHelper's completion time, as
			// reported by GlobalTimePlanner.
			_text.text = TimeUtils.getTimeString (SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec (bh.getCompletedTimeSec ()), false, 2);
		}
	}
	
	private void handleOnAppPauseEvent(object sender, GameApplication.GameAppEventArgs e){
		if(!e.pause){
			checkTime();
		}
	}
	
	protected override void OnDestroy(){
		base.OnDestroy();
		// Skips the unsubscribe when no GameApplication instance exists.
		if(SingletonMono<GameApplication>.Instance != null){
			SingletonMono<GameApplication>.Instance.OnAppPauseEvent -= new EventHandler<GameApplication.GameAppEventArgs>(handleOnAppPauseEvent);
		}
	}
}
