// Stand-in for the engine's immediate-mode GUI (UnityEngine): GUI, GUILayout, GUIUtility, GUIStyle, GUIContent, GUISkin,
// Event. OnGUI is not drawn: the calls draw nothing, buttons are not pressed (false), fields and toggles give back the value
// passed in, scroll views keep their position; styles keep what is set on them.
using System;

namespace UnityEngine
{
    public enum FocusType { Passive = 2 }

    public enum EventType
    {
        MouseDown = 0, MouseUp = 1, Layout = 8,
        mouseDown = MouseDown, mouseUp = MouseUp
    }

    // The current GUI event: with no GUI pass running, a layout event at the origin.
    public class Event
    {
        static readonly Event layout = new Event();

        public static Event current { get { return layout; } }

        EventType type = EventType.Layout;

        public Vector2 mousePosition { get; set; }
        /// <summary>
        /// In this stub the type is fixed at Layout and never changes, so every control sees a
        /// layout event. In the engine, this gives the current event's type as filtered for that
        /// control.
        /// </summary>
        public EventType GetTypeForControl(int controlID) { return type; }
    }

    public class GUIContent
    {
        public GUIContent(string text) { this.text = text; }
        public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }

        public string text { get; set; }
        internal string tooltip;
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
        public Texture2D background { get; set; }

        internal GUIStyleState Copy() { return (GUIStyleState)MemberwiseClone(); }
    }

    public class GUIStyle
    {
        GUIStyleState normalState = new GUIStyleState(), hoverState = new GUIStyleState(), onHoverState = new GUIStyleState();
        RectOffset paddingOffset = new RectOffset();

        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            normalState = other.normalState.Copy(); hoverState = other.hoverState.Copy(); onHoverState = other.onHoverState.Copy();
            paddingOffset = new RectOffset { left = other.paddingOffset.left, right = other.paddingOffset.right, top = other.paddingOffset.top, bottom = other.paddingOffset.bottom };
            fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment; name = other.name;
        }

        internal string name = "";

        public GUIStyleState normal { get { return normalState; } set { normalState = value; } }
        public GUIStyleState hover { get { return hoverState; } set { hoverState = value; } }
        public GUIStyleState onHover { get { return onHoverState; } set { onHoverState = value; } }
        public RectOffset padding { get { return paddingOffset; } set { paddingOffset = value; } }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }

        // A style named after one of the skin's styles ("button", "box", "label", ...).
        public static implicit operator GUIStyle(string name) { return GUI.skin.Find(name); }
    }

    public class GUISkin : Object
    {
        readonly GUIStyle labelStyle = new GUIStyle { name = "label" };
        readonly GUIStyle buttonStyle = new GUIStyle { name = "button", alignment = TextAnchor.MiddleCenter };
        readonly GUIStyle boxStyle = new GUIStyle { name = "box", alignment = TextAnchor.UpperCenter };

        public GUIStyle label { get { return labelStyle; } }

        internal GUIStyle Find(string name)
        {
            switch ((name ?? "").ToLowerInvariant())
            {
                case "button": return buttonStyle;
                case "box": return boxStyle;
                case "label": return labelStyle;
                // Any name other than button, box or label gives a fresh blank style carrying that
                // name, and it is not kept in the skin. The engine instead warns that it cannot
                // find the style and gives its error style.
                default: return new GUIStyle { name = name ?? "" };
            }
        }
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption() { }
    }

    public static class GUI
    {
        static readonly GUISkin defaultSkin = new GUISkin();

        public static GUISkin skin { get { return defaultSkin; } }
        public static Color contentColor { get; set; } = Color.white;

        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static void Label(Rect position, GUIContent content, GUIStyle style) { }
        public static void Box(Rect position, string text, GUIStyle style) { }
        public static bool Button(Rect position, string text) { return false; }
        public static string TextField(Rect position, string text) { return text; }
        public static string TextField(Rect position, string text, int maxLength) { return text; }
        public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount) { return selected; }
        public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount, GUIStyle style) { return selected; }
        public static void DrawTexture(Rect position, Texture image) { }
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
        public static void EndScrollView() { }
        public static void BeginGroup(Rect position) { }
        public static void EndGroup() { }
        public static void DragWindow(Rect position) { }
    }

    public static class GUILayout
    {
        public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }

        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
        public static void Space(float pixels) { }
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static void Label(GUIContent content, params GUILayoutOption[] options) { }
        public static bool Button(string text, params GUILayoutOption[] options) { return false; }
        public static bool Button(GUIContent content, params GUILayoutOption[] options) { return false; }
        public static bool Toggle(bool value, GUIContent content, params GUILayoutOption[] options) { return value; }
        public static string TextField(string text, params GUILayoutOption[] options) { return text; }
        public static string TextField(string text, int maxLength, GUIStyle style, params GUILayoutOption[] options) { return text; }
    }

    public static class GUIUtility
    {
        static int nextControlId;

        // Each call gives the next id (the engine numbers controls in the order they are made within a GUI pass).
        public static int GetControlID(int hint, FocusType focus) { return ++nextControlId; }
        public static int hotControl { get; set; }

        // Turns the GUI matrix in the engine; nothing is drawn here, so there is nothing to turn.
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint) { }
    }
}
