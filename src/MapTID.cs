/*
 * Kinds of map a chat message's player was on (ChatMessageInfo.PlayerDataInfo.typeMap). A player's own village
 * is a multiplayer node of the big map; a message that names no map is taken as sent from home.
 */
public static class MapTID
{
	public const TID TID_MAP_HOME = TID.TID_BIG_MAP_NODE_PVP;
}
