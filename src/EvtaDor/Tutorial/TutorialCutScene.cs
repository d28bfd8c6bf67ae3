/*
 * Slides two UI bars, top and bottom, into or out of view over a fixed time. play and close each
 * snap the bars to a start position with reset, record start and target anchored positions, and
 * enable the component. Update then moves both bars by elapsed time until progress reaches 1 and
 * disables itself. Awake disables the component, so the bars stay still until play or close is
 * called.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EvtaDor.Tutorial
{
    public class TutorialCutScene : MonoBehaviour
    {

        /// <summary>
        /// Animation length in seconds; progress is elapsed / duration, clamped to 1.
        /// </summary>
        public const float duration = 1.5f;

        // Variables
        public RectTransform topBar, botBar;
        /// <summary>
        /// Start and target anchored positions of the bars; x stays at its start value and only y
        /// moves.
        /// </summary>
        private Vector2 curBBY, curTBY, targTBY, targBBY;
        private float elapsed;

        /// <summary>
        /// Places the bars at their play start and disables the component, so Update does not run
        /// before play or close.
        /// </summary>
        private void Awake()
        {
            reset(false);
            this.enabled = false;
        }

        /// <summary>
        /// reset(false) puts the top bar at its height and the bottom bar at minus its height; each
        /// target adds the opposite amount, so both slide to 0, e.g. height 100 moves the top 100→0
        /// and the bottom -100→0.
        /// </summary>
        public void play()
        {
            this.gameObject.SetActive(true);
            reset(false);
            curTBY = new Vector2(topBar.anchoredPosition.x,
                                           topBar.anchoredPosition.y);
            curBBY = new Vector2(botBar.anchoredPosition.x,
                                            botBar.anchoredPosition.y);

            targTBY = new Vector2(topBar.anchoredPosition.x,
                                            (topBar.anchoredPosition.y +
                                                        -topBar.sizeDelta.y));
            targBBY = new Vector2(botBar.anchoredPosition.x,
                                            (botBar.anchoredPosition.y +
                                                        botBar.sizeDelta.y));
            this.enabled = true;
        }

        /// <summary>
        /// reset(true) puts both bars at 0, then the top slides up by its height and the bottom
        /// down by its height, e.g. height 100 moves the top 0→100 and the bottom 0→-100.
        /// </summary>
        public void close()
        {
            this.gameObject.SetActive(true);
            reset(true);
            curTBY = new Vector2(topBar.anchoredPosition.x,
                                           topBar.anchoredPosition.y);
            curBBY = new Vector2(botBar.anchoredPosition.x,
                                            botBar.anchoredPosition.y);
            targTBY = new Vector2(topBar.anchoredPosition.x,
                                            (topBar.anchoredPosition.y +
                                                        topBar.sizeDelta.y));
            targBBY = new Vector2(botBar.anchoredPosition.x,
                                            (botBar.anchoredPosition.y -
                                                        botBar.sizeDelta.y));
            this.enabled = true;
        }

        /// <summary>
        /// Runs only while enabled after play or close; elapsed is zeroed by reset.
        /// </summary>
        void Update()
        {
            elapsed += Time.deltaTime;
            var progress = elapsed / duration;

            // On the last frame progress is clamped to 1 so the bars land exactly on target, and
            // the component disables itself.
            if (progress >= 1)
            {
                progress = 1;
                this.enabled = false;
            }
            topBar.anchoredPosition = Vector2.Lerp(curTBY, targTBY, progress);
            botBar.anchoredPosition = Vector2.Lerp(curBBY, targBBY, progress);
        }

        /// <summary>
        /// x is taken from transform.localPosition, y from the bar height or 0 depending on
        /// inScene.
        /// </summary>
        private void reset(bool inScene)
        {
            elapsed = 0;
            topBar.anchoredPosition = new Vector2(topBar.transform.localPosition.x,
                (inScene ? 0 : topBar.sizeDelta.y));
            botBar.anchoredPosition = new Vector2(botBar.transform.localPosition.x,
                (inScene ? 0 : -botBar.sizeDelta.y));
        }
    }
}
