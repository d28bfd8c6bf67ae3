/*
 * The final tutorial step shows a mentor character for the "Tutorial Finishng" event, and its only
 * transition is a background click. finish reports the tutorial-end step to the TutorialManager,
 * and hideGUI hides the village HUD.
 */
namespace EvtaDor.Tutorial
{
	public class TutFSMStepFinishingTutorial : TutorialFSM
	{
		public TutFSMStepFinishingTutorial()
		{
			bool showCharacter = true;
			bool forceHide = false;
			string finishingTutorial53 = "Tutorial Finishng";
			// The character is hidden on finish together with the background, without a text
			// button and without a forced hide.
			TutFSMScreenCharacter finishingTutorial = new TutFSMScreenCharacter(this, finishingTutorial53, showCharacter, false,
				TID.TID_NONE, true, forceHide);
        	
			TutFSMTClickInBackground backgroundClick = new TutFSMTClickInBackground(this);
        	
			setFirstState(finishingTutorial);
			finishingTutorial.addTransition(backgroundClick);
		}
		
		public override void finish(){
			SingletonMono<TutorialManager>.Instance.finishStep(TutorialManager.TutorialSteps.tutorialEnd_phase);
		}

		/// <summary>
		/// Hides the named HUD elements, including one named "hideGUI", then hides and disables all
		/// building buttons and hides the crowns counter.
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
