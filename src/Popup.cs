/*
 * Immediate-mode drop-down list. A mouse press inside the button rectangle takes hot control and
 * opens the list; while it is open, a box and a one-column SelectionGrid of the entries'
 * ToString() texts are drawn over the button. The next mouse-up runs the callback, closes the list
 * and makes List return true for that call. The caller keeps showList and listEntry across frames
 * through the ref parameters.
 */
using UnityEngine;
 
public class Popup  {
    public delegate void ListCallBack();
    /// <summary>
    /// Hashing a fixed string gives the same hint every frame, so GetControlID returns a stable ID
    /// for this popup as long as the GUI call order stays the same.
    /// </summary>
    static private int popupListHash = "PopupList".GetHashCode();
 
    static public bool List(Rect position, ref bool showList, ref int listEntry, GUIContent buttonContent, object[] list, GUIStyle listStyle, ListCallBack callBack) {
        // The string literals use the built-in "button" and "box" GUI styles.
        return List(position, ref showList, ref listEntry, buttonContent, list, "button", "box", listStyle, callBack);
    }
    static public bool List(Rect position, ref bool showList, ref int listEntry, GUIContent buttonContent, object[] list, GUIStyle buttonStyle, GUIStyle boxStyle, GUIStyle listStyle, ListCallBack callBack) {
        int controlID = GUIUtility.GetControlID(popupListHash, FocusType.Passive);
        bool done = false;
 
        switch (Event.current.GetTypeForControl(controlID)) {
            case EventType.mouseDown :
                if (position.Contains(Event.current.mousePosition)) {
                    GUIUtility.hotControl = controlID;
                    showList = true;
                }
                break;
            case EventType.mouseUp :
                // Any mouse-up routed to this control closes an open list, and callBack runs
                // before the SelectionGrid below handles the same event.
                if (showList) {
                    done = true;
                    callBack();
                }
                break;
        }
 
        GUI.Label(position, buttonContent, buttonStyle);
 
        if (showList) {
            string[] stringList = new string[list.Length];
            for (int i = 0; i < list.Length; i++)
            {
                stringList[i] = list[i].ToString();
            }

            // The list starts at the button's top-left and is 20 pixels per entry, so five entries
            // make a 100-pixel-high list covering the button.
            Rect listRect = new Rect(position.x, position.y, position.width, list.Length * 20);
            GUI.Box(listRect, string.Empty, boxStyle);            
            listEntry = GUI.SelectionGrid(listRect, listEntry, stringList, 1, listStyle);
        }
 
        if (done)
            showList = false;
 
        return done;
    }
 
}
