/// <summary>
/// Holds the recently-saved maps folder path in two forms, one prefixed with Assets and one
/// without.
/// </summary>
public static class OthersPaths 
{
	public const string RecentLevelFolderPathWithAssets = "Assets/_maps/recently_saved/";
	public const string RecentLevelFolderPathWidhoutAssets = "/_maps/recently_saved/";
}
