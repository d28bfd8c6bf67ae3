/*
 * Runs the opening tutorial step as three screens in a row, each moved on by its own
 * background-click transition. The first two click transitions each point at the next screen; the
 * third screen's click transition gets no next state. hideGUI is called by the TutorialFSM base
 * constructor, so the HUD elements are hidden and the building buttons disabled before this
 * constructor builds the screens. finish reports the starting phase to TutorialManager.
 */
namespace EvtaDor.Tutorial
{
    public class TutFSMStepStartingTutorial : TutorialFSM {

        public TutFSMStepStartingTutorial() {

            // isLock and hideBG are reassigned between screens, so each constructor receives the
            // value the variable holds at its call; the first screen gets false for both.
            bool isLock = false;
            bool hideBG = false;

            TutFSMScreenCharacter screenStartingTutorial = new TutFSMScreenCharacter(this, "Tutorial Starting", isLock, false, TID.TID_NONE, hideBG, true);
            TutFSMTClickInBackground transitionClickInBackgroundStartingTutorial = new TutFSMTClickInBackground(this);

            // From here on the screens receive true for isLock; the third screen passes true for
            // its hideBG position as a literal rather than through the variable.
            isLock = true;
            hideBG = false;
            TutFSMSUpdateScreenCharacter screenChangeCharacter = new TutFSMSUpdateScreenCharacter(this, isLock, false, TID.TID_NONE, hideBG, false);
            TutFSMTClickInBackground transitionClickInBackgroundChangeCharacter = new TutFSMTClickInBackground(this);

            isLock = true;
            TutFSMScreenCharacter screenStartingTutorial2 = new TutFSMScreenCharacter(this, "Tutorial Starting Bandit", isLock, false, TID.TID_NONE, true, true);
            TutFSMTClickInBackground transitionClickInBackgroundStartingTutorial2 = new TutFSMTClickInBackground(this);

            // The first screen becomes the starting state, then each click transition is attached
            // to its screen and pointed at the following screen.
            setFirstState(screenStartingTutorial);
            screenStartingTutorial.addTransition(transitionClickInBackgroundStartingTutorial);
            transitionClickInBackgroundStartingTutorial.setNextState(screenChangeCharacter);

            screenChangeCharacter.addTransition(transitionClickInBackgroundChangeCharacter);
            transitionClickInBackgroundChangeCharacter.setNextState(screenStartingTutorial2);

            // This last click transition is given no next state, so the third screen ends the
            // chain.
            screenStartingTutorial2.addTransition(transitionClickInBackgroundStartingTutorial2);
        }

        /// <summary>
        /// Called from the base constructor, before this class's constructor body runs, so the step
        /// starts with these named HUD elements hidden.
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

            // Hides and disables every building button; a later step that needs one must turn it
            // back on after this has run.
            SingletonMono<GUIManager>.Instance.getGUIBuildingButtons().showButtonsForAllBuildings(false);
            SingletonMono<GUIManager>.Instance.getGUIBuildingButtons().enableAllButtonFuncionality(false);

            SingletonMono<TutorialManager>.Instance.hideGUIElement("CrownsCounter");
        }

        public override void finish() {
            
            // Reports the starting phase to TutorialManager as finished.
            SingletonMono<TutorialManager>.Instance.finishStep(TutorialManager.TutorialSteps.startingTutorial_phase);
        }
    }
}
