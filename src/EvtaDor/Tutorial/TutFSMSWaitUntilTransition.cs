/*
 * A tutorial state that only hides battle HUD elements on entry and does nothing else, so the
 * machine moves on only through the transitions attached to it.
 */
namespace EvtaDor.Tutorial
{
    /**
     * Do nothing until a transition makes the state machine continue in another state. This state will hide the GUI. 
     */
    public class TutFSMSWaitUntilTransition : TutorialFSMState
	{
		public TutFSMSWaitUntilTransition(UserHelperStateMachine machine) : base(machine)
		{
		}
		
		public override void init()
		{
            hideGUI();
		}

        /// <summary>
        /// Hides the same six elements as the hand-spawn state plus the attacking HUD and the enemy
        /// gold counter; finish leaves all of them hidden.
        /// </summary>
        private void hideGUI()
        {
            SingletonMono<TutorialManager>.Instance.hideGUIElement("LeftGroup");
            SingletonMono<TutorialManager>.Instance.hideGUIElement("GoHomeButton");
            SingletonMono<TutorialManager>.Instance.hideGUIElement("Defender");
            SingletonMono<TutorialManager>.Instance.hideGUIElement("PreBattle");
            SingletonMono<TutorialManager>.Instance.hideGUIElement("AttackHints");
            SingletonMono<TutorialManager>.Instance.hideGUIElement("ScoutHints");
            SingletonMono<TutorialManager>.Instance.hideGUIElement("AttackingHUD");
            SingletonMono<TutorialManager>.Instance.hideGUIElement("GoldCounterEnemy");
        }

		
		public override void finish()
		{
		}
	}
}
