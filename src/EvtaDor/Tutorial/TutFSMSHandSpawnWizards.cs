/*
 * Plays a looping tutorial animation on the battlefield. A floating hint text is placed under the
 * tutorial GUI box, battle HUD elements are hidden, and a hand taps four fixed points in turn.
 * init builds one Cocos2D action sequence and hands it to the TutorialManager inside a
 * repeat-forever action. Each tap in that sequence calls handTapping, which shows a wave effect
 * and spawns a ghost unit that walks off and fades. finish removes the text, the hand and the wave
 * effect.
 */
using UnityEngine;
using Cocos2D;

namespace EvtaDor.Tutorial
{
    /**
     * Shows a hand that taps on the battlefield to spawn ghost units. 
     */
    public class TutFSMSHandSpawnWizards : TutorialFSMState
	{
        /// <summary>
        /// Duration passed to the wave effect on each tap. init sets it from the same delay that
        /// follows each tap, so handTapping depends on init having run first.
        /// </summary>
        private float _timeSpawing;

		public TutFSMSHandSpawnWizards(UserHelperStateMachine machine) : base(machine)
		{
		}
		
		public override void init()
		{
            // The tutorial GUI object anchors the text; if no object with this path exists, Find
            // returns null and GetComponent throws.
            GameObject GUITutorial = GameObject.Find("Tutorial/GUI");
            RectTransform textBoxRect = GUITutorial.GetComponent<RectTransform>();

            float auxLow = 0.2F;
            // Moves the anchor down by 20% of the box height in world units; for a height of 100
            // and a lossy Y scale of 0.01, the text sits 0.2 units below the box position.
            Vector3 refPosition = textBoxRect.position - Vector3.up * textBoxRect.sizeDelta.y * auxLow * textBoxRect.lossyScale.y;
            int sizeFont = 0;

            string textProfDesfida1 = TextModel.findByNameAndReplaceLbs(TID.TID_TUT_BATTLE1_TEXT);
            SingletonMono<TutorialManager>.Instance.showFloatingText(textProfDesfida1, refPosition, sizeFont,
                default(Color));
            hideGUI();

            Vector2 pos1 = new Vector2(22.48F, 16.9F);
            Vector2 pos2 = new Vector2(20.1F, 17.37F);
            Vector2 pos3 = new Vector2(21.38F, 16.3F);
            Vector2 pos4 = new Vector2(23.83F, 17.52F);

            float delayWizSpawn = 0.1F;
            float moveTime = 0.25F;
            float handFirstFadeIn = 0.5F;
            float handFinalFadeOut = 0.5F;
            float delayBetweenRepeats = 0.5F;
            
            _timeSpawing = delayWizSpawn;

            // A near-zero move snaps the hand back to the first point at the start of every loop,
            // since the previous loop ends at the fourth point.
            CCMoveTo handMoveFirst = new CCMoveTo(0.0001F, pos1);
            CCFadeIn handFadeIn = new CCFadeIn(handFirstFadeIn);
            CCMoveTo handMove1 = new CCMoveTo(moveTime, pos2);
            CCMoveTo handMove2 = new CCMoveTo(moveTime, pos3);
            CCMoveTo handMove3 = new CCMoveTo(moveTime, pos4);
            CCDelayTime delayWizTime = new CCDelayTime(delayWizSpawn);
            CCFadeOut handFadeOut = new CCFadeOut(handFinalFadeOut);
            CCDelayTime delayTime = new CCDelayTime(delayBetweenRepeats);
            CCCallFunc handTap = new CCCallFunc(handTapping);

            float tapTime = 0.1F;
            float scaleTap = 0.8F;
            // Tap press and release: scale down to 0.8 and back to 1.0, each over 0.1 s; the same
            // action objects are reused for all four taps.
            CCScaleTo tapFirst = new CCScaleTo(tapTime, scaleTap);
            CCScaleTo tapSecond = new CCScaleTo(tapTime, 1.0F);

            // One loop is fade in and tap, then move and tap three more times, then fade out and
            // pause. Its length is 0.0001 + 0.5 + 4 × (0.1 + 0.1 + 0.1) + 3 × 0.25 + 0.5 + 0.5 ≈
            // 3.45 s.
            CCSequence seq = new CCSequence(new CCFiniteTimeAction[] {
                handMoveFirst,
                handFadeIn,
                tapFirst,
                handTap,
                delayWizTime,
                tapSecond,
                handMove1,
                tapFirst,
                handTap,
                delayWizTime,
                tapSecond,
                handMove2,
                tapFirst,
                handTap,
                delayWizTime,
                tapSecond,
                handMove3,
                tapFirst,
                handTap,
                delayWizTime,
                tapSecond,
                handFadeOut,
                delayTime
            });

            CCRepeatForever rep = new CCRepeatForever(seq);
            SingletonMono<TutorialManager>.Instance.showHand(false, rep);
		}

        private void handTapping()
        {
            Vector3 posHand = SingletonMono<TutorialManager>.Instance.getCurrentHand().transform.position;
            Vector3 auxHand = new Vector3(0.026F, 0.194F, 0);
            SingletonMono<TutorialManager>.Instance.showWaveEffect(posHand + auxHand, _timeSpawing);

            // Ground target for the ghost is the hand position plus (40, 40), with z dropped by
            // the Vector2 conversion; a hand at (22.48, 16.9) gives (62.48, 56.9).
            Vector3 fingerPosition = new Vector3(40, 40, 0);
            Vector2 groundUnitPosition = posHand + fingerPosition;

            float timeToFadeOut = 1.0F;
            float timeToWaitBeforeFade = 1.0F;
            float speedDestroyPercent = 0.6F;

            // Uses the first unit prototype of the main player's attack profiles at level 1, so at
            // least one prototype must exist.
            TID unitTID = Singleton<DataPersistent>.Instance.getMainPlayer().getAttackSys().getUnitProfiles().getUnitPrototypes()[0].tid;
            UnitModel model = BaseModel<UnitModel>.getByTID(unitTID, 1);

            GhostUnit ghostUnit = GhostUnit.create(model, posHand, speedDestroyPercent);
            ghostUnit.moveTo(groundUnitPosition, model.Speed);
            ghostUnit.fadeOutAndDestroy(timeToFadeOut, timeToWaitBeforeFade);
        }

        private void hideGUI()
        {
            SingletonMono<TutorialManager>.Instance.hideGUIElement("LeftGroup");
            SingletonMono<TutorialManager>.Instance.hideGUIElement("GoHomeButton");
            SingletonMono<TutorialManager>.Instance.hideGUIElement("Defender");
            SingletonMono<TutorialManager>.Instance.hideGUIElement("PreBattle");
            SingletonMono<TutorialManager>.Instance.hideGUIElement("AttackHints");
            SingletonMono<TutorialManager>.Instance.hideGUIElement("ScoutHints");
        }

		public override void finish()
		{
            SingletonMono<TutorialManager>.Instance.hideFloatingText(false);
            SingletonMono<TutorialManager>.Instance.hideHand(true);
            SingletonMono<TutorialManager>.Instance.hideWaveEffect(true);
		}
	}
}
