/*
 * Flies an experience icon from a world position to the on-screen experience counter along a
 * Bezier curve. activate builds a Canvas with the icon under the GUI manager and converts the
 * world origin and the counter's "Symbol" child to viewport coordinates. It then builds a curve
 * relative to the start point. Each process call places the icon on the curve by elapsed real
 * time, mapped into the GUI canvas, and terminate destroys the icon. If no "ExpCounter" exists,
 * the effect completes at once without creating anything.
 */
using Cocos2D;
using EvtaDor.Messages;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace EvtaDor.Effects {
    public class XPGainEffect : EffectSimple {
        /// <summary>
        /// Progress is multiplied by 1 + ACCELERATION, so the icon arrives after 4 / 2.5 = 1.6 s,
        /// not DURATION_SEC.
        /// </summary>
        private const float ACCELERATION = 1.5f;
        private const float DURATION_SEC = 4f;
        /// <summary>
        /// Real-time timestamp at which raw progress reaches 1, set in activate.
        /// </summary>
        private float completedTS = 0;

        private CCBezierConfig bezConfig;

        /// <summary>
        /// Both points are in viewport units, where 0..1 spans the screen.
        /// </summary>
        private Vector2 vpStart;
        private Vector2 vpEnd;

        private RectTransform guiMCanvas;
        private RectTransform rectT;

        private GameObject go;

        public XPGainEffect(   int id,
                                     EffectModel effectModel, 
                                     EffectArgs args, 
                                     bool paused,
                                     AnimationEffect parent) : base(id, effectModel, args, paused) { }

        public override void activate() {
            GameObject expCounter = GameObject.Find("ExpCounter");
            if (expCounter == null) {
                status = EffectStatus.completed;
                return;
            }

            go = new GameObject(effectModel.Name);
            Canvas canvas = go.AddComponent<Canvas>();
            rectT = go.GetComponent<RectTransform>();
            rectT.anchoredPosition = new Vector2(0, 0);
            rectT.anchorMin = new Vector2(0, 0);
            rectT.anchorMax = new Vector2(0, 0);
            rectT.SetParent(SingletonMono<GUIManager>.Instance.transform);
            // The icon goes first among the GUI manager's children.
            rectT.SetAsFirstSibling();
            rectT.setScale(1, 1);

            Image img = go.AddComponent<Image>();
            img.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite("gui_exp_icon");

            guiMCanvas = SingletonMono<GUIManager>.Instance.GetComponent<RectTransform>();
            

            float x = effectArgs[EffKey.origin_x];
            float y = effectArgs[EffKey.origin_y];

            // The Vector2 origin becomes a Vector3 with z = 0 before projection.
            vpStart = Camera.main.WorldToViewportPoint(new Vector2(x, y));

            // The Symbol's transform position is treated as a screen point and converted to
            // viewport space like the start.
            Vector2 screenPoint = expCounter.transform.Find("Symbol").transform.position;
            vpEnd = Camera.main.ScreenToViewportPoint(screenPoint);

            initCurve();
            completedTS = Time.realtimeSinceStartup + DURATION_SEC;
            
            status = EffectStatus.active;
        }

        private void initCurve() {
            // Control points are offsets from vpStart, which process passes to lerp. Gravity drops
            // both by 0.3 so the path sags. Example: start (0.5,0.5), end (0.9,0.9) gives delta
            // (0.4,0.4) and direction (0.707,0.707), so cp1 = (0.071,-0.229), cp2 = (0.141,-0.159)
            // and end = (0.4,0.4).
            Vector2 gravity = new Vector2(0,-0.3f);

            Vector2 deltaVec = vpEnd - vpStart;
            Vector2 deltaNorm = deltaVec.normalized;
            Vector2 controlPoint1 = deltaNorm * 0.1f + gravity;
            Vector2 controlPoint2 = deltaNorm * 0.2f + gravity;

            bezConfig = new CCBezierConfig {
                ControlPoint1 = controlPoint1,
                ControlPoint2 = controlPoint2,
                EndPosition = deltaVec
            };
        }
        
        public override EffectStatus process() {
            activateIfInactive();

            if (status == EffectStatus.active) {
                // Example: 1 s after activation, 3 s remain, so v = 1 - 3/4 = 0.25, and then 0.25
                // + 0.375 = 0.625.
                float v = 1f - (completedTS - Time.realtimeSinceStartup) / DURATION_SEC;
                v += v * ACCELERATION;
                // Clamping to 1 in the completing frame puts the icon exactly on the counter
                // before the effect reports completed.
                if (v >= 1f) {
                    status = EffectStatus.completed;
                    v = 1f;
                }

                Vector2 point = bezConfig.lerp(v, vpStart.x, vpStart.y);
                // Maps viewport 0..1 to a range centered on zero. With a canvas width of 1024 and
                // point.x of 0.25, x is 256 - 512 = -256.
                rectT.localPosition = new Vector2(
                    point.x * guiMCanvas.sizeDelta.x - guiMCanvas.sizeDelta.x * 0.5f,
                    point.y * guiMCanvas.sizeDelta.y - guiMCanvas.sizeDelta.y * 0.5f);
            }

            return status;
        }
        
        public override void terminate() {
            UnityEngine.Object.Destroy(go);
        }
        
        public override void onEffectArgsPairUpdated(EffectArgsPair args) {
        }

        public override void onEffectPause(bool pause) {
        }
    }
}
