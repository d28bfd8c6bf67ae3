using UnityEngine;

public class MoveArrowParent : MonoBehaviour {

	//arreglo de las 4 flechas
	public BHUDMoveArrow[] fourArrows;
	
	//setup me pasa si esta o no selected
	public void setupWith(BattleMapGameEntity battleMapEntity, bool selected)
	{
		if (selected )
		{


			for (int i = 0; i < fourArrows.Length; i++) 
			{
				fourArrows[i].setBuildingAndRegisterListeners(battleMapEntity);
			}
			
		}else{

		
			for (int i = 0; i < fourArrows.Length; i++) 
			{
				fourArrows[i].hide();
				fourArrows[i].unRegisterAllListeners();
			}
			
		}
	}
}
