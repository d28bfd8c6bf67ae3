/*
 * Looks up NPC rows by fixed names at level 1 for the main player base, the big map tiles, the
 * empty base and the starting tutorial, and exposes their level files. A debug loader replaces the
 * shared row array and fills the name cache with maps read from a folder.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class NPCModel : BaseModel<NPCModel> {
	const string MAIN_PLAYER_NAME   = "main_player";
	const string BIGM_MAP_TILES_NAME   = "bigmaptiles";
	const string EMPTY_BASE_NAME    = "empty";
    const string STARTING_TUTORIAL  = "starting_tutorial";
    public string Name;
	public string TID;
	public string LevelFile;
	public string BaseLevelFile;
	public string Loot;
	public int ExpLevel;

	public static NPCModel getMainPlayerBase() {
		return BaseModel<NPCModel>.FindByName(MAIN_PLAYER_NAME, 1);
	}

	public static string getMainPlayerLevelFile() {
		return getMainPlayerBase().LevelFile;
	}

	public static NPCModel getBigMapTiles() {
		return BaseModel<NPCModel>.FindByName(BIGM_MAP_TILES_NAME, 1);
	}
	
	public static string getBigMapTilesLevelFile() {
		return getBigMapTiles().LevelFile;
	}

	public static NPCModel getEmptyBase() {
		return BaseModel<NPCModel>.FindByName(EMPTY_BASE_NAME, 1);
	}

	public static string getEmptyBaseFile() {
		return getEmptyBase().LevelFile;
	}

    public static NPCModel getStartingTutorial() {
        return BaseModel<NPCModel>.FindByName(STARTING_TUTORIAL, 1);
    }

    public static string getStartingTutorialFile() {
        return getStartingTutorial().LevelFile;
    }

    public static bool isEmptyMapBase(string mapName) {
		// Equals is called on the constant, so a null mapName returns false instead of throwing.
		return EMPTY_BASE_NAME.Equals(mapName);
	}


	/// <summary>
	/// Use only for debugging!!! Do not commit any references to this method!!!
	/// Loads custom battle levels from StreamingAssets/_maps/recently_saved folder.
	/// </summary>
	public static void loadMapsFromRecentFolderDEBUG() {
		// The cache and its Name bucket are created only when there is no cache yet. An existing
		// cache keeps its other entries.
		if(BaseModel<NPCModel>.cacheSeqLevels == null) {
			BaseModel<NPCModel>.cacheSeqLevels = new Dictionary<string, Dictionary<object, NPCModel[]>>(10);
			BaseModel<NPCModel>.cacheSeqLevels.Add("Name", new Dictionary<object, NPCModel[]>(5));
		}

		string recentDir = "Assets/StreamingAssets/_maps/recently_saved/";

		try {
			IList<NPCModel> customMaps = SaveLoadBattleMapsHelper.readBattleMaps(new string[]{recentDir});
			// The whole row array is replaced, so after this call the model's rows are only the
			// maps that were loaded.
			BaseModel<NPCModel>.rowsDoc = new NPCModel[customMaps.Count];
			for(int i = 0; i < customMaps.Count; i++) {
				NPCModel[] grp = {customMaps[i]};
				// Only the first map with a given name goes into the name cache, while every map,
				// duplicates included, still goes into the row array.
				if(!BaseModel<NPCModel>.cacheSeqLevels["Name"].ContainsKey(customMaps[i].Name)) {
					BaseModel<NPCModel>.cacheSeqLevels["Name"].Add(customMaps[i].Name, grp);
				}
				BaseModel<NPCModel>.rowsDoc[i] = customMaps[i];
			}
		} catch(System.Exception e) {
			// Errors are only logged. Any rows assigned before a failure stay in the new array,
			// and the rest of that array is left null.
			UnityEngine.Debug.LogError("Error loading debug maps: " + e);
		}
	}
}
