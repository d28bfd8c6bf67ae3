/*
 * Holds a clan's summary and, on the client, its member roster. It is built either from a server
 * JSON node or as a copy of another ClanInfo. The JSON constructor reads each field from a short
 * key and reads the roster from the "roster" array. The copy constructor duplicates every field
 * and builds new member objects. Static helpers convert between EClanType and localized display
 * text, and canPromote checks a role's member limit against the loaded roster.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

[Serializable]
public class ClanInfo
{
	/// <summary>
	/// Size is a trailing member with no display text, so EClanTypeToString returns an empty string
	/// for it.
	/// </summary>
	public enum EClanType
	{
		AnyoneCanJoin,
		Closed,
		Size
	}
	
	[Serializable]
	public class ClanMemberInfo
	{
		public string id;
		public string name;
		public int crowns;
		public TID league;
		public int honor;
		public int level;
		public int role;
		public double onlineCompletionTime;//Match time completion, not the last time had being online
		public int troopSentHousingSpace;
		public int troopReceivedHousingSpace;
	}
	
	public string name = string.Empty;
	public string tag = string.Empty;
	public string description = string.Empty;
	public int reqCrowns;
	public int country;
	public int iconBannerColor;
	public int iconSymbol;
	public int iconSymbolColor;
	public int crowns;
	public int honor;
	public int numMembers;
	public string id = string.Empty;
	public EClanType type;
	public int seasonalDonation;
	public double leaderOnlineTime;// last time the leader went online
	
	/*ONLY USEFUL FOR CLIENT SIDE*/
	public List<ClanMemberInfo> members = null;

	public ClanInfo()
	{
	}

	/// <summary>
	/// Copies field by field. members is always a new list, empty when the source has none, and
	/// each entry is a new ClanMemberInfo, so editing a copied member leaves the source's member
	/// untouched.
	/// </summary>
	public ClanInfo(ClanInfo clanInfo)
	{
		this.name = clanInfo.name;
		this.tag = clanInfo.tag;
		this.description = clanInfo.description;
		this.reqCrowns = clanInfo.reqCrowns;
		this.country = clanInfo.country;
		this.iconBannerColor = clanInfo.iconBannerColor;
		this.iconSymbol = clanInfo.iconSymbol;
		this.iconSymbolColor = clanInfo.iconSymbolColor;
		this.crowns = clanInfo.crowns;
		this.honor = clanInfo.honor;
		this.numMembers = clanInfo.numMembers;
		this.id = clanInfo.id;
		this.type = clanInfo.type;
		this.seasonalDonation = clanInfo.seasonalDonation;
		this.leaderOnlineTime = clanInfo.leaderOnlineTime;
		members = new List<ClanMemberInfo>();
		
		if(clanInfo.members != null)
		{
			for(int i=0; i<clanInfo.members.Count;i++)
			{
				ClanMemberInfo memberInfo = new ClanMemberInfo();
				memberInfo.id = clanInfo.members[i].id;
				memberInfo.name = clanInfo.members[i].name;
				memberInfo.crowns = clanInfo.members[i].crowns;
				memberInfo.league = clanInfo.members[i].league;
				memberInfo.honor = clanInfo.members[i].honor;
				memberInfo.level = clanInfo.members[i].level;
				memberInfo.role = clanInfo.members[i].role;

				memberInfo.troopSentHousingSpace = clanInfo.members[i].troopSentHousingSpace;
				memberInfo.troopReceivedHousingSpace = clanInfo.members[i].troopReceivedHousingSpace;

				memberInfo.onlineCompletionTime = clanInfo.members[i].onlineCompletionTime;

				members.Add(memberInfo);
			}
		}
	}
	
	/// <summary>
	/// The type integer is cast directly, so 0 gives AnyoneCanJoin and 1 gives Closed. members is
	/// always created here, and roster entries are appended in array order.
	/// </summary>
	public ClanInfo(JSONNode node)
	{
		this.name = node["cn"];
		this.tag = node["ct"];
		this.description = node["cd"];
		this.reqCrowns = node["crr"].AsInt;
		this.country = node["c"].AsInt;
		this.iconBannerColor = node["cbc"].AsInt;
		this.iconSymbol = node["cic"].AsInt;
		this.iconSymbolColor = node["cicc"].AsInt;
		this.crowns = node["ccr"].AsInt;
		this.honor = node["ch"].AsInt;
		this.numMembers = node["m"].AsInt;
		this.id = node["ci"];
		this.type = (EClanType)node["t"].AsInt;
		this.seasonalDonation = node["sd"].AsInt;
		this.leaderOnlineTime = node["lot"].AsDouble;
		
		members = new List<ClanMemberInfo>();
		ClanMemberInfo memberInfo;
		foreach(JSONNode memberNode in node["roster"].AsArray)
		{
			memberInfo = new ClanMemberInfo();
			memberInfo.id = memberNode["pid"];
			memberInfo.name = memberNode["pn"];
			memberInfo.league = (TID)memberNode["league"].AsInt;
			memberInfo.crowns = memberNode["cr"].AsInt;
			memberInfo.honor = memberNode["h"].AsInt;
			memberInfo.level = memberNode["l"].AsInt;
			memberInfo.role = memberNode["cro"].AsInt;

			memberInfo.troopSentHousingSpace = memberNode["dhs"].AsInt;
			memberInfo.troopReceivedHousingSpace = memberNode["rhs"].AsInt;

			memberInfo.onlineCompletionTime = memberNode["oct"].AsDouble;

			members.Add(memberInfo);
		}
	}

	/// <summary>
	/// Compares the input with the localized text of each type. The join-request text and any
	/// string that matches none of them both map to AnyoneCanJoin, so only the exact Closed text
	/// yields Closed.
	/// </summary>
	public static EClanType EStringToClanType(String clanType)
	{
		if(clanType == TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_CLAN_TYPE_ANYONE_CAN_JOIN))
			return EClanType.AnyoneCanJoin;
		else if(clanType == TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_CLAN_TYPE_CLOSED))
			return EClanType.Closed;
		else if(clanType == TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_CLAN_TYPE_JOIN_REQUEST))
			return EClanType.AnyoneCanJoin;
		else
			return EClanType.AnyoneCanJoin;	
	}
	
	public static String EClanTypeToString(EClanType clanType)
	{
		switch (clanType)
		{
			case ClanInfo.EClanType.AnyoneCanJoin: return TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_CLAN_TYPE_ANYONE_CAN_JOIN);
			case ClanInfo.EClanType.Closed: return TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_CLAN_TYPE_CLOSED);
			default: return string.Empty;
		}
	}

	/// <summary>
	/// Counts roster members whose role equals promoteTo and allows promotion only while that count
	/// is below the role's MaxLimit. With MaxLimit 2, one member already in the role gives 1 &lt;
	/// 2, true, and two members give false. This needs members filled by one of the non-default
	/// constructors.
	/// </summary>
	public bool canPromote(int promoteTo)
	{
		int maxNumElemInRole = ClanRoleModel.getRoleByID(promoteTo).MaxLimit;
		int currentNumElemInRoll = 0;
		for(int i = 0; i < members.Count; ++i)
		{
			if(members[i].role == promoteTo)
				currentNumElemInRoll += 1;
		}

		return currentNumElemInRoll < maxNumElemInRole;
	}
}
