/*
 * The developers' on-screen menu (drawn with OnGUI while debugTesting is on): a bar across the top
 * of the screen showing the map being edited, with a menu to save it through GUIDebugSaveMapWin.
 * debugTesting also switches the game to its debug paths (local NPC map files, debug counters).
 */
using UnityEngine;

public class GUIDebugMenu : SingletonMono<GUIDebugMenu>
{
	public static bool debugTesting = false;

	// Screen area of the menu bar (and of the open menu), so map editing ignores clicks on it.
	public static Rect menuBarRectAll = new Rect(0f, 0f, 0f, 0f);

	private const float BAR_HEIGHT = 25f;
	private const float MENU_WIDTH = 160f;
	private const float MENU_HEIGHT = 60f;

	private string mapName = string.Empty;
	private string lastSavedMap = string.Empty;
	private bool mainMenuOpen;

	// Shows the name of the map the save window works on.
	public void updateMapName() {
		GUIDebugSaveMapWin saveWin = findSaveWin();
		if (saveWin != null) {
			mapName = saveWin.mapName;
		}
	}

	public void saveAsDone(string savedMapName) {
		lastSavedMap = savedMapName;
		mapName = savedMapName;
		closeMainMenu();
	}

	public void closeMainMenu() {
		mainMenuOpen = false;
		updateMenuRect();
	}

	private GUIDebugSaveMapWin findSaveWin() {
		return (GUIDebugSaveMapWin)FindObjectOfType(typeof(GUIDebugSaveMapWin));
	}

	private void updateMenuRect() {
		float height = BAR_HEIGHT + (mainMenuOpen ? MENU_HEIGHT : 0f);
		menuBarRectAll = debugTesting ? new Rect(0f, 0f, Screen.width, height) : new Rect(0f, 0f, 0f, 0f);
	}

	void OnGUI() {
		updateMenuRect();
		if (!debugTesting) {
			return;
		}

		GUI.Label(new Rect(MENU_WIDTH, 0f, Screen.width - MENU_WIDTH, BAR_HEIGHT),
			"Map: " + mapName + (lastSavedMap.Length > 0 ? "   (saved: " + lastSavedMap + ")" : string.Empty));
		if (GUI.Button(new Rect(0f, 0f, MENU_WIDTH, BAR_HEIGHT), mainMenuOpen ? "Close menu" : "Menu")) {
			mainMenuOpen = !mainMenuOpen;
		}

		if (mainMenuOpen) {
			if (GUI.Button(new Rect(0f, BAR_HEIGHT, MENU_WIDTH, BAR_HEIGHT), "Save map...")) {
				GUIDebugSaveMapWin saveWin = findSaveWin();
				if (saveWin != null) {
					saveWin.open();
					updateMapName();
				}
			}
		}
	}
}
