/*
 * Sorting values for the big map's sprites and texts, plus sorting-layer names and an order limit.
 * Several entries share a value (9, 10, 502, 503), so they draw at the same level.
 * MovableLODSprite takes the implicit next value, 508.
 */
using UnityEngine;

public static class RenderLayerConstants {
	public enum BigMapOrder{
		Floor=0,
		RingSprite = 1,
		StepsLine = 2,
		MovableRing = 3,
		THDecBack = 4,
		NodeSprite = 5,
		THDecFront = 6,
		ShieldSprite=7,
		FireSprite=8,
		LevelSprite=9,
		OnlineSprite=10,

		QuestBadge = 12,
		
		NodeLeageSprite = 100,
		
		MovableElements = 101,
		
		LevelNum = 502,
		TileNum = 502,
		NodeName = 502,
		NodeHonorTitle = 502,

		NodeSelInfoBg = 503,
		NodeSelInfo = 504,
		ClanFlagBgSprite=9,
		StarSprite=9,
		ClanFlagBannerSprite=10,
		ClanFlagIconSprite=11,
		ClanTagText=502,

		MovableTime = 502,
		MovableName = 503,

		ReadyBtnSprite = 506,
		ReadyBtnText = 507,
		MovableLODSprite
	}
	

	public const string ItemsLayerName = "Items";
	
	public const string ItemsGUILayerName = "ItemsGUI";
	public const string BuildingGround = "BuildingGround";
	
	public const short MAX_SORTING_ORDER = 200;


	public static int extra = 0;
	
}
