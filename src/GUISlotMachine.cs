/*
 * Declares an empty MonoBehaviour class with no fields or methods.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUISlotMachine : MonoBehaviour {
}
