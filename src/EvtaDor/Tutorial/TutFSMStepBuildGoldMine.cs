/*
 * A tutorial step that guides building a gold mine. One helper state with a shop event name is
 * left when the built check for the same TID and value 1 passes. finish reports the step to the
 * TutorialManager, and hideGUI hides the village HUD.
 */
using UnityEngine;

namespace EvtaDor.Tutorial
{
	public class TutFSMStepBuildGoldMine : TutorialFSM
	{
		public TutFSMStepBuildGoldMine()
		{
			TID tid = TID.TID_BUILDING_GOLD_MINE;
			string tutPlaceBuildingIndicateShop39 = "Tutorial Building Gold Mine Shop";
        	
			// Only the shop event name is set; the other two names are empty strings.
			TutFSMHBuildBuilding clickToBuildGoldMine = 
				new TutFSMHBuildBuilding(this, tid, tutPlaceBuildingIndicateShop39, "", "", 1);
        	TutFSMTIsBuildingBuilt checkBuildingGoldMine = new TutFSMTIsBuildingBuilt(this, tid, 1);
        	
        	setFirstState(clickToBuildGoldMine);
            clickToBuildGoldMine.addTransition(checkBuildingGoldMine);
		}
		
		public override void finish()
		{
			SingletonMono<TutorialManager>.Instance.finishStep(TutorialManager.TutorialSteps.buildGoldMine_phase);
		}

		/// <summary>
		/// Hides the top-bar counters, the shop, attack and achievement buttons, and chat by name,
		/// then hides and disables all building buttons.
		/// </summary>
		protected override void hideGUI()
		{
	        SingletonMono<TutorialManager>.Instance.hideGUIElement("EnergyCounter");
	        SingletonMono<TutorialManager>.Instance.hideGUIElement("ShopButton");
	        SingletonMono<TutorialManager>.Instance.hideGUIElement("BuilderCounter");
	        SingletonMono<TutorialManager>.Instance.hideGUIElement("ShieldCounter");
	        SingletonMono<TutorialManager>.Instance.hideGUIElement("AchievementsButton");
	        SingletonMono<TutorialManager>.Instance.hideGUIElement("PoblationCounter");
	        SingletonMono<TutorialManager>.Instance.hideGUIElement("AttackButton");
	        SingletonMono<TutorialManager>.Instance.hideGUIElement("ExpCounter");
	        SingletonMono<TutorialManager>.Instance.hideGUIElement("hideGUI");
	        SingletonMono<TutorialManager>.Instance.hideGUIElement("BattleLogButton");
	        SingletonMono<TutorialManager>.Instance.hideGUIElement("Chat");
	        SingletonMono<GUIManager>.Instance.getGUIBuildingButtons().showButtonsForAllBuildings(false);
	        SingletonMono<GUIManager>.Instance.getGUIBuildingButtons().enableAllButtonFuncionality(false);
			SingletonMono<TutorialManager>.Instance.hideGUIElement("CrownsCounter");
		}
	}
}
