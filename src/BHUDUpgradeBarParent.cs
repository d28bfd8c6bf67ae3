/*
 * Groups the upgrade bar, its background and its time text and binds them to one building at a
 * time. setupWith(entity, true) activates the group, hands the building to each child and listens
 * for the upgrade or removal to finish. setupWith with false, reached from those finish callbacks
 * or from show, hides and unbinds the children and clears the stored building.
 */
#pragma warning disable 0168
#pragma warning disable 0219
using UnityEngine;

public class BHUDUpgradeBarParent : BHUD{

	public BHUDUpgradeBar _upgradeBar;
	public BHUDUpgradeBarBG _upgradeBarBG;
	public BHUDUpgradeBarTimeText _upgradeBarTimeText; 

	BattleMapGameEntity _battleMapEntity;

    public BHUDUpgradeBarParent()
        : base()
    {
    }

	public void setupWith(BattleMapGameEntity battleMapEntity, bool selected)
	{
		if(selected )
		{


			gameObject.SetActive(true);
			_battleMapEntity = battleMapEntity;

				_upgradeBar.setBuildingAndRegisterListeners(battleMapEntity);
				_upgradeBar.show();
				// Bg
				_upgradeBarBG.setBuildingAndRegisterListeners(battleMapEntity);
				_upgradeBarBG.show();
				//text
				_upgradeBarTimeText.setBuildingAndRegisterListeners(battleMapEntity);
				_upgradeBarTimeText.show();


			_battleMapEntity.getController().getListeners().addFinishUpgradeListener(new BuildingControllerListeners.FinishUpgradeListener(finishUpgrade));
			_battleMapEntity.getController().getListeners().addFinishRemoveListener(new BuildingControllerListeners.FinishRemoveListener(finishRemove));
			
		}else{
			
			gameObject.SetActive(false);

				_upgradeBar.hide();
				_upgradeBar.unRegisterAllListeners();
				// Bg
				_upgradeBarBG.hide();
				_upgradeBarBG.unRegisterAllListeners();
				//text
				_upgradeBarTimeText.hide();
				_upgradeBarTimeText.unRegisterAllListeners();


			// Listeners are removed from the stored building, not from the argument, which is why
			// the teardown calls can pass null.
			if(_battleMapEntity != null)
			{
				_battleMapEntity.getController().getListeners().removeFinishUpgradeListener(new BuildingControllerListeners.FinishUpgradeListener(finishUpgrade));
				_battleMapEntity.getController().getListeners().removeFinishRemoveListener(new BuildingControllerListeners.FinishRemoveListener(finishRemove));
			}
			
			_battleMapEntity = null;
		}
	}

	public override void show()
	{
		if(_battleMapEntity != null)
		{
			// Showing a building that is neither upgrading nor being created tears the group down
			// instead.
			if(! ( _battleMapEntity.getController().isUpgrading() 
			    ||_battleMapEntity.getController().isCreating()))
			{
				setupWith(_battleMapEntity,false);
				return;
			}
			base.show();
		}else{
			setupWith(null,false);
		}

	}
	private void finishRemove()
	{
		finishUpgrade(true);
	}

	private void finishUpgrade(bool finishOk)
	{
		setupWith(null,false);
	}
	
	public BattleMapGameEntity getBattleMapEntity()
	{
		return _battleMapEntity;
	}

	public bool isEnable()
	{
		// True while a building is bound.
		return _battleMapEntity != null;
	}
}
