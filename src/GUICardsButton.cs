/*
 * Button that opens the attack station dialog and is shown only in scenes where showInCurrentScene
 * allows it. When it is hidden, its notification badge is stopped and deactivated. Awake also
 * hides the badge at startup.
 */
using UnityEngine;
using Cocos2D;

public class GUICardsButton : GUISceneActivation 
{
	public Transform _notification;

	private GUIClanDialog _clanDialog;

	public GUICardsButton() 
	{}

	protected override void Awake () 
	{
		base.Awake ();
		// The _notification transform must be assigned in the inspector, because finishAnim uses
		// it from Awake onward.
		finishAnim ();
	}

	public override void sceneLoaded (GameScene gameScene)
	{
		base.sceneLoaded (gameScene);
		// In a scene where the button belongs, it is activated; in any other scene the badge pulse
		// is removed before the button is deactivated.
		if (showInCurrentScene()) {
			gameObject.SetActive(true);
			checkNotificationBadge ();
		} else {
			finishAnim();
			gameObject.SetActive(false);
		}
	}

	public void onClick() {
		// The page is about the building it is opened on: the player's attack station
		SingletonMono<GUIManager>.Instance.openDialog (GUIManager.EDialogs.AttackStationDialog, null, Singleton<DataPersistent>.Instance.getMainPlayer ().getEntitties ().getBuildingByTID (TID.TID_BUILDING_ATTACK_STATION));
	}

	protected override void OnDestroy () {
		// During a reload or quit, the base teardown is skipped entirely.
		if (GameApplication.reLoading || GameApplication.quitting) {
			return;
		}
		base.OnDestroy ();
	}

	private void checkNotificationBadge() {
	}

	private void initAnim() {
		_notification.gameObject.SetActive(true);
		_notification.transform.localScale = Vector3.one;

		// Each pulse cycle scales the badge to 1.5 over 0.5 s and back to 1 over 0.5 s, starting
		// from a scale reset to 1.
		float flickerDuration = 0.5f;
		float flickerScale = 1.5f;
		CCScaleTo scaleUp = new CCScaleTo (flickerDuration, flickerScale);
		CCScaleTo scaleDown = new CCScaleTo (flickerDuration, 1f);
		CCSequence seq = new CCSequence (scaleUp, scaleDown);
		CCRepeatForever repeat = new CCRepeatForever (seq);
		CCActionManager.Instance.AddAction (repeat, _notification.transform, false);
	}

	private void finishAnim() {
		CCActionManager.Instance.RemoveAllActionsFromTarget (_notification.transform);
		_notification.gameObject.SetActive(false);
	}
}
