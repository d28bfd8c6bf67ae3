/*
 * The battle maps saved by the debug map editor (GUIDebugSaveMapWin writes each map as
 * "<name>.json", a game state, into the recently saved folder). readBattleMaps lists the maps of the
 * folders given (the recently saved one when none is given) as bandit maps (NPCModel: Name = file
 * name, TID = "TID_" + upper-cased name, LevelFile = the file); deleteBattleMap removes one.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class SaveLoadBattleMapsHelper
{
	private const string MAPS_EXTENSION = ".json";

	/// <summary>
	/// The folder the debug editor saves maps to.
	/// </summary>
	private static string getRecentlySavedDir()
	{
		return Application.dataPath + "/_maps/recently_saved/";
	}

	//---------------------------------------------------------------------
	public static IList<NPCModel> readBattleMaps()
	{
		return readBattleMaps(new string[] { getRecentlySavedDir() });
	}

	public static IList<NPCModel> readBattleMaps(string[] dirs)
	{
		List<NPCModel> maps = new List<NPCModel>();
		for (int i = 0; dirs != null && i < dirs.Length; i++)
		{
			if (string.IsNullOrEmpty(dirs[i]) || !Directory.Exists(dirs[i]))
			{
				continue;
			}

			string[] files = Directory.GetFiles(dirs[i], "*" + MAPS_EXTENSION);
			System.Array.Sort(files, System.StringComparer.Ordinal);
			for (int j = 0; j < files.Length; j++)
			{
				NPCModel map = new NPCModel();
				map.Name = Path.GetFileNameWithoutExtension(files[j]);
				map.TID = "TID_" + map.Name.ToUpper();
				map.LevelFile = files[j];
				maps.Add(map);
			}
		}
		return maps;
	}

	//---------------------------------------------------------------------
	/// <summary>
	/// Deletes the saved map with that name; false when there was none.
	/// </summary>
	public static bool deleteBattleMap(string mapID)
	{
		string path = Path.Combine(getRecentlySavedDir(), mapID + MAPS_EXTENSION);
		if (!File.Exists(path))
		{
			return false;
		}
		File.Delete(path);
		return true;
	}
}
