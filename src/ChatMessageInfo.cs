/*
 * One chat message as the chat views show it (GUIChatFullMessage, GUIChatSimpleMessage, GUIChatBubble), read
 * from the JSON that GUIChat builds and the server relays:
 *   {type, time, playerID, playerName, payload{text | textTID, player{...}, enemy{...}, enemyName, time, clanRole,
 *    donation[{t,n,l}], replayID, replayExpireTime, s, d, PCrownsDif, ECrownsDif}}
 * payload.player / payload.enemy hold {playerName, playerLevel, clanID, clanTag, clanIcon, clanIconColor,
 * clanBannerColor, league, leaguelevel, chatMapType}. GUIChat escapes backslashes and quotes of a typed text
 * before sending it; plainText is the text with that escaping undone.
 */
using System.Collections.Generic;
using SimpleJSON;

public class ChatMessageInfo
{
	// What a special message carries besides its text
	public class PayLoadInfo
	{
		public TID textTID;
		public double time;
		public int stars;
		public int battlePercentage;
		public string enemyName;
		public int enemyCrownDiference;
		public int playerCrownDiference;
		public string replayID;
		public double replayExpireTime;
		public int roleId;
	}

	// The player (payload.player) or the enemy (payload.enemy) a message shows
	public class PlayerDataInfo
	{
		public string name;
		public int level;
		public string clanId;
		public string clanTag;
		public int clanIcon;
		public int clanColor;
		public int clanBannerColor;
		public TID leagueTID;
		public int leagueLevel;
		public TID typeMap;
	}

	// The units of a donation message
	public class DonationDataInfo
	{
		public List<ChatMessageInfoDonationDataInfo> donationUnits = new List<ChatMessageInfoDonationDataInfo>();
	}

	public TID type;
	public double timeMsg;
	public string playerId;
	public string playerName;
	public string plainText;

	public PayLoadInfo payLoad;
	public PlayerDataInfo playerData;
	public PlayerDataInfo enemyData;
	public DonationDataInfo donationData;

	public ChatMessageInfo(JSONNode node)
	{
		type = (TID)node["type"].AsInt;
		timeMsg = node["time"].AsDouble;
		playerId = node["playerID"].Value;
		playerName = node["playerName"].Value;

		JSONNode payload = node["payload"];
		plainText = unescape(payload["text"].Value);

		payLoad = new PayLoadInfo();
		payLoad.textTID = (TID)payload["textTID"].AsInt;
		payLoad.time = payload["time"].AsDouble;
		payLoad.stars = payload["s"].AsInt;
		payLoad.battlePercentage = payload["d"].AsInt;
		payLoad.enemyName = payload["enemyName"].Value;
		payLoad.playerCrownDiference = payload["PCrownsDif"].AsInt;
		payLoad.enemyCrownDiference = payload["ECrownsDif"].AsInt;
		payLoad.replayID = payload["replayID"].Value;
		payLoad.replayExpireTime = payload["replayExpireTime"].AsDouble;
		payLoad.roleId = payload["clanRole"].AsInt;

		playerData = readPlayerData(payload["player"]);
		if (string.IsNullOrEmpty(playerData.name))
		{
			playerData.name = playerName;
		}
		enemyData = readPlayerData(payload["enemy"]);

		donationData = new DonationDataInfo();
		JSONArray units = payload["donation"].AsArray;
		if (units != null)
		{
			for (int i = 0; i < units.Count; i++)
			{
				ChatMessageInfoDonationDataInfo unit = new ChatMessageInfoDonationDataInfo();
				unit.unit = (TID)units[i]["t"].AsInt;
				unit.amount = units[i]["n"].AsInt;
				unit.level = units[i]["l"].AsInt;
				donationData.donationUnits.Add(unit);
			}
		}
	}

	public bool hasClan()
	{
		return !string.IsNullOrEmpty(getClanId());
	}

	// The clan of the player who wrote the message ("" when none)
	public string getClanId()
	{
		return playerData.clanId;
	}

	//---------------------------------------------------------------------------------------------

	private static PlayerDataInfo readPlayerData(JSONNode node)
	{
		PlayerDataInfo data = new PlayerDataInfo();
		data.name = node["playerName"].Value;
		data.level = node["playerLevel"].AsInt;
		data.clanId = node["clanID"].Value;
		data.clanTag = node["clanTag"].Value;
		data.clanIcon = node["clanIcon"].AsInt;
		data.clanColor = node["clanIconColor"].AsInt;
		data.clanBannerColor = node["clanBannerColor"].AsInt;
		data.leagueTID = (TID)node["league"].AsInt;
		data.leagueLevel = node["leaguelevel"].AsInt;
		string map = node["chatMapType"].Value;
		int mapTid;
		data.typeMap = int.TryParse(map, out mapTid) && mapTid != 0 ? (TID)mapTid : MapTID.TID_MAP_HOME;
		return data;
	}

	// Undoes GUIChat.sendMsg's escaping of backslashes and quotes
	private static string unescape(string text)
	{
		if (string.IsNullOrEmpty(text) || text.IndexOf('\\') < 0)
		{
			return text;
		}

		System.Text.StringBuilder sb = new System.Text.StringBuilder(text.Length);
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (c == '\\' && i + 1 < text.Length && (text[i + 1] == '\\' || text[i + 1] == '"'))
			{
				sb.Append(text[i + 1]);
				i++;
			}
			else
			{
				sb.Append(c);
			}
		}
		return sb.ToString();
	}
}
