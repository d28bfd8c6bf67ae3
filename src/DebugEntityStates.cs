/*
 * Debug switch of the battle's drawing: when testSingle is on, the debug lines and texts of the
 * entities (paths followed, goals, states) are drawn only for the entity whose id is entityId.
 */
using UnityEngine;

public class DebugEntityStates : SingletonMono<DebugEntityStates>
{
	public bool testSingle;
	public int entityId;

	public bool isTestingSingle()
	{
		return testSingle;
	}

	public bool isTestingEntity(BaseGameEntity entity)
	{
		return entity != null && entity.getID() == entityId;
	}
}
