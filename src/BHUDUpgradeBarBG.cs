/*
 * Draws the background panel for the upgrade bar, shown only while its building is upgrading or
 * being created, and keeps it centered above the building. A can-build listener calls
 * moveBuilding, so the panel follows the building when that listener fires.
 */
#pragma warning disable 0168
#pragma warning disable 0219
using UnityEngine;
using EvtaDor.Production;

public class BHUDUpgradeBarBG : BHUD{
	
	public Color _defaultColor = Color.white; 
    public BHUDUpgradeBarBG()
        : base()
    {
    }

	public override void init()
	{
		
		base.init();
		
		gameObject.GetComponent<UnityEngine.UI.Image>().color = _defaultColor;
		setPositionInMiddleTop();
		show();
	}
	

	public override void setPositionInMiddleTop() {

		Point tSize = _bmEntity.getCommonModel().getTotalSize();

		// This assignment only carries the vertical lift: half the total size y, times the tile
		// height, halved again, plus _offsetYPosition; e.g. size y 4 and tile height 2 give 2
		// units plus the offset.
		transform.position = tSize.y*0.5f*Vector3.up*Constants.TILE_SIZE_Y*0.5f + Vector3.up*_offsetYPosition;

		float x = _bmEntity.getBlockingCenter().x;
		float y = _bmEntity.getBlockingCenter().y;

		// The final position is the blocking center, raised by that lift.
		CSTransform.setPosition(transform,x,y+transform.position.y);
	}

	public override void show()
	{
		if (_bmEntity != null && (_bmEntity.getController().isUpgrading()
		    || _bmEntity.getController().isCreating())) {
			base.show ();
		}
	}

	public override void hide()
	{
		if(_bmEntity != null && _bmEntity.getCommonModel().getTotalUpgradeInSec()<=0)
		{
			forceHide();
		}else{
			base.hide();
		}
	}

	protected override void registerAllListeners()
	{
		if(_bmEntity != null)
		{
			_bmEntity.getController().getListeners().addCanBuildListener(new BuildingControllerListeners.CanBuildListener(moveBuilding));
		}
	}
	

	public override void unRegisterAllListeners()
	{
		if(_bmEntity != null)
		{
			_bmEntity.getController().getListeners().removeCanBuildListener(new BuildingControllerListeners.CanBuildListener(moveBuilding));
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
}
