/*
 * A tutorial step that asks the player for a name. A mentor character is shown, a background click
 * opens the name entry state, and the step ends when the name-set transition passes. finish sends
 * the name to the server with the finish-tutorial command, stores it on the main player, refreshes
 * the experience counter and closes all dialogs.
 */
using UnityEngine;
using Prot2D.Game;

namespace EvtaDor.Tutorial
{
	/**
	 * Ask the user to enter its name. 
	 */
	public class TutFSMStepEnterName : TutorialFSM
	{
		public TutFSMStepEnterName()
		{
			bool showCharacter = true;
			bool hideBackground = false;
			// Hides the character on finish but keeps the background, with no text button and a
			// forced hide.
			TutFSMScreenCharacter showCastleMentor = new TutFSMScreenCharacter(this, "Tutorial Enter Nick",  showCharacter, false,
				TID.TID_NONE, hideBackground, true);
			
			TutFSMTClickInBackground backgroundClick = new TutFSMTClickInBackground(this);
			TutFSMSEnterName enterName = new TutFSMSEnterName(this);
			TutFSMTIsNameSetted nameEnteredPanelOpen = new TutFSMTIsNameSetted(this);
        	
        	setFirstState(showCastleMentor);
            showCastleMentor.addTransition(backgroundClick);
            backgroundClick.setNextState(enterName);
            enterName.addTransition(nameEnteredPanelOpen);
		}
		
		public override void finish()
		{
			// The name is read here, before the dialogs are hidden below.
			string name = SingletonMono<TutorialManager>.Instance.getSetNameDialog().getText();
			// The server gets the name before the local player info is updated.
			Client.sendCmd(CMD.FinishTutorial, true, name);

            SingletonMono<TutorialManager>.Instance.showGUIElement("ExpCounter");
            Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().setPlayerName(name);
            // GameObject.Find returns only active objects, so the counter is shown above first; if
            // it is not found, GetComponent throws.
            GameObject ExpCounterGO = GameObject.Find("ExpCounter");
            ExpCounterGO.GetComponent<PlayerExpCounter>().updateData(SingletonMono<SceneManager>.Instance.getCurScene());
            
			SingletonMono<GUIManager>.Instance.hideAllDialogs(false);
			SingletonMono<TutorialManager>.Instance.finishStep(TutorialManager.TutorialSteps.enterName_phase);
		}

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
