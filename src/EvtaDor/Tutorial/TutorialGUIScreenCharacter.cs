/*
 * Tutorial character portrait that slides up 173 units while fading in on show, and slides back
 * down while fading out on hide. setPose loads the sprite from Resources and mirrors the portrait
 * when it sits on the left. Hiding pushes the base hide back by the animation length and schedules
 * finishAnimation at the original delay, unless the hide is forced.
 */
using EvtaDor.Tutorial;
using UnityEngine;
using UnityEngine.UI;

namespace EvtaDor.Tutorial
{
    public class TutorialGUIScreenCharacter : TutorialGUI {

        public Vector3 _originalPos;
        public bool _isLeft;

        public override void init()
        {
            base.init();
            // Recorded after base.init as the resting spot where the slide-in ends.
            _originalPos = transform.position;
        }

        public override bool show(bool show, float delay = 0, bool force = false)
        {
            if (show)
            {
                if (base.show(show, delay, force))
                {
                    startAnimation();
                    return true;
                }
            }
            else
            {
                delay += _animationDuration;
                base.show(show, delay, force);
                if (!force)
                {
                    _invokeId = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(
                        AdminID.getNextValidID(),
                            delay - _animationDuration,
                            finishAnimation,
                            delay - _animationDuration, 1).id;
                }
                // A forced hide runs no slide-out; only the base hide is called.
                return true;
            }
            return false;
        }

        public override void startAnimation()
        {
            transform.position = _originalPos;
            // Starts 173 units below the rest position and moves back to it, the same distance
            // finishAnimation moves it down.
            transform.position -= Vector3.up * 173;
            Cocos2D.CCActionManager.Instance.AddAction(new Cocos2D.CCMoveTo(_animationDuration, _originalPos),transform, false);
            Cocos2D.CCActionManager.Instance.AddAction(new Cocos2D.CCFadeIn(_animationDuration), GetComponent<Image>(), false);
        }

        public override void finishAnimation()
        {
            if (gameObject == null || !enabled)
            {
                return;
            }
            Cocos2D.CCActionManager.Instance.AddAction(new Cocos2D.CCMoveBy(_animationDuration, -Vector3.up * 173), transform, false);
            Cocos2D.CCActionManager.Instance.AddAction(new Cocos2D.CCFadeOut(_animationDuration), GetComponent<Image>(), false);
        }

        public void setPose(TutorialScreenCharacterImage image)
        {
            Image character = GetComponentInChildren<Image>();
            switch (image)
            {
                case TutorialScreenCharacterImage.woman:
                    character.sprite = Resources.Load<Sprite>("tutorial/tutorial_women");
                    break;
                case TutorialScreenCharacterImage.woman_scared:
                    character.sprite = Resources.Load<Sprite>("tutorial/tutorial_women_scared");
                    break;
                case TutorialScreenCharacterImage.bandit:
                    character.sprite = Resources.Load<Sprite>("tutorial/tutorial_bandit");
                    break;
            }
            // Flipping comes after the sprite is set. flip also resets _originalPos, so the
            // slide-in targets the mirrored position.
            if (_isLeft)
            {
                flip();
            }
        }

        void flip()
        {
            Image characterImage = GetComponentInChildren<Image>();
            RectTransform characterRect = GetComponent<RectTransform>();

            // Offsets the portrait right by the child image's width, then mirrors it with a
            // negative x scale. The resulting world position becomes the slide target.
            characterRect.anchoredPosition = Vector2.right * characterImage.rectTransform.sizeDelta.x;
            _originalPos = characterRect.position;
            characterRect.localScale = new Vector3(-1, 1, 1);

        }

        void OnDestroy()
        {
            // Unloads the sprite of this object's Image when the portrait is destroyed.
            Resources.UnloadAsset(GetComponent<Image>().sprite);
        }
    }
}
