/*
 * Builds the attack tutorial step as a graph of states and transitions. After an initial wait, a
 * mentor character explains the attack, and a background click leads to an arrow on the attack
 * button. Opening the PvE panel moves the arrow to the campaign node view, where selecting or
 * deselecting the first node switches between two arrows; closing the panel returns to the
 * attack-button arrow. Entering the attack scene starts a drag-to-spawn state, and once one unit
 * is spawned the step waits until the village scene returns.
 */
using UnityEngine;

namespace EvtaDor.Tutorial
{
    public class TutFSMStepAttack : TutorialFSM
	{
		public TutFSMStepAttack()
		{
			// The single unit the spawn check waits for before the battle wait starts.
			int numberUnitsToSpawn = 1;
			string uiAttackButton35 = "AttackButton";
			float rotation = -45.0f;
			    
			bool showText = true;
			
			string uiAttackDialog = "BanditNodeGUIPrefabSelectedPrefab";
			Vector2 posDialogStep1 = new Vector2();
			posDialogStep1.Set(30f, 30f);
			
			string selectNivel1Node = "CampaignNode00";
        	Vector2 posNivel1 = new Vector2(0f, 0.2f);
			
			TutFSMSWaitUntilTransition waitUntilFirstInitialTransition = new TutFSMSWaitUntilTransition(this);
            	
			TutFSMTEmptyTransition emptyTransition = new TutFSMTEmptyTransition(this);
            	
			// The flag named showText is passed as hideCharacterWhenFinish; the remaining
			// arguments give no text button, hide the background and no forced hide.
			TutFSMScreenCharacter showCharacterMessage58 = new TutFSMScreenCharacter(this, "Tutorial Attack", showText, false,
				TID.TID_NONE, true, false);
            	
			TutFSMTClickInBackground backgroundClick22 = new TutFSMTClickInBackground(this);

        	Vector2 offsetGoAttackUI = new Vector2(0.5F, 1.0F);
        	
            TutFSMSArrowOnTransform attackButtonArrow = new TutFSMSArrowOnTransform(this, uiAttackButton35,
					        		true, offsetGoAttackUI, new Vector2(), 0, true);
			TutFSMTIsPVEBattleOpened pvePanelOpen = new TutFSMTIsPVEBattleOpened(this);

			TutFSMTIsPVEBattleClosed pvePanelClosed = new TutFSMTIsPVEBattleClosed(this);
			Vector2 offsetFirstNode = new Vector2(0.5f, 0f);
			posDialogStep1.Set(30f, 30f);
			
			TutFSMSArrowOnTransform arrowDisplayedOnCampaignNode;
			TutFSMTIsFirstNodeNoSelected firstNodeNoSelected;
			TutFSMTIsFirstNodeSelected firstNodeSelected;
			
			TutFSMSArrowOnTransform arrowDisplayedOnCampaignSelectedNode;
			TutFSMTIsScene isAttackScene;
			// Floats are copied into each arrow at construction, so the first node arrow keeps -45
			// degrees and the reset to 0 below affects only the selected-node arrow.
			float rotationFirstStep = rotation;
			arrowDisplayedOnCampaignNode = new TutFSMSArrowOnTransform(this, uiAttackDialog, true, offsetFirstNode, posDialogStep1, rotationFirstStep, true);
        	firstNodeNoSelected = new TutFSMTIsFirstNodeNoSelected(this);
        	
        	
			firstNodeSelected = new TutFSMTIsFirstNodeSelected(this);
			rotationFirstStep = 0.0f;
			arrowDisplayedOnCampaignSelectedNode = new TutFSMSArrowOnTransform(this, selectNivel1Node, true, posNivel1, new Vector2(), rotationFirstStep, true);
			isAttackScene = new TutFSMTIsScene(this, EScene.Attack);
        	
			TutFSMSDragToSpawnFootman spawn1st = new TutFSMSDragToSpawnFootman(this);
			TutFSMTIsAllUnitSpawned check1st = new TutFSMTIsAllUnitSpawned(this, numberUnitsToSpawn);

			TutFSMSWaitUntilTransition waitBattleStarted = new TutFSMSWaitUntilTransition(this);

			TutFSMTIsScene isBackWithRewards = new TutFSMTIsScene(this, EScene.Village);
			
			TutFSMTCampaingLevelXFinished campaignLevel1Finished = new TutFSMTCampaingLevelXFinished(this, 1);
			
			setFirstState(waitUntilFirstInitialTransition);
			
			// The level-1 finished transition is attached to both the initial wait and the
			// character state, and it gets no next state.
			waitUntilFirstInitialTransition.addTransition(campaignLevel1Finished);
			waitUntilFirstInitialTransition.addTransition(emptyTransition);

            emptyTransition.setNextState(showCharacterMessage58);
            showCharacterMessage58.addTransition(backgroundClick22);
            showCharacterMessage58.addTransition(campaignLevel1Finished);
            backgroundClick22.setNextState(attackButtonArrow);
            attackButtonArrow.addTransition(pvePanelOpen);
			
			pvePanelOpen.setNextState(arrowDisplayedOnCampaignNode);
			arrowDisplayedOnCampaignNode.addTransition(isAttackScene);
        	arrowDisplayedOnCampaignNode.addTransition(firstNodeNoSelected);
			// pvePanelClosed and isAttackScene are shared by both node arrows, and each leads to
			// one fixed next state, so leaving from either arrow continues the same way.
			arrowDisplayedOnCampaignNode.addTransition(pvePanelClosed);
        	firstNodeNoSelected.setNextState(arrowDisplayedOnCampaignSelectedNode);
        	arrowDisplayedOnCampaignSelectedNode.addTransition(firstNodeSelected);
        	arrowDisplayedOnCampaignSelectedNode.addTransition(isAttackScene);
			arrowDisplayedOnCampaignSelectedNode.addTransition(pvePanelClosed);
			// Selecting the first node leads back to the first arrow and deselecting it leads to
			// the selected-node arrow, so the two alternate while the panel is open.
			firstNodeSelected.setNextState(arrowDisplayedOnCampaignNode);
			arrowDisplayedOnCampaignNode.addTransition(pvePanelClosed);
			pvePanelClosed.setNextState(attackButtonArrow);
        	
        	isAttackScene.setNextState(spawn1st);
        	spawn1st.addTransition(check1st);
        	check1st.setNextState(waitBattleStarted);
        	// The last transition, back in the village scene, has no next state.
        	waitBattleStarted.addTransition(isBackWithRewards);

		}
		
		public override void finish()
		{
			SingletonMono<GUIManager>.Instance.hideAllDialogs(false);
			SingletonMono<TutorialManager>.Instance.finishStep(TutorialManager.TutorialSteps.attack_phase);
		}

		/// <summary>
		/// Same HUD hiding as the other steps: named top-bar elements first, then all building
		/// buttons hidden and disabled.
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
