/*
 * Shows a repeating hand animation that moves from the first attack button to a map point, with
 * floating instruction text, to demonstrate spawning footmen. On each pass, a cocos action calls
 * handTouching, which runs spawnUnitsCo on TutorialManager. That coroutine plays a wave effect and
 * releases semi-transparent ghost footmen that walk off and fade. finish hides the hand, text and
 * wave, and sets _finished so that running spawn loops stop.
 */
using Cocos2D;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Daldevo.CompactVersion;

namespace EvtaDor.Tutorial
{
    public class TutFSMSHandSpawnFootman : TutorialFSMState
    {
        private float _timeSpawing;
        /// <summary>
        /// Checked by spawnUnitsCo before each ghost, and set only by finish.
        /// </summary>
        private bool _finished = false;

        public TutFSMSHandSpawnFootman(UserHelperStateMachine machine)
            : base(machine)
        {

        }

        public override void init()
        {
            string guiName = "Tutorial/GUI";
            RectTransform buttonsRT = GameObject.Find(guiName).GetComponent<RectTransform>();
            float buttonHeight = 0.2f;
            // The text is placed below the GUI root's pivot, at 0.2 of its height scaled by
            // lossyScale.y. With a height of 1000 and a scale of 0.5, it sits 100 units lower.
            Vector3 posFloatingText = buttonsRT.position - (Vector3.up * buttonsRT.sizeDelta.y * buttonHeight * buttonsRT.lossyScale.y);
            int colorInText = 0;
            string textToShow = TextModel.findByNameAndReplaceLbs(TID.TID_TUT_BATTLE2_TEXT);
            SingletonMono<TutorialManager>.Instance.showFloatingText( textToShow, posFloatingText, colorInText );
            hideGUI();

            ViewAttackButtons viewAttackButtons = GameObject.Find("ViewAttackUnitButtons").GetComponent<ViewAttackButtons>();

            Vector2 initialPos = (Vector2)viewAttackButtons.getButtonAt(0).transform.position;
            Vector2 firstMovePos = new Vector2(21.93f, 16.45f);
            Vector2 finalPos = new Vector2(19.5f, 5.5f);
            float firstMoveTime = 0.2f;
            float delayTime = 1.5f;
            // The hold delay also sets how long ghosts are spawned for, so the spawning lasts
            // about as long as the hand rests.
            _timeSpawing = delayTime;
            float finishMoveTime = 0.5f;
            float delayToFadeOut = 0.2f;

            float fadeInTime = 1f;
            float fadeOutTime = 1f;
            float delayTimeToSpawnUnits = 1f;


            CCMoveTo initialMoveTime = new CCMoveTo(0.0001f, initialPos);
            CCFadeIn fadeIn = new CCFadeIn(fadeInTime);
            CCDelayTime smallDelay = new CCDelayTime(delayToFadeOut);
            CCMoveTo firstMove = new CCMoveTo(firstMoveTime, firstMovePos);
            CCDelayTime delay = new CCDelayTime(delayTime);
            CCMoveTo finalMoveTime = new CCMoveTo(finishMoveTime, finalPos);
            CCFadeOut fadeOut = new CCFadeOut(fadeOutTime);
            CCDelayTime delayTime1 = new CCDelayTime(delayTimeToSpawnUnits);
            CCCallFunc spawnUnits = new CCCallFunc(handTouching);
            float touchingAnimTime = 0.1f;
            float maxScale = 0.8f;
            CCScaleTo upHandAnim = new CCScaleTo(touchingAnimTime, maxScale);
            CCScaleTo downHandAnim = new CCScaleTo(touchingAnimTime, 1f);
            // One pass takes about 0.0001 + 1 + 0.2 + 0.2 + 0.1 + 1.5 + 0.1 + 0.5 + 1 + 1 ≈ 5.6 s.
            // spawnUnits fires right after the scale-up, while the hand is held.
            CCSequence tutHandSpawnFootman = new CCSequence(initialMoveTime, fadeIn, smallDelay, firstMove, upHandAnim, spawnUnits, delay, downHandAnim, finalMoveTime, fadeOut, delayTime1);
            // The sequence repeats until the hand is hidden, starting a new spawn coroutine on
            // every pass.
            CCRepeatForever loopTut = new CCRepeatForever(tutHandSpawnFootman);
            SingletonMono<TutorialManager>.Instance.showHand(false, loopTut);
        }

        private void handTouching()
        {
            SingletonMono<TutorialManager>.Instance.StartCoroutine(spawnUnitsCo());
        }

        private IEnumerator spawnUnitsCo()
        {
            // The hand position is sampled once, so every ghost of this pass uses the same origin
            // even if the hand moves afterwards.
            Vector3 handPosition = SingletonMono<TutorialManager>.Instance.getCurrentHand().transform.position;

            Vector3 offset = new Vector3(0.026f, 0.194f, 0f);
            SingletonMono<TutorialManager>.Instance.showWaveEffect(handPosition + offset, _timeSpawing);

            Vector3 finalPositionOffset = new Vector3(1f, 0.75f, 0f);
            Vector2 finalPosition = (Vector2)(handPosition + finalPositionOffset);
            float delayToStartFadeOut = 1f;
            float unitFadeOut = 1f;
            float unitStartingAlpha = 0.6f;
            TID unitToSpawn = TID.TID_FOOTMAN;
            UnitModel model = BaseModel<UnitModel>.getByTID( unitToSpawn );
            int numberUnits = 10;
            float timeBetweenSpawn = 0.3f;
            float spawnOffsetX = 0.1f; // world dimensions of footman is 0.4x1.0
            float spawnOffsetY = 0.1f;
            Vector3 finalPos = new Vector3();
            // 1.5 s divided by 0.3 s gives about five ghosts, with FloorToInt dropping any
            // fraction.
            numberUnits = Mathf.FloorToInt(_timeSpawing/ timeBetweenSpawn);
            int i = 0;
            while ( i < numberUnits)
            {
                if (_finished)
                {
                    yield break;
                }
                // Random.Range with int arguments returns -1, 0 or 1, so each ghost starts up to
                // 0.1 away from the hand on each axis.
                float finalPosX = Random.Range(-1, 2) * spawnOffsetX;
                float finalPosY = Random.Range(-1, 2) * spawnOffsetY;
                finalPos = handPosition 
                    + Vector3.right * finalPosX
                    + Vector3.up * finalPosY;

                GhostUnit ghostUnit = GhostUnit.create( model , finalPos, unitStartingAlpha );

                // Each ghost walks toward the hand position plus (1, 0.75) at the footman model's
                // speed. Fading starts after 1 s and lasts 1 s.
                ghostUnit.moveTo( finalPosition, model.Speed );
                ghostUnit.fadeOutAndDestroy( delayToStartFadeOut, unitFadeOut );

                yield return new WaitForSeconds( timeBetweenSpawn );
                i++;
            }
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
            SingletonMono<TutorialManager>.Instance.hideHand( true );
            SingletonMono<TutorialManager>.Instance.hideFloatingText( true );
            SingletonMono<TutorialManager>.Instance.hideWaveEffect( true );
            SingletonMono<TutorialManager>.Instance.StopCoroutine( spawnUnitsCo() );
            // Coroutines that are already running see this flag before their next ghost and end.
            _finished = true;
        }
    }
}
