/*
 * Guides the player through upgrading the town hall to level 2, with arrows on the building, the
 * upgrade button, a footer button in the upgrade dialog and the finish-now button. The constructor
 * builds the states and transitions, then wires a graph in which selecting, deselecting, opening
 * or closing the dialog and starting the upgrade move the arrow back and forth. The start state
 * depends on whether the town hall is already upgrading. Several states share one level check that
 * leads to a closing screen. finish applies the building's cost to the player's resource, sends it
 * to the client command channel, hides dialogs and reports the phase done.
 */
using Prot2D.Game;
using UnityEngine;

namespace EvtaDor.Tutorial
{
    public class TutFSMStepUpgradeTownHall : TutorialFSM {

        /// <summary>
        /// Set in the constructor body, which runs after the base constructor's hideGUI call;
        /// neither hideGUI override reads it.
        /// </summary>
        private TID _buildingTID;

        public TutFSMStepUpgradeTownHall() {

            _buildingTID = TID.TID_BUILDING_TOWN_HALL;

            // This model supplies the name that the building arrows receive as their target;
            // finish looks the same model up again for its cost.
            BuildingModel buildingModel = BaseModel<BuildingModel>.getByTID(_buildingTID, 1);

            // Target for transitionIsTownHallLevelX; its check uses >=, so a town hall already at
            // level 2 or higher moves any state holding that transition to the final screen.
            int buildingLevelToFinishStep = 2;

            //---------------------Building Information-------------------------

            string buildingName = buildingModel.Name;

            //-----------------Arrow Information--------------------------------

            Vector2 vectorArrow = new Vector2();
            // Vector2 is a struct, so each constructor below receives a copy; calling Set on
            // vectorArrow later does not change arrows already built.
            Vector2 vectorArrowBuilding = new Vector2();

            float angleUpgradeButtonArrow = 0f;

            string buildingUpgradeButton = "UpdateButton";
            string buildingFinishImmediatellyButton = "FinishNowButton";
            string updateResourcesButton = "Footer/Button";

            //----------------Screen Information---------------------------------

            bool hideBG = false;
            string idForClickInBackgrounScreenCharacterUpgradeTownHall = "Tutorial Upgrade Town Hall";
            string idForClickInBackgrounScreenCharacterBuildTownHallFinish = "Tutorial Upgrade Town Hall Finish";

            // These run after hideGUI disabled every building button in the base constructor, so
            // they turn back on the town hall's button together with its upgrade and finish-now
            // functions.
            SingletonMono<GUIManager>.Instance.getGUIBuildingButtons().enableButtonForBuilding(_buildingTID);
            SingletonMono<GUIManager>.Instance.getGUIBuildingButtons().enableButtonFuncionality(GUIBuildingButtonsManager.TYPE_BUTTON.UPGRADE);
            SingletonMono<GUIManager>.Instance.getGUIBuildingButtons().enableButtonFuncionality(GUIBuildingButtonsManager.TYPE_BUTTON.FINISH_NOW);

            vectorArrow.Set(0f, 1f);
            // The arrows on the building and on the upgrade button also receive the upgrade screen
            // id and hideBG; the arrows built further down omit these two arguments.
            TutFSMSArrowOnTransform arrowIconBuilding = new TutFSMSArrowOnTransform(this, buildingName, false, vectorArrow, new Vector2(), 0f, true, idForClickInBackgrounScreenCharacterUpgradeTownHall, hideBG);
            TutFSMTIsBuildingSelected transitionIsTownHallSelected = new TutFSMTIsBuildingSelected(this, _buildingTID);
            TutFSMTIsBuildingNoSelected transitionIsTownHallNoSelected = new TutFSMTIsBuildingNoSelected(this, _buildingTID);

            vectorArrow.Set(0f, 1f);
            TutFSMSArrowOnTransform arrowIconUpgradeButton = new TutFSMSArrowOnTransform(this, buildingUpgradeButton, false, vectorArrow, new Vector2(), 0f, true, idForClickInBackgrounScreenCharacterUpgradeTownHall, hideBG);
            // Both dialog checks look at the UpgradeDataDialog object; the closed check is false
            // while that object does not exist.
            TutFSMTIsDialogOpened transitionIsUpgradeTownHallDialog = new TutFSMTIsDialogOpened(this, GUIManager.EDialogs.UpgradeDataDialog);
            TutFSMTIsDialogClosed transitionIsUpgradeTownHallDialogClosed = new TutFSMTIsDialogClosed(this, GUIManager.EDialogs.UpgradeDataDialog);
            vectorArrow.Set(0.45f, 0.5f);
            vectorArrowBuilding.Set(30f, 30f);
            angleUpgradeButtonArrow = -45f;
            // This is the arrow that passes true as its third argument together with a non-zero
            // second vector and angle.
            TutFSMSArrowOnTransform arrowIconUpdateResourcesButton = new TutFSMSArrowOnTransform(this, updateResourcesButton, true, vectorArrow, vectorArrowBuilding, angleUpgradeButtonArrow, true);

            TutFSMTIsBuildingUpgrading transitionIsTownHallUpgrading = new TutFSMTIsBuildingUpgrading(this, _buildingTID);

            vectorArrow.Set(0f, 1f);
            TutFSMSArrowOnTransform arrowIconBuildingNoUpgrade = new TutFSMSArrowOnTransform(this, buildingName, false, vectorArrow, new Vector2(), 0f, true);
            TutFSMTIsBuildingSelected transitionIsTownHallSelectedNoUpgrade = new TutFSMTIsBuildingSelected(this, _buildingTID);
            TutFSMTIsBuildingNoSelected transitionIsTownHallNoSelectedNoUpgrade = new TutFSMTIsBuildingNoSelected(this, _buildingTID);

            vectorArrow.Set(0f, 1f);
            TutFSMSArrowOnTransform arrowIconFinishImmediatellyButton = new TutFSMSArrowOnTransform(this, buildingFinishImmediatellyButton, false, vectorArrow, new Vector2(), 0f, true);

            vectorArrow.Set(0f, 1f);
            TutFSMSArrowOnTransform iconUpgradeButton2 = new TutFSMSArrowOnTransform(this, buildingUpgradeButton, false, vectorArrow, new Vector2(), 0f, true);
            // One instance is added to several states; this works because its check reads the town
            // hall's level on each call and keeps nothing per state, unlike the click transitions,
            // which each get their own instance.
            TutFSMTIsBuildingLevelX transitionIsTownHallLevelX = new TutFSMTIsBuildingLevelX(this, _buildingTID, buildingLevelToFinishStep);

            bool isLock = true;
            // Final screen reached from the level check; its click transition is given no next
            // state.
            TutFSMScreenCharacter screenUpgradeTownHallFinish = new TutFSMScreenCharacter(this, idForClickInBackgrounScreenCharacterBuildTownHallFinish, isLock, false, TID.TID_NONE, true, true);
            TutFSMTClickInBackground transitionClickInBackgroundscreenUpgradeTownHallFinish = new TutFSMTClickInBackground(this);

            TutFSMTIsSomeGuiOpened transitionIsResourceDialogOpened = new TutFSMTIsSomeGuiOpened(this);
            TutFSMTIsNoneGuiOpened transitionIsResourceDialogClosed = new TutFSMTIsNoneGuiOpened(this);
            TutFSMSWaitUntilTransition stateWaitUntilResourceScreenIsClosed = new TutFSMSWaitUntilTransition(this);

            // If no town hall is found, isNotUpgrading stays false and the step starts on the
            // branch for an upgrade in progress.
            Building townhall = SingletonMono<BattleMap>.Instance.getBuildingByTID(_buildingTID);

            bool isNotUpgrading = false;

            if (townhall != null)
            {
                isNotUpgrading = !townhall.getController().isUpgrading();
            }

            // A town hall that is not upgrading starts at the arrow on the building; one already
            // upgrading starts at the building arrow that leads on to the finish-now button.
            if (isNotUpgrading)
            {
                setFirstState(arrowIconBuilding);
            }
            else
            {
                setFirstState(arrowIconBuildingNoUpgrade);
            }

            arrowIconBuilding.addTransition(transitionIsTownHallSelected);
            arrowIconBuilding.addTransition(transitionIsTownHallLevelX);

            transitionIsTownHallSelected.setNextState(arrowIconUpgradeButton);

            // From the upgrade-button arrow, opening the upgrade dialog moves on and deselecting
            // the building returns to the building arrow.
            arrowIconUpgradeButton.addTransition(transitionIsUpgradeTownHallDialog);
            arrowIconUpgradeButton.addTransition(transitionIsTownHallNoSelected);
            arrowIconUpgradeButton.addTransition(transitionIsTownHallLevelX);

            transitionIsUpgradeTownHallDialog.setNextState(arrowIconUpdateResourcesButton);

            // Once the upgrade has started the arrow moves to the finish-now button; closing the
            // dialog without upgrading returns to the upgrade-button arrow.
            arrowIconUpdateResourcesButton.addTransition(transitionIsTownHallUpgrading);
            arrowIconUpdateResourcesButton.addTransition(transitionIsUpgradeTownHallDialogClosed);

            transitionIsTownHallNoSelected.setNextState(arrowIconBuilding);
            transitionIsUpgradeTownHallDialogClosed.setNextState(arrowIconUpgradeButton);

            transitionIsTownHallUpgrading.setNextState(arrowIconFinishImmediatellyButton);

            // Branch for an upgrade in progress: deselecting goes to this branch's building arrow,
            // reselecting returns to the finish-now arrow, and reaching the level leaves for the
            // final screen.
            arrowIconFinishImmediatellyButton.addTransition(transitionIsTownHallNoSelectedNoUpgrade);
            arrowIconFinishImmediatellyButton.addTransition(transitionIsTownHallLevelX);

            transitionIsTownHallNoSelectedNoUpgrade.setNextState(arrowIconBuildingNoUpgrade);

            arrowIconBuildingNoUpgrade.addTransition(transitionIsTownHallSelectedNoUpgrade);
            arrowIconBuildingNoUpgrade.addTransition(transitionIsTownHallLevelX);

            transitionIsTownHallSelectedNoUpgrade.setNextState(arrowIconFinishImmediatellyButton);

            transitionIsResourceDialogOpened.setNextState(stateWaitUntilResourceScreenIsClosed);
            stateWaitUntilResourceScreenIsClosed.addTransition(transitionIsTownHallLevelX);
            stateWaitUntilResourceScreenIsClosed.addTransition(transitionIsResourceDialogClosed);

            transitionIsResourceDialogClosed.setNextState(iconUpgradeButton2);

            // Every state holding this shared transition leads to the same final screen.
            transitionIsTownHallLevelX.setNextState(screenUpgradeTownHallFinish);

            screenUpgradeTownHallFinish.addTransition(transitionClickInBackgroundscreenUpgradeTownHallFinish);
        }

        public override void finish() {
            // Cost and resource type come from the same model used for the building name above.
            int cost = BaseModel<BuildingModel>.getByTID(_buildingTID, 1).getCost();
            EResource resource = BaseModel<BuildingModel>.getByTID(_buildingTID, 1).getResourceCost();

            // Applies the cost amount to the main player's resource of that type locally, then
            // sends the same amount as an AddResource command with the other three fields set to
            // 0.
            Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().modifyCurrentValue(resource, cost, null);
            Client.sendCmd(CMD.AddResource, this, cost + "", 0 + "", 0 + "", 0 + "");

            // Dialogs are hidden before the phase is reported finished to TutorialManager.
            SingletonMono<GUIManager>.Instance.hideAllDialogs(false);

            SingletonMono<TutorialManager>.Instance.finishStep(TutorialManager.TutorialSteps.upgradeTownHall_phase);
        }


        /// <summary>
        /// Same HUD list as the starting step; it runs from the base constructor, before this
        /// step's constructor turns the town hall buttons back on.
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
