/*
 * One row of a LeaderBoard: a player (top players) or a clan (top clans; crows then holds the clan's crowns).
 * An entry with no playerId / clanId is an empty row.
 */
namespace Prot2D.LeaderBoard
{
	public class LBEntry
	{
		public string playerId = string.Empty;
		public string name = string.Empty;
		public int crows;
		public int level;
		public TID leagueTID;
		public int leagueLevel;
		public int honor;
		public Point cell;

		public string clanId = string.Empty;
		public string clanName = string.Empty;
		public string clanTag = string.Empty;
		public string clanRole = string.Empty;
		public int clanMembers;
		public int clanHonor;
		public int clanIconSymbol;
		public int clanIconSymbolColor;
		public int clanBannerColor;
		public int clanCountry;
		public string clanDescription = string.Empty;
		public int clanCrownRequired;
	}
}
