/*
 * A tutorial step that guides building an army camp. A helper state with a shop and a placing
 * event name is followed by a transition that checks the building. finish reports the step, and
 * hideGUI hides the village HUD.
 */
using UnityEngine;

namespace EvtaDor.Tutorial
{
	public class TutFSMStepBuildArmyCamp : TutorialFSM
	{
		public TutFSMStepBuildArmyCamp()
		{
			TID tid = TID.TID_BUILDING_ARMY_CAMP;
			// These strings are passed to the helper as the shop and placing event names.
			string tutPlaceBuildingIndicateShop51 = "Tutorial Building Tower Shop";
        	string tutPlaceBuildingIndicatePlace52 = "Tutorial Building Tower Placing";
        	
			// Helper and check get the same TID and the same trailing value 2; keep them equal
			// when changing either one.
			TutFSMHBuildBuilding clickToBuildArmyCamp = 
				new TutFSMHBuildBuilding(this, tid, tutPlaceBuildingIndicateShop51, tutPlaceBuildingIndicatePlace52, "", 2);
        	TutFSMTIsBuildingBuilt checkBuildingArmyCamp = new TutFSMTIsBuildingBuilt(this, tid, 2);
        	
        	setFirstState(clickToBuildArmyCamp);
            clickToBuildArmyCamp.addTransition(checkBuildingArmyCamp);
		}
		
		public override void finish()
		{
			SingletonMono<TutorialManager>.Instance.finishStep(TutorialManager.TutorialSteps.buildArmyCamp_phase);
		}

        /// <summary>
        /// Same HUD hiding as the other build steps, ending with all building buttons hidden and
        /// disabled and the crowns counter hidden.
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
