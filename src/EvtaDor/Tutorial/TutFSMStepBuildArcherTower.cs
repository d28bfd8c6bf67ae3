/*
 * A tutorial step with one helper state that guides building a TID_BUILDING_SHORT_RANGE_TOWER from
 * the shop, left through a transition that checks that building is built. finish reports the step
 * to the TutorialManager, and hideGUI hides the village HUD.
 */
using UnityEngine;

namespace EvtaDor.Tutorial
{
	public class TutFSMStepBuildArcherTower : TutorialFSM
	{
		public TutFSMStepBuildArcherTower()
		{
			// The same TID goes to the helper and to the check, so both refer to one building
			// type.
			TID tid = TID.TID_BUILDING_SHORT_RANGE_TOWER;
			string tutPlaceBuildingIndicateShop55 = "Tutorial Building Archer Tower Shop";
        	
			// Only a shop event name is given, and the two empty strings leave the other event
			// names blank. The trailing 1 matches the value the check is given.
			TutFSMHBuildBuilding clickToBuildClickTower = 
				new TutFSMHBuildBuilding(this, tid, tutPlaceBuildingIndicateShop55, "", "", 1);
        	TutFSMTIsBuildingBuilt checkBuildingClickTower = new TutFSMTIsBuildingBuilt(this, tid, 1);
        	
        	setFirstState(clickToBuildClickTower);
            clickToBuildClickTower.addTransition(checkBuildingClickTower);
		}
		
		public override void finish()
		{
			SingletonMono<TutorialManager>.Instance.finishStep(TutorialManager.TutorialSteps.buildArcherTower_phase);
		}
        /// <summary>
        /// Hides the named HUD elements, including the attack button and chat, then hides and
        /// disables all building buttons.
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
