/*
 * Declares an empty class deriving from GUIElement, with no members.
 */
using UnityEngine;

public class GUITreasureDialog : GUIElement {
}
