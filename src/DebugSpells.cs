/*
 * Holds editable mana values and a serializable list of spell types with levels. OnGUI shows two
 * mana text fields only while the debug menu flag is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebugSpells : SingletonMono<DebugSpells> {
	public int currentMana;
	public int maxMana;

	public List<DebugSpellsInfo> spells;

	void OnGUI(){
		if(GUIDebugMenu.debugTesting) {
			GUILayout.BeginHorizontal();
			GUI.Label(new Rect(0, 330, 20, 20), "Ma:");
			// A failed parse, such as an empty field, writes 0.
			int.TryParse(GUI.TextField(new Rect(41, 330, 40, 20), currentMana.ToString(), 25), out currentMana);
			int.TryParse(GUI.TextField(new Rect(81, 330, 40, 20), maxMana.ToString(), 25), out maxMana);
			GUILayout.EndHorizontal();
		}
	}
}

[System.Serializable]
public class DebugSpellsInfo {
	public TID spellType;
	public int spellLevel;
}
