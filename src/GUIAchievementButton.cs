/*
 * Shows a pulsing badge on a scene-activated button with the number of achievements waiting to be
 * claimed. Awake subscribes to player loading. When the main player loads, the button hooks the
 * achievement system's finish, claim and load-finished events, and each of them leads to
 * checkIfShowNotification. That check reads the claim count, sets the badge's visibility and text,
 * and starts or stops a scale pulse run by the Cocos2D action manager.
 */
using UnityEngine;
using Cocos2D;
using TMPro;
using UnityEngine.UI;
using System;

public class GUIAchievementButton : GUISceneActivation 
{
	private Image _notificationBadgeImage;
	private TextMeshProUGUI _notificationBadgeAmount;

	public GUIAchievementButton() 
	{}

	protected override void Awake () 
	{
		base.Awake ();
		// Both badge lookups assume these child paths exist; Find returns null otherwise and the
		// later calls would fail.
		_notificationBadgeImage = transform.Find("NotificationBadge").GetComponent<Image>();
		_notificationBadgeAmount = transform.Find("NotificationBadge/NotificationText").GetComponent<TextMeshProUGUI>();

		Singleton<DataPersistent>.Instance.OnPlayerWasLoaded += onPlayerLoaded;
	}

	private void onPlayerLoaded(Player p, bool mainP) {
		if (mainP) {
			// Removing each handler before adding it keeps a single subscription per handler when
			// the main player is loaded more than once.
			p.getAchievementSys().onFinishAchievement 	-= checkIfShowNotification;
			p.getAchievementSys().onFinishAchievement 	+= checkIfShowNotification;

			p.getAchievementSys().onClaimAchievement 	-= checkIfShowNotification;
			p.getAchievementSys().onClaimAchievement 	+= checkIfShowNotification;

			p.getAchievementSys().onFinishLoad 			-= onAchievementFinishLoad;
			p.getAchievementSys().onFinishLoad 			+= onAchievementFinishLoad;
		}
	}

	private void onAchievementFinishLoad() {
		checkIfShowNotification(null);
	}

	/// <summary>
	/// The argument is ignored and the count is always read fresh from the main player, so callers
	/// that have no achievement pass null.
	/// </summary>
	private void checkIfShowNotification(AchievementInfo info) {
		try {
			// While achievements are still loading, the badge is left as it is; onFinishLoad runs
			// this check again once loading ends.
			if (Singleton<DataPersistent>.Instance.getMainPlayer ().getAchievementSys ().isLoading ()) {
				return;
			}

			int numAchievementsToClaim = Singleton<DataPersistent>.Instance.getMainPlayer ().getAchievementSys ().getNumAchievementsToClaim ();
			// A count of zero or less hides both the image and the number and resets the pulse;
			// any positive count, such as 3, shows "3".
			if (numAchievementsToClaim <= 0) {
				if (_notificationBadgeImage.gameObject.activeSelf) {
					_notificationBadgeImage.gameObject.SetActive(false);
				}

				if (_notificationBadgeAmount.gameObject.activeSelf) {
					_notificationBadgeAmount.gameObject.SetActive(false);
				}

				finishNotificationFlickering();
			} else {
				if (!_notificationBadgeImage.gameObject.activeSelf) {
					_notificationBadgeImage.gameObject.SetActive(true);
				}

				if (!_notificationBadgeAmount.gameObject.activeSelf) {
					_notificationBadgeAmount.gameObject.SetActive(true);
				}

				_notificationBadgeAmount.text = numAchievementsToClaim.ToString();

				initNotificationFlickering();
			}
		} catch (Exception e) {
			// Do nothing
		}
	}

	private void initNotificationFlickering() {
		if (CCActionManager.Instance.NumberOfRunningActionsInTarget (_notificationBadgeImage.transform) > 0) {
			return;
		}
		float flickerDuration = 0.5f;
		float flickerScale = 1.2f;
		CCScaleTo scaleUp = new CCScaleTo (flickerDuration, flickerScale);
		CCScaleTo scaleDown = new CCScaleTo (flickerDuration, 1f);
		CCSequence seq = new CCSequence (scaleUp, scaleDown);
		CCRepeatForever repeat = new CCRepeatForever (seq);
		// One cycle scales the badge to 1.2 over 0.5 s and back to 1 over 0.5 s, so it pulses once
		// per second until the actions are removed.
		CCActionManager.Instance.AddAction (repeat, _notificationBadgeImage.transform, false);
	}

	private void finishNotificationFlickering() {
		if (CCActionManager.Instance != null && _notificationBadgeImage != null) {
			if (CCActionManager.Instance.NumberOfRunningActionsInTarget (_notificationBadgeImage.transform) > 0) {
				CCActionManager.Instance.RemoveAllActionsFromTarget (_notificationBadgeImage.transform);
			}

			// The scale is reset because removing the actions can stop the pulse partway, for
			// example at 1.1.
			_notificationBadgeImage.transform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// Stopping the pulse on disable means a hidden button leaves no running action on its badge.
	/// </summary>
	void OnDisable() {
		finishNotificationFlickering ();
	}

	public override void sceneLoaded (GameScene gameScene)
	{
		base.sceneLoaded (gameScene);
		// The badge is refreshed only when the base scene handling has left this button active.
		if (gameObject.activeSelf) {
			checkIfShowNotification (null);
		}
	}
}
