// Stand-in for the game server's storage: what the server holds about players, clans, tournaments, showdowns and
// battles, kept in memory only. Plain data (public fields, ids instead of references), so that a command can be undone
// by restoring a copy (Server runs every command all or nothing).
using System;
using System.Collections.Generic;

namespace GameServer
{
    internal class World
    {
        public Dictionary<string, Player> Players = new Dictionary<string, Player>();
        public Dictionary<string, string> Social = new Dictionary<string, string>();     // "platform:socialId" -> uid
        public Dictionary<string, Clan> Clans = new Dictionary<string, Clan>();
        public Dictionary<int, Tournament> Tournaments = new Dictionary<int, Tournament>();
        public Dictionary<int, Showdown> Showdowns = new Dictionary<int, Showdown>();
        public List<Battle> Battles = new List<Battle>();
        public List<string> Reports = new List<string>();
        public long NextUid = 1000001;
        public int NextClanId = 1, NextTournamentId = 1, NextShowdownId = 1;

        public Player Find(string uid)
        {
            Player p;
            return uid != null && Players.TryGetValue(uid, out p) ? p : null;
        }

        // Players ordered by crowns (then by id): the ranking of every board
        public List<Player> Ranked()
        {
            List<Player> list = new List<Player>(Players.Values);
            list.Sort((a, b) => a.Crowns != b.Crowns ? b.Crowns.CompareTo(a.Crowns) : string.CompareOrdinal(a.Uid, b.Uid));
            return list;
        }

        public int RankOf(string uid)
        {
            List<Player> list = Ranked();
            for (int i = 0; i < list.Count; i++)
                if (list[i].Uid == uid)
                    return i + 1;
            return 0;
        }
    }

    internal class Player
    {
        public string Uid, Token, Name = "";
        public int Level = 1, Crowns, Honor, HonorCollected, AttackPoints, League, LeagueLevel = 1;
        public string Bracket = "", ClanId = "";
        public long Created, LastSeen, OnlineUntil, UnderAttackUntil, LastPlayTime;
        public int MapX, MapY;
        public bool MovesOn = true;
        public Dictionary<string, string> Save = new Dictionary<string, string>();

        // Energy: capacity, seconds per unit, and when it is full again
        public int EnergyCap, EnergySec;
        public long EnergyFullCt;

        public long ShieldCt;
        public int ShieldsRemoved, Builders, Scouts, ChestsBought;
        public int NextId = 1000;
        public Dictionary<int, Entity> Entities = new Dictionary<int, Entity>();
        public Dictionary<int, List<Batch>> Barracks = new Dictionary<int, List<Batch>>();
        public Dictionary<int, long> BarrackStarted = new Dictionary<int, long>();
        public Dictionary<string, int> Army = new Dictionary<string, int>();             // "tid:level" -> count
        public Dictionary<int, Batch> Mana = new Dictionary<int, Batch>();               // spell house -> units queued
        public Dictionary<int, Batch> Labs = new Dictionary<int, Batch>();               // lab -> research (T, L = target level)
        public Dictionary<int, int> Researched = new Dictionary<int, int>();             // tid -> level
        public Dictionary<int, int> DefenseArmy = new Dictionary<int, int>();            // army camp -> unit tid
        public List<int> Spells = new List<int>(), Heroes = new List<int>();
        public HashSet<int> SpellsSeen = new HashSet<int>();                             // spells equipped or taken out here
        public Dictionary<int, int> Cards = new Dictionary<int, int>();                  // card tid -> change of the count
        public Dictionary<int, long> Bought = new Dictionary<int, long>();               // resource tid -> amount bought/added
        public string ChestsQuality = "", BanditCampaign = "";
        public List<string> Offers = new List<string>();
        public bool TutorialDone;
        public string Village = "";                                                      // the game state the village started from
        public HashSet<string> Achievements = new HashSet<string>();
        public Dictionary<string, long> DailyClaims = new Dictionary<string, long>();    // name -> day number of the claim
        public Dictionary<string, int> Replays = new Dictionary<string, int>();          // replay id -> state
        public Dictionary<int, string> Quests = new Dictionary<int, string>();           // daily quest slot -> register JSON
        public long QuestSkipCt;                                                         // next daily quest skip allowed

        public int EnergyAt(long now)
        {
            if (EnergySec <= 0 || EnergyFullCt <= now)
                return EnergyCap;
            int missing = (int)((EnergyFullCt - now + EnergySec - 1) / EnergySec);
            return Math.Max(0, EnergyCap - missing);
        }

        // Finishes what the clock has finished: constructions, upgrades and clearings with a known complete time
        public void Tick(long now)
        {
            List<int> cleared = new List<int>();
            foreach (Entity e in Entities.Values)
            {
                if (!e.Busy || e.Ct <= 0 || e.Ct > now)
                    continue;
                if (e.Kind == "e")
                    cleared.Add(e.Id);
                else
                    e.Finish();
            }
            foreach (int id in cleared)
                Entities.Remove(id);
            foreach (Batch lab in Labs.Values)
                if (lab.Ct > 0 && lab.Ct <= now && !lab.Done)
                {
                    Researched[lab.T] = lab.L;
                    lab.Done = true;
                }
        }
    }

    // A building ("b"), trap ("t") or obstacle ("e") of a player's village
    internal class Entity
    {
        public int Id, Tid, Level, X, Y;
        public string Kind;
        public bool Busy;     // being built, upgraded or cleared
        public long Ct;       // when that ends (0 = not known)

        public void Finish()
        {
            if (Busy && Level >= 0)
                Level++;
            Busy = false;
            Ct = 0;
        }
    }

    // A queue entry: units of a kind (T, C = count, Sec = seconds per unit when known), or a research (T, L, Ct)
    internal class Batch
    {
        public int T, C, L, Sec, Type;
        public long Ct;
        public bool Done;
    }

    internal class Clan
    {
        public string Id, Name = "", Tag = "", Desc = "";
        public int Country, ReqCrowns, Banner, Symbol, SymbolColor, Type;
        public long Created;
        public List<Member> Members = new List<Member>();

        public Member Find(string uid)
        {
            return Members.Find(m => m.Uid == uid);
        }
    }

    internal class Member
    {
        public string Uid;
        public int Role;
        public long Joined;
    }

    internal class Tournament
    {
        public int Id, League, LeagueLevel;
        public long Created, Ct;
        public List<Entry> Players = new List<Entry>();
    }

    internal class Showdown
    {
        public int Id, MaxPlayers;
        public string Bracket = "";
        public long Created, Started, Ct;
        public List<Entry> Players = new List<Entry>();
    }

    internal class Entry
    {
        public string Uid;
        public int Score;
        public long Joined;
    }

    internal class Battle
    {
        public string Id, Attacker, AttackerName, Defender, DefenderName;
        public int AttackerLevel, DefenderLevel, Stars, Destroyed, ShowdownId;
        public long Ct;
    }
}
