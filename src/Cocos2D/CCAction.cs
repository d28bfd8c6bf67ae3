/*
 * Base of every action. An action runs on a target, an engine Component (a Transform, a
 * SpriteRenderer, a UI Graphic, a CanvasGroup ...). The action manager calls StartWithTarget once
 * when the action is added, then Step(dt) every tick until IsDone, then Stop. Update(time) sets
 * the target's state for a time between 0 (start) and 1 (end).
 *
 * StartWithTarget also keeps the target's Transform and, when the target is one, its
 * RectTransform and SpriteRenderer, so that the actions need not look them up every tick.
 * findColorTarget finds what carries the target's colour, on the target itself or on its
 * GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Cocos2D
{
    public class CCAction : ICCCopyable
    {
        public const int kInvalidTag = -1;

        protected int m_nTag;

        protected Component m_pTarget;

        protected Component m_pOriginalTarget;

        protected Transform m_pTargetTransform;

        protected RectTransform m_pTargetRectTransform;

        protected SpriteRenderer m_pTargetSpriteRenderer;

        protected Graphic m_pTargetGraphic;

        protected CanvasGroup m_pTargetCanvasGroup;

        public CCAction()
        {
            m_nTag = kInvalidTag;
        }

        /// <summary>
        /// Copy constructor: takes the tag only; the copy has no target until it is started.
        /// </summary>
        protected CCAction(CCAction action)
        {
            m_nTag = action.m_nTag;
        }

        public int Tag
        {
            get { return m_nTag; }
            set { m_nTag = value; }
        }

        public Component Target
        {
            get { return m_pTarget; }
            set { m_pTarget = value; }
        }

        public Component OriginalTarget
        {
            get { return m_pOriginalTarget; }
        }

        public virtual bool IsDone
        {
            get { return true; }
        }

        /// <summary>
        /// A new copy of this action, not started.
        /// </summary>
        public CCAction Copy()
        {
            return (CCAction)Copy(null);
        }

        public virtual object Copy(ICCCopyable zone)
        {
            if (zone != null)
            {
                CCAction action = (CCAction)zone;
                action.m_nTag = m_nTag;
                return action;
            }
            return new CCAction(this);
        }

        protected internal virtual void StartWithTarget(Component target)
        {
            m_pOriginalTarget = target;
            m_pTarget = target;
            m_pTargetTransform = null;
            if (target != null)
            {
                m_pTargetTransform = target.transform;
            }
            m_pTargetRectTransform = target as RectTransform;
            m_pTargetSpriteRenderer = target as SpriteRenderer;
            m_pTargetGraphic = null;
            m_pTargetCanvasGroup = null;
        }

        public virtual void Stop()
        {
            m_pTarget = null;
        }

        public virtual void Step(float dt)
        {
        }

        public virtual void Update(float time)
        {
        }

        // Colour of the target

        /// <summary>
        /// Finds what carries the target's colour: the target itself when it is a SpriteRenderer,
        /// a UI Graphic (Image, Text, TextMeshProUGUI) or a CanvasGroup, otherwise the first of
        /// these found on the target's GameObject. A CanvasGroup carries only an alpha.
        /// </summary>
        protected void findColorTarget()
        {
            m_pTargetSpriteRenderer = m_pTarget as SpriteRenderer;
            m_pTargetGraphic = m_pTarget as Graphic;
            m_pTargetCanvasGroup = m_pTarget as CanvasGroup;
            if (m_pTarget == null || m_pTargetSpriteRenderer != null || m_pTargetGraphic != null || m_pTargetCanvasGroup != null)
            {
                return;
            }
            // GetComponents only looks; it never adds the component to a placeholder object.
            SpriteRenderer[] renderers = m_pTarget.GetComponents<SpriteRenderer>();
            if (renderers.Length > 0)
            {
                m_pTargetSpriteRenderer = renderers[0];
                return;
            }
            CanvasGroup[] groups = m_pTarget.GetComponents<CanvasGroup>();
            if (groups.Length > 0)
            {
                m_pTargetCanvasGroup = groups[0];
                return;
            }
            Graphic[] graphics = m_pTarget.GetComponents<Graphic>();
            if (graphics.Length > 0)
            {
                m_pTargetGraphic = graphics[0];
            }
        }

        protected bool hasColorTarget()
        {
            return m_pTargetSpriteRenderer != null || m_pTargetGraphic != null || m_pTargetCanvasGroup != null;
        }

        /// <summary>
        /// The colour found by findColorTarget; a CanvasGroup gives white with its alpha, and no
        /// colour target gives opaque white.
        /// </summary>
        protected Color getTargetColor()
        {
            if (m_pTargetSpriteRenderer != null)
            {
                return m_pTargetSpriteRenderer.color;
            }
            if (m_pTargetGraphic != null)
            {
                return m_pTargetGraphic.color;
            }
            if (m_pTargetCanvasGroup != null)
            {
                return new Color(1f, 1f, 1f, m_pTargetCanvasGroup.alpha);
            }
            return Color.white;
        }

        protected void setTargetColor(Color color)
        {
            if (m_pTargetSpriteRenderer != null)
            {
                m_pTargetSpriteRenderer.color = color;
            }
            else if (m_pTargetGraphic != null)
            {
                m_pTargetGraphic.color = color;
            }
            else if (m_pTargetCanvasGroup != null)
            {
                m_pTargetCanvasGroup.alpha = color.a;
            }
        }

        protected float getTargetAlpha()
        {
            return getTargetColor().a;
        }

        /// <summary>
        /// Changes only the alpha, so the RGB tint is kept.
        /// </summary>
        protected void setTargetAlpha(float alpha)
        {
            if (m_pTargetCanvasGroup != null && m_pTargetSpriteRenderer == null && m_pTargetGraphic == null)
            {
                m_pTargetCanvasGroup.alpha = alpha;
                return;
            }
            if (hasColorTarget())
            {
                Color c = getTargetColor();
                c.a = alpha;
                setTargetColor(c);
            }
        }
    }
}
