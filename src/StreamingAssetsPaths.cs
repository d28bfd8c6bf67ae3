/*
 * Holds const path strings for StreamingAssets files and folders. Entries that begin with
 * Assets/StreamingAssets/ are project-relative, and most others begin with a slash.
 * GamestatesFolderPath and ConfigFilePath have no leading slash, so callers joining entries to a
 * base folder must handle the separator differently per entry.
 */
using UnityEngine;

public static class StreamingAssetsPaths
{
	public const string ReplayFolderPathWithAssets					= "Assets/StreamingAssets/replays/";
	public const string BaseFolderPathWithAssets					= "Assets/StreamingAssets/level/base/";
	public const string RecentLevelFolderPathWithAssets             = "Assets/StreamingAssets/_maps/recently_saved/";
	public const string BigMapsFolderPath							= "/level/bigmap/";
	public const string LevelFolderPath								= "/level/";
	public const string GamestatesFolderPath						= "level/gamestates/";
	public const string GamestatesFolderPathWithAssets				= "Assets/StreamingAssets/level/gamestates/";
	public const string ConfigFilePath								= "config.txt";
	public const string ReplaysFolderPath							= "/replays/";
	
	public const string DefaultMapFolderPath						= "/level/defaultMap/";
	public const string BigMapGraphNodesWindInfoFolderPath			= "/BigMapGraphNodesWindInfo/";
	public const string EventLogFilePath							= "Assets/StreamingAssets/event_log/log.csv";
	public const string PlayersFolderPath							= "/Players/";
	public const string BattleMapsFilename							= "/Levels/BattleMaps/battle_maps.json";
}
