/*
 * Abstract base for visual effects. Each instance is a game entity holding its effect data row, a
 * SpriteRenderer it adds to its own game object, and a running flag. init must run before anything
 * that touches spRenderer. Subclasses call the base play and stop so that isRunning stays
 * accurate.
 */
using System.Linq;
using EvtaDor.Effects;

namespace EvtaDor.Sfx {
    /// <summary>
    /// 所有特效的基底類別，預設是播放圖片，使用前必須先初始化
    /// </summary>
    public abstract class Sfx: BaseGameEntity {
        protected bool running;
        public EffectModel effectModel;
        public UnityEngine.SpriteRenderer spRenderer;


        protected Sfx () {

        }

        public void init (EffectModel effectModel, int id) {
            // The base entity's init receives the id before the effect data and renderer are set.
            init(id);
            this.effectModel = effectModel;
            // Sfx一定要有sprite的概念在
            spRenderer = this.gameObject.AddComponent<UnityEngine.SpriteRenderer>();
        }

        /// <summary>
        /// 播放效果，子類別必須先執行本方法
        /// </summary>
        public virtual void play () {
            running = true;
        }
        public virtual void stop () {
            running = false;
        }

        public bool isRunning () {
            return running;
        }

        /// <summary>
        /// 影響顯示與否
        /// </summary>
        public void setVisible (bool visible) {
            spRenderer.enabled = visible;
        }

        /// <summary>
        /// 圖層
        /// </summary>
        public void setSortingOrder (int sortingO) {
            spRenderer.sortingOrder = sortingO;
        }

        /// <summary>
        /// 顏色
        /// </summary>
        public void setColor (UnityEngine.Color c) {
            // The colour is applied through the CSSpriteRenderer helper, while getColor reads
            // spRenderer.color directly.
            CSSpriteRenderer.setColor(spRenderer, c);
        }

        public UnityEngine.Color getColor () {
            return spRenderer.color;
        }

        /// <summary>
        /// 從固定點到特定點，設置位置、寬度與旋轉角度
        /// </summary>
        protected void setPos (UnityEngine.Vector2 from, UnityEngine.Vector2 to) {
            // Stretches the sprite so it spans from one point to another: it is placed at from,
            // scaled in x and rotated toward to.
            UnityEngine.Vector2 v = to - from;
            float angle = Vector2Utils.angleDegree(from, to);
            setPos(from);
            // The x scale is 0.95 times fastMagnitude of the offset; a length of 5 gives 4.75,
            // while the y scale stays 1.
            CSTransform.setScale(transform, Utils.fastMagnitude(v.x, v.y) * 0.95f, 1);
            CSTransform.setRotationZ(transform, angle);
        }
    }
}
