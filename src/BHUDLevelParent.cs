/*
 * Binds the level label to the selected building: selecting stores the entity and has the label
 * register its listeners, while deselecting hides it (forcibly when force is set), detaches its
 * listeners and clears the stored entity.
 */
using UnityEngine;

public class BHUDLevelParent : MonoBehaviour 
{
	public BHUDLevel _bHUDLevel;

	private BattleMapGameEntity _battleMapEntity;

	public void init()
	{}

	public void setupWith(BattleMapGameEntity battleMapEntity, bool selected, bool force = false)
	{
		if (selected)
		{
			_battleMapEntity = battleMapEntity;
			_bHUDLevel.setBuildingAndRegisterListeners(battleMapEntity);
		}
		else
		{
			if (force)
				_bHUDLevel.forceHide();

			_bHUDLevel.hide();
			_bHUDLevel.unRegisterAllListeners();

			_battleMapEntity = null;
		}
	}

	public BattleMapGameEntity getBattleMapEntity()
	{
		return _battleMapEntity;
	}
}
