/*
 * Research tab component with no fields or methods of its own.
 */
using UnityEngine;
using Prot2D.Game;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.UI;
using TMPro;

public class GUIResearchTab : MonoBehaviour {
}
