/*
 * Shows a chest's star progress as five star slots, or a claim button once all stars are earned.
 * The star count comes from the inspector field debugCurrentStars. It is read whenever a scene
 * loads while the button is active. The info and claim clicks open their own dialogs.
 */
using UnityEngine;

public class GUIChestButton : GUISceneActivation 
{
	public int debugCurrentStars;
	private GameObject[] _starsBG;
	private GameObject[] _stars;
	private GameObject _starObj;
	private GameObject _claimButton;

	/// <summary>
	/// The slot count sets the array sizes and the child paths. The child names use a single digit,
	/// so these paths hold for at most 9 stars.
	/// </summary>
	private int MISSION_STARS = 5;

	public GUIChestButton() 
	{
	}

	protected override void Awake() {
		base.Awake ();
		_claimButton = transform.Find("ClaimButton").gameObject;
		_starObj = transform.Find("Stars").gameObject;
		_stars = new GameObject[MISSION_STARS];
		_starsBG = new GameObject[MISSION_STARS];
		for (int i = 0; i < MISSION_STARS; i ++) {
			// For i = 0 this finds "Stars/Stars01BG/Stars01" for the star and "Stars/Stars01BG"
			// for its background.
			_stars[i] = transform.Find("Stars/Stars0" + (i + 1) + "BG/Stars0" + (i + 1)).gameObject;
			_starsBG[i] = transform.Find("Stars/Stars0" + (i + 1) + "BG").gameObject;
		}
	}

	public override void sceneLoaded (GameScene gameScene)
	{
		base.sceneLoaded (gameScene);
		if (gameObject.activeSelf) {
			updateData();
		}
	}

	private void updateData() {
		float currentStars = debugCurrentStars;
		// Exactly 5 stars hides the row and shows the claim button. A count of 3 instead lights
		// slots 0 to 2 and turns slots 3 and 4 off.
		if (currentStars == MISSION_STARS) {
			_starObj.SetActive(false);
			_claimButton.SetActive(true);
		} else {
			_starObj.SetActive(true);
			_claimButton.SetActive(false);
			for (int i = 0; i < MISSION_STARS; i ++) {
				_stars[i].SetActive(i < currentStars);
			}
		}
	}

	public void clickInInfo() {
		SingletonMono<GUIManager>.Instance.openDialog (GUIManager.EDialogs.ChestInfoDialog, null, null);
	}

	public void clickInClaim() {
		SingletonMono<GUIManager>.Instance.openDialog (GUIManager.EDialogs.ChestDialog, null, null);
	}
}
