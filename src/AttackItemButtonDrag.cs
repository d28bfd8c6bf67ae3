/*
 * Holds references to the icon, amount text, level text, background and shadow of an attack item
 * button.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Daldevo.CompactVersion;

public class AttackItemButtonDrag : MonoBehaviour
{
    public Image IconImage;
    public TextMeshProUGUI AmountText;
    public TextMeshProUGUI LevelText;

    public Image BgImage;

    public GameObject ShadowImage;
}
