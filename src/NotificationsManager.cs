/*
 * The player's choice of receiving the game's notifications (the settings' notification button).
 * The choice is kept in PlayerPrefs, so it lasts between sessions; notifications are on until the
 * player turns them off. No notification is scheduled on this machine: there is no device to show
 * them.
 */
using UnityEngine;

public static class NotificationsManager
{
	private const string PREFS_KEY = "NOTIFICATION_ENABLED";

	public static bool NOTIFICATION_ENABLED
	{
		get { return PlayerPrefs.GetInt(PREFS_KEY, 1) == 1; }
	}

	public static void setNotificationEnable()
	{
		PlayerPrefs.SetInt(PREFS_KEY, 1);
		PlayerPrefs.Save();
	}

	public static void setNotificationDisable()
	{
		PlayerPrefs.SetInt(PREFS_KEY, 0);
		PlayerPrefs.Save();
	}
}
