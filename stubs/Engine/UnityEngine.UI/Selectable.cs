// Stand-in for the engine's selectable UI controls (UnityEngine.UI): Selectable, Button and InputField. A click is the
// button's onClick.Invoke() (OnPointerClick does it for a button that is active and interactable); nothing is drawn.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        bool m_Interactable = true;
        Graphic m_TargetGraphic;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        // The graphic the control tints; when none was set, the graphic on the control's own object, as the editor sets it.
        internal Graphic targetGraphic
        {
            get
            {
                if (m_TargetGraphic != null) return m_TargetGraphic;
                Graphic[] own = GetComponents<Graphic>();
                return own.Length > 0 ? own[0] : null;
            }
        }

        // The target graphic as an Image; an object that stands in for a missing prefab gets one.
        public Image image { get { Graphic g = targetGraphic; return g != null ? g as Image : GetComponent<Image>(); } }

        // Interactable, and no canvas group above blocks interaction.
        internal bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (g.enabled && !g.interactable) return false;
                    if (g.enabled && g.ignoreParentGroups) return true;
                }
            return true;
        }

        // A press changes only how the control looks in the engine; nothing is drawn here.
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }

    public class InputField : Selectable
    {
        string m_Text = "";
        int m_CharacterLimit;

        public bool shouldHideMobileInput { get; set; }

        // At most characterLimit characters (0: no limit).
        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? "";
                m_Text = m_CharacterLimit > 0 && v.Length > m_CharacterLimit ? v.Substring(0, m_CharacterLimit) : v;
            }
        }

        // Setting a limit cuts the current text to it.
        public int characterLimit
        {
            get { return m_CharacterLimit; }
            set { m_CharacterLimit = Math.Max(0, value); text = m_Text; }
        }

        // Closes the on-screen keyboard in the engine; no text is being edited here, so nothing changes.
        public void DeactivateInputField() { }
    }
}
