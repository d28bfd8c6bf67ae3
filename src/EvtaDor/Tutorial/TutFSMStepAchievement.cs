/*
 * A tutorial step that points an arrow at the achievements button, waits for the achievement
 * dialog to open, then waits in a GUI-hiding state until the dialog closes. The constructor only
 * wires states and transitions. finish closes all dialogs and reports the step to the
 * TutorialManager, and hideGUI hides the village HUD.
 */
using UnityEngine;
using Cocos2D;

namespace EvtaDor.Tutorial
{
    public class TutFSMStepAchievement : TutorialFSM
	{
		public TutFSMStepAchievement()
		{
			GUIManager.EDialogs s = GUIManager.EDialogs.AchievementDialog;
        	string buttonCloseDialog = "AchievementsButton";
        	Vector2 scale, position;
        	position = new Vector2();
        	scale = new Vector2();
        	// Arrow placement values are an offset of (-30, -30), a scale of (-1, -1) and a 135
        	// degree rotation, all handed unchanged to the arrow state.
        	position.Set(-30, -30);
        	scale.Set(-1, -1);
        	float rotation = 135;
        	string description = "Tutorial Achievement";
        	
        	TutFSMSArrowOnTransform pushButtonClose = 
        			new TutFSMSArrowOnTransform(this, buttonCloseDialog, true, scale, position, rotation, true, description);
        	TutFSMTIsDialogOpened isAchievementDialogOpen = new TutFSMTIsDialogOpened(this, s);
        	TutFSMSWaitUntilTransition waitUntilAchievementClosedState = new TutFSMSWaitUntilTransition(this);
        	TutFSMTIsDialogClosed isAchievementDialogClosed = new TutFSMTIsDialogClosed(this, s);
            
        	setFirstState(pushButtonClose);
            pushButtonClose.addTransition(isAchievementDialogOpen);
            isAchievementDialogOpen.setNextState(waitUntilAchievementClosedState);
            // The closed-dialog transition gets no next state here.
            waitUntilAchievementClosedState.addTransition(isAchievementDialogClosed);
		}
		
		public override void finish()
		{
			// Every dialog is hidden before the step is reported as finished.
			SingletonMono<GUIManager>.Instance.hideAllDialogs(false);
			SingletonMono<TutorialManager>.Instance.finishStep(TutorialManager.TutorialSteps.attack_phase);
		}

		/// <summary>
		/// Hides the top-bar counters, buttons and chat by name, then hides and disables all
		/// building buttons.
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
