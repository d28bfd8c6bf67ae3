/*
 * Asks the player to rate the app: the constructor registers a timed callback with the global time
 * planner that shows a yes/no dialog. Either answer stores int.MaxValue under
 * RATE_APP_CURRENT_LATER and double.MaxValue under RATE_APP_NEXT_TIME, in local and server
 * storage; yes also opens the app's market page. increaseTimesShown increments the saved
 * RATE_APP_CURRENT_LATER counter.
 */
using UnityEngine;
using Cocos2D;

public class RateApp {

	public RateApp(float wait) {
		// The dialog appears only when this planner entry fires, not at construction.
		SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow (AdminID.getNextValidID (), 
		                                                                        wait, 
		                                                                        new InvokeTimeFinish (showRateApp),
		                                                                        wait, 
		                                                                        1);
	}

	public void showRateApp() {
		GUIConfirmationDialogInfo guicdi = new GUIConfirmationDialogInfo ();
		guicdi.oneButton = false;
		guicdi.headerText = TID.TID_RATE_US_DIALOG_HEADER;
		guicdi.mainText = TID.TID_RATE_US_DIALOG;
		guicdi.acceptMethod = rateApp;
		guicdi.cancelMethod = notRateApp;
		guicdi.buttonAcceptText = TID.TID_TEXT_YES;
		guicdi.buttonCancelText = TID.TID_TEXT_NO_WILL_NOT;
		guicdi.isRateUs = true;
		guicdi.bgClickable = false;
		SingletonMono<BothGUIManager>.Instance.showConfirmationDialog (guicdi);
	}

	public static void rateApp() {
		Singleton<SaveSys>.Instance.setString ("RATE_APP_CURRENT_LATER", int.MaxValue.ToString (), 
		                                               SaveSys.Mode.LocalAndServer);
		Singleton<SaveSys>.Instance.setString ("RATE_APP_NEXT_TIME", double.MaxValue.ToString (), 
		                                               SaveSys.Mode.LocalAndServer);
		Application.OpenURL ("market://details?id=com.example.strategygame");
	}

	public static int increaseTimesShown() {
		string currentLaterAsString = Singleton<SaveSys>.Instance.getString ("RATE_APP_CURRENT_LATER", string.Empty, 
		                                                                    SaveSys.Mode.Local);
		int currentLater = 0;
		// A missing or empty value counts as 0, so the first call returns 1; a non-numeric value
		// makes int.Parse throw FormatException.
		if (!string.IsNullOrEmpty (currentLaterAsString))
			currentLater = int.Parse (currentLaterAsString.Trim ());
		// Read from local storage only but written to local and server.
		currentLater++;
		Singleton<SaveSys>.Instance.setString ("RATE_APP_CURRENT_LATER", currentLater.ToString (), 
		                                               SaveSys.Mode.LocalAndServer);
		return currentLater;
	}

	public static void notRateApp() {
		Singleton<SaveSys>.Instance.setString ("RATE_APP_CURRENT_LATER", int.MaxValue.ToString (), 
		                                               SaveSys.Mode.LocalAndServer);
		Singleton<SaveSys>.Instance.setString ("RATE_APP_NEXT_TIME", double.MaxValue.ToString (), 
		                                               SaveSys.Mode.LocalAndServer);
	}

}
