/*
 * Holds the prefabs and parent transforms the equip tabs fill: the equipped row and two choice
 * rows.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIEquipLayout : MonoBehaviour
{
    public GameObject EquipPrefabRef;
    public GameObject ChoicePrefabRef;

    public Transform EquippedTransform;
    public Transform Row1Transform;
    public Transform Row2Transform;
}
