/*
 * Spawns a sprite-only copy of a unit that walks in a straight line and can fade away. create
 * builds a GameObject, adds this component and calls init, which loads the unit's animations and
 * leaves the component disabled. moveTo sets heading and speed and enables Update, which then
 * moves the transform every frame. fadeOutAndDestroy schedules a Cocos2D sequence that fades the
 * sprite and destroys the object.
 */
using UnityEngine;
using Cocos2D;

namespace EvtaDor.Tutorial {
    public class GhostUnit : MonoBehaviour {
        private UnitAnimatorSystem animSys;
        private Vector2 startPos;
        private Vector2 targetPos;
        private float speed;
        private float elapsed;
        private Vector3 direction;

        private float startingTrasparency;

        public static GhostUnit create(UnitModel unitModel, Vector2 pos, float startingTrasparency = 1) {
            GameObject newGhostUnitGo = new GameObject("GhostUnit");
            GhostUnit ghostUnit = newGhostUnitGo.AddComponent<GhostUnit>();
            ghostUnit.init(unitModel, pos, startingTrasparency);
            return ghostUnit;
        }

        /// <summary>
        /// Disabling here keeps Update from moving the object before moveTo has set a direction and
        /// speed.
        /// </summary>
        public bool init(UnitModel unitModel, Vector2 pos, float startingTrasparency) {
            gameObject.AddComponent<SpriteRenderer>();
            animSys = new UnitAnimatorSystem(transform);
            animSys.loadAnimations(unitModel);

            startPos = pos;
            transform.position = pos;
            this.startingTrasparency = startingTrasparency;
            enabled = false;
            return true;
        }

        /// <summary>
        /// The heading runs from the spawn position, not the current one. Example: start (0,0) and
        /// target (3,4) give direction (0.6,0.8); at speed 2 and 60 fps, each frame moves about
        /// (0.02,0.027). Update never checks for arrival.
        /// </summary>
        public void moveTo(Vector2 targetPos, float speed) {
            this.speed = speed;
            enabled = true;
            animSys.setAnim("walk", Utils.getOrientation(startPos, targetPos), 0);
            animSys.setSpeed(1f);
            animSys.setColor(new Color(1f, 1f, 1f, startingTrasparency));
            direction = (targetPos - startPos).normalized;
        }

        /// <summary>
        /// Waits for delay, fades over duration, then destroys the GameObject. The shared
        /// CCActionManager runs the sequence on the sprite renderer.
        /// </summary>
        public void fadeOutAndDestroy(float delay, float duration) {
            CCDelayTime wait = new CCDelayTime(delay);
            CCFadeOut fadeOut = new CCFadeOut(duration);
            CCCallFunc destroyMeFunc = new CCCallFunc(destroyMe);
            CCSequence fadeOutAndDestroy = new CCSequence(wait, fadeOut, destroyMeFunc);
            Singleton<CCActionManager>.Instance.AddAction(fadeOutAndDestroy, animSys.getSpriteRenderer(), false);
        }

        private void destroyMe() {
            Destroy(gameObject);
        }

        /// <summary>
        /// Moves speed world units per second along direction and advances the animation by the
        /// same delta time.
        /// </summary>
        void Update() {
            transform.position += direction * speed * Time.deltaTime;
            animSys.update(Time.deltaTime);
        }
    }
}
