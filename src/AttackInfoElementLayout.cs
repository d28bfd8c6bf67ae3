/*
 * Holds the images, info button and texts of one tile, which AttackInfoElement and its subclasses
 * set.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AttackInfoElementLayout : MonoBehaviour {
	public Image TopRightIconImage;
	public Image IconImage;
	public Image BgImage;
	public Image BottomImage;
	public Button InfoButton;
	public Image SelectedImage;
	public TextMeshProUGUI BottomText;
	public TextMeshProUGUI LevelRequiredText;
}
