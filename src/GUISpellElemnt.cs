/*
 * A spell entry of the spell tab's own list. The tab keeps these elements only to remove them when
 * it hides (GUISpellTab.clearSpellElements); the spells themselves are shown by GUISpellSelection.
 */
using UnityEngine;

public class GUISpellElemnt : MonoBehaviour
{
}
