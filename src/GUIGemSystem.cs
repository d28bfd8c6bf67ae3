/*
 * Declares an empty Unity component class that adds no fields or behaviour.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIGemSystem : MonoBehaviour
{
}
