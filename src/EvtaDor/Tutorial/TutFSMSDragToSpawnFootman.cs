/*
 * Teaches spawning by dragging, using a looping hand animation that moves from the first attack
 * unit button to a fixed world point while carrying a footman icon on a white square. init hides
 * battle GUI, positions things and starts the first loop one frame later on TutorialManager; if
 * any step throws, init is retried 0.02 seconds later. Each loop plays a cocos sequence (snap,
 * fade in, delay, call), then a coroutine lerp to the world point, then a fade-out sequence that
 * restarts the loop. _handBeingAnim lets update stop the hand while the screen is touched and
 * restart it once no touches remain.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Cocos2D;
using Daldevo.CompactVersion;

namespace EvtaDor.Tutorial
{
    public class TutFSMSDragToSpawnFootman : TutorialFSMState
    {
        /// <summary>
        /// These timings are in seconds and are set in init.
        /// </summary>
        private float _timeToFadeInAtStart;
        private float _delayStartMovingTime;
        private float _timeToFadeOut;
        private float _delayTimeToRestart;
        private float _timeToReachWorldPos;
        private Vector2 _initialScreenPos;
        private Vector3 _finalWorldPos;
        private Transform _hand = null;
        private GameObject _imageBack = null;
        /// <summary>
        /// Set by startHand and cleared by disableAnim. update calls startHand every idle frame, so
        /// this flag stops sequences from stacking.
        /// </summary>
        private bool _handBeingAnim = false;

        public TutFSMSDragToSpawnFootman( UserHelperStateMachine machine )
            : base( machine )
        {
        }

        public override void init()
        {
            // Everything is inside the try, so a missing object or component anywhere leads to the
            // retry.
            try
            {
                hideGUI();
                SingletonMono<TutorialManager>.Instance.showGUIElement("ViewAttackUnitsButtons");

                GameObject unitButtonsParent = GameObject.Find("ViewAttackUnitsButtons");
                ViewAttackButtons viewAttackButtons = unitButtonsParent.GetComponent<ViewAttackButtons>();
                UnitAttackButtonTutorial button = viewAttackButtons.getButtonAt(0);
                RectTransform initialButtonRT = button.GetComponent<RectTransform>();
                // This is the button position plus half its size scaled by lossyScale.y. For a
                // button at (100, 50) with size (80, 80) and scale 0.5, the result is (120, 70).
                // Only the y scale is used, for both axes.
                _initialScreenPos = (Vector2)initialButtonRT.position + initialButtonRT.sizeDelta*0.5f*initialButtonRT.lossyScale.y;

                _finalWorldPos = new Vector3(21.7f, 18.3f);
                _timeToFadeInAtStart = 0.2f;
                _delayStartMovingTime = 0.1f;
                _timeToFadeOut = 0.2f;
                _delayTimeToRestart = 1f;
                _timeToReachWorldPos = 1f;

                GameObject imgBack = getImageBack();
                // The backing image is parked far off screen until goToWorldPosCo parents it to
                // the hand.
                imgBack.transform.position = Vector3.one * (-1000f);

                // The start is deferred one frame through StartHandCo. Because this runs on
                // TutorialManager, it is also stopped by disableAnim's StopAllCoroutines.
                SingletonMono<TutorialManager>.Instance.StartCoroutine(StartHandCo());
            }
            catch
            {
                // The retry repeats every 0.02 s for as long as init keeps throwing.
                SingletonMono<GlobalTimePlanner>.Instance.callInXSeconds(new GenericDelegates.VoidDelegate(init), 0.02f);
            }
        }

        private IEnumerator StartHandCo()
        {
            yield return null;
            startHand();
        }

        //----------------------------------
        private GameObject getImageBack()
        {
            // Created lazily, and reused across loops until finish destroys it.
            if (_imageBack == null)
            {
                creteImageBack();
            }
            return _imageBack;
        }
        /// <summary>
        /// Builds an unparented UI object: a white square at twice its native size, with a child
        /// footman icon also at twice its native size.
        /// </summary>
        private void creteImageBack()
        {
            _imageBack = new GameObject("backImage");
            string imgName = "gui_white_square";
            string backImgName = "icon_unit_footman";


            Image img = _imageBack.AddComponent<Image>();
            img.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(imgName);
            img.SetNativeSize();
            img.GetComponent<RectTransform>().sizeDelta *= 2f;
         

            //----


            GameObject imgC = new GameObject("Image");
            imgC.transform.SetParent(_imageBack.transform);
            imgC.transform.localScale = Vector3.one;
            imgC.transform.localPosition = Vector3.zero;
            img = imgC.AddComponent<Image>();
            img.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(backImgName);
            img.SetNativeSize();
            img.GetComponent<RectTransform>().sizeDelta *= 2f;
        }

        //----------------------------------
        public override void update(float time)
        {
            base.update(time);

            // Any touch stops the hand; zero touches start it again, and startHand returns at once
            // while an animation is already running.
            bool isIdle = SingletonMono<TouchController>.Instance.getNumTouches() <= 0;
            if (isIdle == false)
            {
                disableAnim();
            }
            else
            {
                startHand();
            }
        }

        //----------------------------------
        private void startHand()
        {
            if (_handBeingAnim)
            {
                return;
            }
            _handBeingAnim = true;

            // The button position is computed again on every loop so that layout changes since
            // init are picked up.
            RectTransform initialButtonRT = GameObject.Find("ViewAttackUnitsButtons").GetComponent<ViewAttackButtons>().getButtonAt(0).GetComponent<RectTransform>();
            _initialScreenPos = (Vector2)initialButtonRT.position + initialButtonRT.sizeDelta * 0.5f * initialButtonRT.lossyScale.y;

            // A near-zero duration makes this move an instant snap to the button.
            CCMoveTo cctMoveHand = new CCMoveTo(0.000001f, _initialScreenPos);
            CCFadeIn cctFadeIn = new CCFadeIn(_timeToFadeInAtStart);
            CCDelayTime cctDelayTimeMove = new CCDelayTime(_delayStartMovingTime);
            CCCallFunc cctMoveHandToWorldPos = new CCCallFunc(goToWorldPos);

            CCSequence tutHandTouching = new CCSequence(cctMoveHand, cctFadeIn, cctDelayTimeMove, cctMoveHandToWorldPos);
            SingletonMono<TutorialManager>.Instance.showHand(true, tutHandTouching);
            // Color and scale are set after showHand, so they apply to the hand that showHand made
            // current.
            SingletonMono<TutorialManager>.Instance.getCurrentHand().GetComponentInChildren<Image>().color = ColorExtensions.whiteTransparent;
            SingletonMono<TutorialManager>.Instance.getCurrentHand().transform.localScale = Vector3.one * 0.75f;
        }

        //----------------------------------
        private void finishAnim()
        {
            // The second half of the loop is a 0.2 s fade, a 1 s wait, then a restart. The whole
            // loop lasts about 0.2 + 0.1 + 1 + 0.2 + 1 = 2.5 s plus a frame.
            CCFadeOut cctFadeOut = new CCFadeOut(_timeToFadeOut);
            CCDelayTime cctDelayTimeMove = new CCDelayTime(_delayTimeToRestart);
            CCCallFunc cctRestartHand = new CCCallFunc(restartHand);
            CCSequence tutHandTouching = new CCSequence(cctFadeOut, cctDelayTimeMove, cctRestartHand);

            SingletonMono<TutorialManager>.Instance.showHand(true, tutHandTouching);
        }

        //----------------------------------
        private void restartHand()
        {
            // disableAnim clears _handBeingAnim first; without that, startHand would return
            // without doing anything.
            disableAnim();
            startHand();
        }

        //----------------------------------
        private void goToWorldPos()
        {
            SingletonMono<TutorialManager>.Instance.StartCoroutine(goToWorldPosCo());
        }
        IEnumerator goToWorldPosCo()
        {
            // The image is unparented at the end of every move and in disableAnim, so it is
            // attached to the current hand again on each loop.
            if(getImageBack().transform.parent == null)
            {
                getImageBack().transform.SetParent(SingletonMono<TutorialManager>.Instance.getCurrentHand().transform);
                getImageBack().transform.localPosition = Vector3.zero;
                getImageBack().transform.localScale = Vector3.one;
                getImageBack().transform.SetAsFirstSibling();
            }

            float timeStamp = 0f;
            _hand = SingletonMono<TutorialManager>.Instance.getCurrentHand().transform;
            Vector3 initialHandPos = _hand.position;

            // This lerps with t = timeStamp / _timeToReachWorldPos; after 0.5 s of 1 s, the hand
            // is halfway. The target is recomputed from Camera.main every frame so camera motion
            // is followed. The loop exits before t reaches 1, so the last frame stops just short
            // of the target.
            while(timeStamp < _timeToReachWorldPos)
            {
                if(_hand != null)
                {
                    Vector3 finalPos = Camera.main.WorldToScreenPoint(_finalWorldPos);
                    _hand.position = Vector3.Lerp(initialHandPos, finalPos, timeStamp / _timeToReachWorldPos);
                }

                yield return 0;
                timeStamp += Time.deltaTime;
            }

            // The image is detached before the fade-out so that it stays unparented between loops.
            if(_imageBack != null)
            {
                _imageBack.transform.SetParent(null);
            }
            finishAnim();
        }

        //----------------------------------
        private void disableAnim()
        {
            if (_handBeingAnim == false)
            {
                return;
            }
            _handBeingAnim = false;
            if (SingletonMono<TutorialManager>.Instance != null)
            {
                // This stops every coroutine on TutorialManager, including any running
                // goToWorldPosCo and StartHandCo.
                SingletonMono<TutorialManager>.Instance.StopAllCoroutines();
                SingletonMono<TutorialManager>.Instance.hideHand(true);
            }
            if (_imageBack != null)
            {
                _imageBack.transform.SetParent(null);
            }
        }

        //----------------------------------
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

        //----------------------------------
        public override void finish()
        {
            if (SingletonMono<TutorialManager>.Instance != null)
            {
                SingletonMono<TutorialManager>.Instance.hideHand(true);
                SingletonMono<TutorialManager>.Instance.hideFloatingText(true);
                SingletonMono<TutorialManager>.Instance.hideWaveEffect(true);
            }

            // disableAnim acts only if an animation is running; the image object is destroyed in
            // either case.
            disableAnim();
            
            if (_imageBack != null)
            {
                Object.Destroy(_imageBack.gameObject);
            }
        }
    }
}
