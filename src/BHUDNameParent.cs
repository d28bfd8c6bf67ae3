/*
 * Binds the shared BHUDName label to a selected entity and releases it on deselection. Deselecting
 * hides the label, force-hiding it first when force is true, then unregisters its listeners and
 * clears the stored entity.
 */
using UnityEngine;
using UnityEngine.UI;

public class BHUDNameParent : MonoBehaviour
{
	public BHUDName _bHUDName;
		
	private BattleMapGameEntity _battleMapEntity;

	//INIT
	public void init()
	{

	}
		
	public void setupWith(BattleMapGameEntity battleMapEntity, bool selected, bool force = false)
	{
		if(selected == true)
		{
			_battleMapEntity = battleMapEntity;
			_bHUDName.setBuildingAndRegisterListeners(battleMapEntity);
		}
		else
		{
			if(force == true)
			{
				_bHUDName.forceHide();
			}
			_bHUDName.hide();
			_bHUDName.unRegisterAllListeners();
			_battleMapEntity = null;
		}
	}
		
	public BattleMapGameEntity getBattleMapEntity()
	{
		return _battleMapEntity;
	}
		
	public BHUDName getBHUDName()
	{
		return _bHUDName;
	}
}
