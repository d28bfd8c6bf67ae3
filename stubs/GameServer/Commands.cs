// Stand-in for the game server's command handlers: POST /cmd/<CMD name> with {"a":[args]} (wire format at the top of
// src/Prot2D/Game/Client.cs). Each handler checks its arguments (400), applies them to what the server holds about the
// player and answers the fields that the game reads; a command the held state does not allow answers 412 with the
// text to show. The server knows only what it was sent: an id it has never seen is taken in when the arguments say
// what it is. Times are unix seconds. Arguments of commands that no game code sends yet (marked * below) are chosen
// here:
//   *BuyBuilding/*BuyTrap (tid, x, y, buildSec[, defenseUnitTid])   *UpgradeBuilding/*UpgradeTrap (id, tid, newLevel, sec[, unitTid])
//   *CancelConstruction/*CancelTrap (id[, tid, level]), *FinishNowBuilding/*FinishNowTrap (id[, tid, level reached])
//   *SellBuilding (id), *UnlockBuilding (id[, tid]), *BoostBuilding (id)
//   *ClearObstacle (id, tid, sec), *CancelClearing (id[, tid]), *FinishNowClearing (id)
//   *TrainMana (spellHouseId, count[, secPerUnit]), *CancelManaProduction (id, count)
//   *UpgradeUnit/*UpgradeSpell (labId, tid, newLevel, sec), *FinishNowUpgradeUnit/*FinishNowUpgradeSpell (labId)
//   *EquipSpell/*UnEquipSpell (spellTid), *BuyShield (sec), *RemoveShield ()
//   TrainUnit takes an optional 4th argument, the seconds per unit; CollectResources an optional 3rd, the amount taken
//   out of the collector (the answer's volume left is taken - received).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    internal class CmdError : Exception
    {
        public readonly int Status, Code;

        public CmdError(int status, string message, int code = 0) : base(message)
        {
            Status = status;
            Code = code;
        }
    }

    // One command being run: the caller, its arguments, and what to do once it has succeeded
    sealed class Ctx
    {
        public Server S;
        public World W;
        public Player P;
        public string[] A;
        public long Now;
        public List<Action> After = new List<Action>();

        public string Str(int i)
        {
            if (i >= A.Length || A[i] == null)
                throw new CmdError(400, "argument " + i + " missing");
            return A[i];
        }

        public double Num(int i)
        {
            double v;
            if (!double.TryParse(Str(i), NumberStyles.Float, CultureInfo.InvariantCulture, out v))
                throw new CmdError(400, "argument " + i + " is not a number: " + A[i]);
            return v;
        }

        public int Int(int i) { return (int)Math.Floor(Num(i)); }

        public int Int(int i, int def) { return i < A.Length && A[i] != "" ? Int(i) : def; }

        public JsonNode Json(int i)
        {
            try
            {
                JsonNode n = JsonNode.Parse(Str(i));
                if (n != null)
                    return n;
            }
            catch (JsonException) { }
            throw new CmdError(400, "argument " + i + " is not JSON");
        }
    }

    static class Commands
    {
        // Texts (TID ints) that the game's "server mismatch" dialog shows
        const int MISMATCH = 130873, ERR_FUNDS = 130874, ERR_COLLECTOR = 130876, ERR_CLAIMED = 130877,
            ERR_RESEARCHING = 130084, ERR_TAG = 130488, ERR_CROWNS = 130531, ERR_LEAVE_FIRST = 130523,
            ERR_LEADER_LEAVE = 130547, ERR_CLAN_FULL = 130577, ERR_CLAN = 130721, ERR_CLAN_CLOSED = 130826,
            ERR_SHOWDOWN_STARTED = 130934;
        const int ARMY_CAMP = 10019, MAGIC_DUST = 390001, GEMS = 60000, GOLD = 60001, STONES = 60006, PVP_NODE = 70000;
        const int LEADER = 4, OFFICER = 3;

        public static readonly Dictionary<string, Func<Ctx, JsonNode>> All = new Dictionary<string, Func<Ctx, JsonNode>>
        {
            // Buildings, traps, obstacles
            ["BuyBuilding"] = c => Buy(c, "b"),
            ["BuyTrap"] = c => Buy(c, "t"),
            ["UpgradeBuilding"] = c => Upgrade(c, "b"),
            ["UpgradeTrap"] = c => Upgrade(c, "t"),
            ["MoveBuilding"] = c => Move(c, "b"),
            ["CMD_NEW_BUILDING"] = c => Move(c, "b"),
            ["MoveTrap"] = c => Move(c, "t"),
            ["CMD_NEW_TRAP"] = c => Move(c, "t"),
            ["CancelConstruction"] = c => Cancel(c, "b"),
            ["CancelTrap"] = c => Cancel(c, "t"),
            ["FinishNowBuilding"] = c => FinishNow(c, "b"),
            ["FinishNowTrap"] = c => FinishNow(c, "t"),
            ["UpgradeMultipleBuildings"] = UpgradeMultiple,
            ["SellBuilding"] = c => { Held(c, "b", c.Int(0)); c.P.Entities.Remove(c.Int(0)); return Empty(); },
            ["UnlockBuilding"] = c => { Known(c, "b", c.Int(0), c.Int(1, 0), -1, false); return Empty(); },
            ["BoostBuilding"] = c => { Held(c, "b", c.Int(0)); return Empty(); },
            ["ClearObstacle"] = ClearObstacle,
            ["CancelClearing"] = CancelClearing,
            ["FinishNowClearing"] = c => { c.P.Entities.Remove(c.Int(0)); return Empty(); },
            ["CollectResources"] = CollectResources,
            ["CollectCaravan"] = c => Empty(),
            ["FreeWorker"] = c => Empty(),
            ["BuyBuilder"] = c => { c.P.Builders++; return Empty(); },
            ["FinishNowMoveBaseColdDownTime"] = c => Empty(),

            // Production and research
            ["TrainUnit"] = TrainUnit,
            ["CancelUnitProduction"] = CancelUnitProduction,
            ["FinishNowTrainUnit"] = FinishNowTrainUnit,
            ["TrainMana"] = TrainMana,
            ["CancelManaProduction"] = CancelManaProduction,
            ["FinishNowTrainMana"] = c => { c.P.Mana.Remove(c.Int(0)); return Empty(); },
            ["Research"] = c => { StartResearch(c, 0); return Empty(); },
            ["UpgradeUnit"] = c => StartResearch(c, c.Int(3)),
            ["UpgradeSpell"] = c => StartResearch(c, c.Int(3)),
            ["FinishNowResearch"] = FinishNowResearch,
            ["FinishNowUpgradeUnit"] = FinishNowUpgrade,
            ["FinishNowUpgradeSpell"] = FinishNowUpgrade,
            ["ChangeDefenseArmyTid"] = c => { c.P.DefenseArmy[c.Int(0)] = c.Int(1); return Empty(); },
            ["RemoveUnit"] = RemoveUnit,
            ["KickOutSupportUnits"] = c => { if (!(c.Json(0) is JsonArray)) throw Bad("a list expected"); return Empty(); },
            ["EquipSpell"] = c => { c.P.Spells.Add(c.Int(0)); c.P.SpellsSeen.Add(c.Int(0)); return SpellsJson(c.P); },
            ["UnEquipSpell"] = UnEquipSpell,
            ["SetHero"] = SetHero,

            // Resources, shop, cards, energy
            ["BuyResources"] = BuyResources,
            ["AddResource"] = AddResource,
            ["CollectHonor"] = CollectHonor,
            ["BuyShield"] = c => { c.P.ShieldCt = Math.Max(c.Now, c.P.ShieldCt) + Positive(c, 0); return Shield(c.P); },
            ["RemoveShield"] = c => { c.P.ShieldCt = 0; c.P.ShieldsRemoved++; return Shield(c.P); },
            ["BuyMagicDust"] = c => { AddCard(c.P, MAGIC_DUST, Positive(c, 0)); return Empty(); },
            ["BuyChest"] = c => { c.Int(0); c.Str(1); c.P.ChestsBought++; return Empty(); },                     // (gems, chest type)
            ["BuyChestMagicDust"] = c => { AddCard(c.P, MAGIC_DUST, -c.Int(0)); c.Str(1); c.P.ChestsBought++; return Empty(); },
            ["AddCards"] = c => Cards(c, 1),
            ["RemoveCards"] = c => Cards(c, -1),
            ["ChestsQuality"] = c => { c.P.ChestsQuality = c.Json(0).ToJsonString(); return Empty(); },
            ["OfferEvent"] = c => { c.P.Offers.Add(c.Str(0)); return Empty(); },
            ["DeductEnergy"] = DeductEnergy,
            ["FinishNowEnergy"] = c => { c.Int(0); c.P.EnergyFullCt = c.Now; return Empty(); },
            ["RefillEnergy"] = c => { c.P.EnergyFullCt = c.Now; return Empty(); },

            // Battle, replays, progress
            ["EndBattle"] = EndBattle,
            ["StartScout"] = StartScout,
            ["SetReplaysState"] = SetReplaysState,
            ["BanditCampaign"] = c => { c.P.BanditCampaign = c.Json(0).ToJsonString(); return Empty(); },
            ["FinishTutorial"] = FinishTutorial,
            ["ClaimAchievement"] = ClaimAchievement,
            ["ClaimDailyAchievement"] = ClaimDailyAchievement,
            ["ReportBadBehaviour"] = c => { c.W.Reports.Add(c.Json(0).ToJsonString()); return Empty(); },
            ["GetAttackGameState"] = GetAttackGameState,

            // Daily quests: the register sent is kept per slot
            ["DailyQuestUpdate"] = c => { KeepQuest(c, 1); return Empty(); },
            ["DailyQuestClaim"] = DailyQuestClaim,
            ["DailyQuestSkip"] = DailyQuestSkip,
            ["DailyQuestReward"] = c => { AddBought(c.P, GEMS, Positive(c, 0)); Positive(c, 1); return Empty(); },

            // Clans
            ["RequestClanInfo"] = c => { Clan k = ClanOf(c.W, c.Str(0)); return k == null ? Empty() : new JsonObject { ["c"] = ClanJson(c.W, k) }; },
            ["CheckTagAvailable"] = c => new JsonObject { ["status"] = TagFree(c.W, c.Str(0)) ? 1 : -1 },
            ["CreateClan"] = CreateClan,
            ["JoinClan"] = JoinClan,
            ["LeaveClan"] = LeaveClan,
            ["ChangeClanRole"] = ChangeClanRole,
            ["ChangeClanInfo"] = ChangeClanInfo,
            ["RequestSuggestedClanList"] = SuggestedClans,
            ["SearchForAlliance"] = SearchClans,

            // Tournaments, showdowns, boards
            ["TournamentJoin"] = TournamentJoin,
            ["ShowdownJoin"] = ShowdownJoin,
            ["ShowdownLeave"] = ShowdownLeave,
            ["TournamentLeaderboard"] = c => { Tournament t; return c.W.Tournaments.TryGetValue(c.Int(0), out t) ? TournamentJson(c, t) : Empty(); },
            ["ShowdownLeaderboard"] = c => { Showdown s; return c.W.Showdowns.TryGetValue(c.Int(0), out s) ? ShowdownJson(c, s) : Empty(); },
            ["ShowdownBattleLeaderboard"] = ShowdownBattles,
        };

        // Names the game has but never sends here: game states are read from files, socket events go over the socket
        public static readonly HashSet<string> NotHere = new HashSet<string>
        {
            "GetPlayerGameState", "GetReplay", "NodeUpdate", "PlayTime", "DebugCreateMove"
        };

        static CmdError Bad(string message) { return new CmdError(400, message); }

        static CmdError Fail(string message, int code) { return new CmdError(412, message, code); }

        static JsonObject Empty() { return new JsonObject(); }

        static int Positive(Ctx c, int i)
        {
            int v = c.Int(i);
            if (v <= 0)
                throw Bad("argument " + i + " must be positive");
            return v;
        }

        // A number or a string holding one (the game writes most numbers as strings)
        public static int JInt(JsonNode n)
        {
            double d;
            return double.TryParse(JStr(n), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (int)Math.Floor(d) : 0;
        }

        public static string JStr(JsonNode n)
        {
            if (n == null)
                return "";
            return n.GetValueKind() == JsonValueKind.String ? n.GetValue<string>() : n.ToJsonString();
        }

        //---------------------------------------------------------------------------------------------
        // Buildings, traps, obstacles

        static int NewId(Player p)
        {
            foreach (int id in p.Entities.Keys)
                p.NextId = Math.Max(p.NextId, id + 1);
            return p.NextId++;
        }

        // The held entity; an id never seen is taken in when its tid is given (level -1 = not known)
        static Entity Known(Ctx c, string kind, int id, int tid, int level, bool busy)
        {
            Entity e;
            if (!c.P.Entities.TryGetValue(id, out e))
            {
                if (tid == 0)
                    throw Fail("unknown id " + id, MISMATCH);
                e = new Entity { Id = id, Kind = kind, Tid = tid, Level = level, Busy = busy };
                c.P.Entities[id] = e;
            }
            if (e.Kind != kind)
                throw Fail("id " + id + " is not a " + kind, MISMATCH);
            if (e.Tid == 0)
                e.Tid = tid;
            if (e.Level < 0 && level >= 0)
                e.Level = level;
            return e;
        }

        static Entity Held(Ctx c, string kind, int id)
        {
            return Known(c, kind, id, 0, -1, false);
        }

        static JsonObject DefenseUnits(Ctx c, int campId, int unitTid)
        {
            if (unitTid != 0)
                c.P.DefenseArmy[campId] = unitTid;
            int t;
            c.P.DefenseArmy.TryGetValue(campId, out t);
            return new JsonObject { ["i"] = campId, ["t"] = t, ["is"] = new JsonArray() };
        }

        static JsonNode Buy(Ctx c, string kind)
        {
            int tid = Positive(c, 0), x = c.Int(1), y = c.Int(2), sec = c.Int(3, 0);
            if (sec < 0)
                throw Bad("negative build time");
            Entity e = new Entity { Id = NewId(c.P), Kind = kind, Tid = tid, X = x, Y = y, Busy = true, Ct = c.Now + sec };
            if (sec == 0)
                e.Finish();
            c.P.Entities[e.Id] = e;
            JsonObject r = new JsonObject { [kind] = new JsonObject { ["i"] = e.Id, ["ct"] = e.Ct } };
            if (kind == "b" && tid == ARMY_CAMP)
                r["du"] = DefenseUnits(c, e.Id, c.Int(4, 0));
            return r;
        }

        static JsonNode Upgrade(Ctx c, string kind)
        {
            int id = c.Int(0), tid = c.Int(1), level = c.Int(2), sec = c.Int(3, 0);
            if (level < 1 || sec < 0)
                throw Bad("bad level or time");
            Entity e = Known(c, kind, id, tid, level - 1, false);
            if (e.Busy)
                throw Fail("id " + id + " is still being built or upgraded", MISMATCH);
            if (e.Level != level - 1)
                throw Fail("id " + id + " is at level " + e.Level + ", not " + (level - 1), MISMATCH);
            e.Busy = true;
            e.Ct = c.Now + sec;
            if (sec == 0)
                e.Finish();
            JsonObject r = new JsonObject { [kind] = new JsonObject { ["i"] = id, ["ct"] = e.Ct }, ["ct"] = e.Ct };
            if (kind == "b" && e.Tid == ARMY_CAMP)
                r["du"] = DefenseUnits(c, id, c.Int(4, 0));
            return r;
        }

        // "[{i,x,y},...]": the positions are stored and answered back
        static JsonNode Move(Ctx c, string kind)
        {
            JsonArray list = c.Json(0) as JsonArray;
            if (list == null)
                throw Bad("a list of {i,x,y} expected");
            JsonArray stored = new JsonArray();
            foreach (JsonNode n in list)
            {
                int id = JInt(n?["i"]);
                if (id == 0)
                    throw Bad("an entry without id");
                Entity e;
                if (!c.P.Entities.TryGetValue(id, out e))
                    c.P.Entities[id] = e = new Entity { Id = id, Kind = kind, Level = -1 };
                else if (e.Kind != kind)
                    throw Fail("id " + id + " is not a " + kind, MISMATCH);
                e.X = JInt(n["x"]);
                e.Y = JInt(n["y"]);
                stored.Add(new JsonObject { ["i"] = id, ["x"] = e.X, ["y"] = e.Y });
            }
            return new JsonObject { [kind] = stored };
        }

        static JsonNode Cancel(Ctx c, string kind)
        {
            int id = c.Int(0);
            Entity e = Known(c, kind, id, c.Int(1, 0), c.Int(2, -1), true);
            if (!e.Busy)
                throw Fail("id " + id + " is not being built or upgraded", MISMATCH);
            e.Busy = false;
            e.Ct = 0;
            if (e.Level == 0)
                c.P.Entities.Remove(id);
            return new JsonObject { [kind] = new JsonObject { ["i"] = id, ["t"] = e.Tid, ["l"] = e.Level } };
        }

        static JsonNode FinishNow(Ctx c, string kind)
        {
            int id = c.Int(0), level = c.Int(2, 0);
            Entity e = Known(c, kind, id, c.Int(1, 0), level - 1, true);
            if (!e.Busy)
                throw Fail("id " + id + " is not being built or upgraded", MISMATCH);
            e.Finish();
            return new JsonObject { ["i"] = id, ["t"] = e.Tid, ["l"] = e.Level, ["ct"] = 0 };
        }

        // Walls: each id goes up one level at once
        static JsonNode UpgradeMultiple(Ctx c)
        {
            JsonArray ids = c.Json(0) as JsonArray;
            if (ids == null)
                throw Bad("a list of ids expected");
            foreach (JsonNode n in ids)
            {
                // a wall never seen (one of the village the player started with) is taken in, as a move does
                int id = JInt(n);
                if (id == 0)
                    throw Bad("an id expected");
                Entity e;
                if (!c.P.Entities.TryGetValue(id, out e))
                    c.P.Entities[id] = e = new Entity { Id = id, Kind = "b", Level = -1 };
                else if (e.Kind != "b")
                    throw Fail("id " + id + " is not a b", MISMATCH);
                if (e.Busy)
                    throw Fail("id " + e.Id + " is being upgraded", MISMATCH);
                if (e.Level >= 0)
                    e.Level++;
            }
            return Empty();
        }

        static JsonNode ClearObstacle(Ctx c)
        {
            int id = c.Int(0), sec = c.Int(2, 0);
            Entity e = Known(c, "e", id, c.Int(1, 0), 1, false);
            if (e.Busy)
                throw Fail("id " + id + " is already being cleared", MISMATCH);
            e.Busy = true;
            e.Ct = c.Now + Math.Max(0, sec);
            if (sec <= 0)
                c.P.Entities.Remove(id);
            return new JsonObject { ["i"] = id, ["e"] = new JsonObject { ["ct"] = e.Ct } };
        }

        static JsonNode CancelClearing(Ctx c)
        {
            int id = c.Int(0);
            Entity e = Known(c, "e", id, c.Int(1, 0), 1, true);
            if (!e.Busy)
                throw Fail("id " + id + " is not being cleared", MISMATCH);
            e.Busy = false;
            e.Ct = 0;
            return new JsonObject { ["e"] = new JsonObject { ["i"] = id } };
        }

        static JsonNode CollectResources(Ctx c)
        {
            int id = c.Int(0), received = c.Int(1), taken = c.Int(2, received);
            if (received < 0 || taken < received)
                throw Fail("collector " + id + " cannot give " + received, ERR_COLLECTOR);
            Entity e;
            if (c.P.Entities.TryGetValue(id, out e) && (e.Kind != "b" || e.Busy))
                throw Fail("collector " + id + " is being built or upgraded", ERR_COLLECTOR);
            return new JsonObject { ["i"] = id, ["b"] = new JsonObject { ["v"] = taken - received } };
        }

        //---------------------------------------------------------------------------------------------
        // Production and research

        static List<Batch> Queue(Ctx c, int barrackId)
        {
            List<Batch> q;
            if (!c.P.Barracks.TryGetValue(barrackId, out q))
                c.P.Barracks[barrackId] = q = new List<Batch>();
            // units whose time is known and has passed leave the queue for the army
            long started;
            c.P.BarrackStarted.TryGetValue(barrackId, out started);
            while (q.Count > 0 && q[0].Sec > 0 && started + q[0].Sec <= c.Now)
            {
                started += q[0].Sec;
                AddArmy(c.P, q[0].T, 1);
                if (--q[0].C == 0)
                    q.RemoveAt(0);
            }
            c.P.BarrackStarted[barrackId] = q.Count > 0 ? started : c.Now;
            return q;
        }

        static void AddArmy(Player p, int tid, int count)
        {
            int level, n;
            if (!p.Researched.TryGetValue(tid, out level))
                level = 1;
            string key = tid + ":" + level;
            p.Army.TryGetValue(key, out n);
            p.Army[key] = Math.Max(0, n + count);
        }

        static JsonNode ArmyQueue(Ctx c, int barrackId, List<Batch> q)
        {
            JsonArray kinds = new JsonArray(), aq = new JsonArray();
            foreach (Batch b in q)
                kinds.Add(new JsonObject { ["t"] = b.T, ["c"] = b.C });
            if (q.Count > 0)
            {
                long ct = q[0].Sec > 0 ? c.P.BarrackStarted[barrackId] + q[0].Sec : 0;
                aq.Add(new JsonObject { ["i"] = barrackId, ["ct"] = ct, ["tl"] = ct > 0 ? ct - c.Now : 0 });
            }
            return new JsonObject { ["i"] = barrackId, ["aq"] = aq, ["q"] = kinds };
        }

        static JsonNode TrainUnit(Ctx c)
        {
            int id = c.Int(0), tid = Positive(c, 1), count = c.Int(2, 1), sec = c.Int(3, 0);
            if (count <= 0 || sec < 0)
                throw Bad("bad count or time");
            List<Batch> q = Queue(c, id);
            if (q.Count > 0 && q[q.Count - 1].T == tid)
                q[q.Count - 1].C += count;
            else
                q.Add(new Batch { T = tid, C = count, Sec = sec });
            return ArmyQueue(c, id, q);
        }

        // {"i":barrackId,"u":[{t,c},...]} or {"i","u":{t,c,i}}: those units leave the queue, from its end
        static JsonNode CancelUnitProduction(Ctx c)
        {
            JsonNode n = c.Json(0);
            int id = JInt(n["i"]);
            JsonNode u = n["u"];
            JsonArray units = u as JsonArray;
            if (units == null)
            {
                if (!(u is JsonObject))
                    throw Bad("\"u\" missing");
                units = new JsonArray(u.DeepClone());
            }
            List<Batch> q = Queue(c, id);
            foreach (JsonNode unit in units)
            {
                int tid = JInt(unit?["t"]), left = JInt(unit?["c"]);
                for (int i = q.Count - 1; i >= 0 && left > 0; i--)
                {
                    if (q[i].T != tid)
                        continue;
                    int take = Math.Min(left, q[i].C);
                    q[i].C -= take;
                    left -= take;
                    if (q[i].C == 0)
                        q.RemoveAt(i);
                }
            }
            return ArmyQueue(c, id, q);
        }

        static JsonNode FinishNowTrainUnit(Ctx c)
        {
            int id = c.Int(0);
            foreach (Batch b in Queue(c, id))
                AddArmy(c.P, b.T, b.C);
            c.P.Barracks.Remove(id);
            c.P.BarrackStarted.Remove(id);
            return Empty();
        }

        static JsonNode ManaQueue(Ctx c, int id)
        {
            Batch b;
            JsonArray rq = new JsonArray();
            if (c.P.Mana.TryGetValue(id, out b) && b.C > 0)
            {
                if (b.Sec > 0)
                    while (b.C > 0 && b.Ct <= c.Now)
                    {
                        b.C--;
                        b.Ct += b.Sec;
                    }
                long ct = b.C > 0 && b.Sec > 0 ? b.Ct : 0;
                rq.Add(new JsonObject { ["i"] = id, ["ct"] = ct, ["tl"] = ct > 0 ? ct - c.Now : 0, ["n"] = b.C });
            }
            return new JsonObject { ["i"] = id, ["rq"] = rq };
        }

        static JsonNode TrainMana(Ctx c)
        {
            int id = c.Int(0), count = Positive(c, 1), sec = c.Int(2, 0);
            Batch b;
            ManaQueue(c, id);
            if (!c.P.Mana.TryGetValue(id, out b) || b.C == 0)
                c.P.Mana[id] = b = new Batch { Sec = Math.Max(0, sec), Ct = c.Now + Math.Max(0, sec) };
            b.C += count;
            return ManaQueue(c, id);
        }

        static JsonNode CancelManaProduction(Ctx c)
        {
            int id = c.Int(0), count = Positive(c, 1);
            Batch b;
            ManaQueue(c, id);
            if (!c.P.Mana.TryGetValue(id, out b) || b.C < count)
                throw Fail("spell house " + id + " has not " + count + " units queued", MISMATCH);
            b.C -= count;
            return ManaQueue(c, id);
        }

        // Research (labId, tid, newLevel, tidType) and UpgradeUnit/UpgradeSpell (labId, tid, newLevel, sec). A research
        // of unknown length counts as done once its lab starts another one.
        static JsonNode StartResearch(Ctx c, int sec)
        {
            int lab = c.Int(0), tid = Positive(c, 1), level = c.Int(2), known;
            Batch cur;
            if (c.P.Labs.TryGetValue(lab, out cur) && !cur.Done)
            {
                if (cur.Ct > c.Now)
                    throw Fail("lab " + lab + " is researching", ERR_RESEARCHING);
                c.P.Researched[cur.T] = cur.L;
            }
            if (c.P.Researched.TryGetValue(tid, out known) && known != level - 1)
                throw Fail(tid + " is at level " + known + ", not " + (level - 1), MISMATCH);
            Batch r = new Batch { T = tid, L = level, Type = c.Int(3, 0), Ct = sec > 0 ? c.Now + sec : 0 };
            c.P.Labs[lab] = r;
            return new JsonObject
            {
                ["i"] = lab,
                ["rq"] = new JsonArray(new JsonObject { ["i"] = lab, ["t"] = tid, ["l"] = level, ["ct"] = r.Ct })
            };
        }

        // (labId, tid, level reached, tidType, remainingSec)
        static JsonNode FinishNowResearch(Ctx c)
        {
            int lab = c.Int(0), tid = Positive(c, 1), level = c.Int(2);
            Batch cur;
            if (c.P.Labs.TryGetValue(lab, out cur) && !cur.Done && (cur.T != tid || cur.L != level))
                throw Fail("lab " + lab + " researches " + cur.T + " level " + cur.L, MISMATCH);
            c.P.Researched[tid] = level;
            c.P.Labs[lab] = new Batch { T = tid, L = level, Done = true };
            return Empty();
        }

        static JsonNode FinishNowUpgrade(Ctx c)
        {
            int lab = c.Int(0);
            Batch cur;
            if (!c.P.Labs.TryGetValue(lab, out cur) || cur.Done)
                throw Fail("lab " + lab + " researches nothing", MISMATCH);
            c.P.Researched[cur.T] = cur.L;
            cur.Done = true;
            JsonArray ri = new JsonArray();
            foreach (KeyValuePair<int, int> r in c.P.Researched)
                ri.Add(new JsonObject { ["t"] = r.Key, ["l"] = r.Value });
            return new JsonObject { ["i"] = lab, ["ri"] = ri };
        }

        // "[{ty,t,l,c},...]"
        static JsonNode RemoveUnit(Ctx c)
        {
            JsonArray list = c.Json(0) as JsonArray;
            if (list == null)
                throw Bad("a list of {ty,t,l,c} expected");
            foreach (JsonNode n in list)
            {
                string key = JInt(n?["t"]) + ":" + JInt(n?["l"]);
                int have;
                c.P.Army.TryGetValue(key, out have);
                c.P.Army[key] = Math.Max(0, have - JInt(n?["c"]));
            }
            return Empty();
        }

        static JsonNode SpellsJson(Player p)
        {
            JsonArray se = new JsonArray();
            foreach (int t in p.Spells)
                se.Add(t);
            return new JsonObject { ["se"] = se };
        }

        // A spell never equipped or taken out here was equipped in the village the game read (taken in, as an unknown id)
        static JsonNode UnEquipSpell(Ctx c)
        {
            int tid = c.Int(0), i = c.P.Spells.LastIndexOf(tid);
            if (i >= 0)
                c.P.Spells.RemoveAt(i);
            else if (c.P.SpellsSeen.Contains(tid))
                throw Fail("spell " + c.A[0] + " is not equipped", MISMATCH);
            c.P.SpellsSeen.Add(tid);
            return SpellsJson(c.P);
        }

        static JsonNode SetHero(Ctx c)
        {
            List<int> heroes = new List<int>();
            for (int i = 0; i < c.A.Length; i++)
                heroes.Add(c.Int(i));
            c.P.Heroes = heroes;
            return Empty();
        }

        //---------------------------------------------------------------------------------------------
        // Resources, shop, cards, energy

        static void AddBought(Player p, int tid, long amount)
        {
            long have;
            p.Bought.TryGetValue(tid, out have);
            p.Bought[tid] = have + amount;
        }

        static JsonNode BuyResources(Ctx c)
        {
            AddBought(c.P, Positive(c, 0), Positive(c, 1));
            return Empty();
        }

        // (cost resource amount, 0, gems, 0)
        static JsonNode AddResource(Ctx c)
        {
            AddBought(c.P, GOLD, c.Int(0));
            AddBought(c.P, GEMS, c.Int(2));
            c.Int(1);
            c.Int(3);
            return Empty();
        }

        static JsonNode CollectHonor(Ctx c)
        {
            int index = c.Int(0);
            if (index < 0 || index > 30)
                throw Bad("honor index out of range");
            if ((c.P.HonorCollected & (1 << index)) != 0)
                throw Fail("honor pack " + index + " already collected", ERR_CLAIMED);
            c.P.HonorCollected |= 1 << index;
            return new JsonObject { ["h"] = new JsonObject { ["p"] = c.P.Honor, ["c"] = c.P.HonorCollected } };
        }

        static JsonNode Shield(Player p)
        {
            return new JsonObject { ["sct"] = p.ShieldCt };
        }

        static void AddCard(Player p, int tid, int n)
        {
            int have;
            p.Cards.TryGetValue(tid, out have);
            p.Cards[tid] = have + n;
        }

        // {"<tid>":n,...}
        static JsonNode Cards(Ctx c, int sign)
        {
            JsonObject cards = c.Json(0) as JsonObject;
            if (cards == null)
                throw Bad("an object {tid:n} expected");
            foreach (KeyValuePair<string, JsonNode> kv in cards)
            {
                int tid;
                if (!int.TryParse(kv.Key, out tid))
                    throw Bad("card tid " + kv.Key);
                AddCard(c.P, tid, sign * JInt(kv.Value));
            }
            return Empty();
        }

        public static JsonObject EnergyJson(Player p, long now)
        {
            return new JsonObject { ["s"] = p.EnergySec, ["ct"] = Math.Max(now, p.EnergyFullCt), ["v"] = p.EnergyAt(now), ["c"] = p.EnergyCap };
        }

        static JsonNode DeductEnergy(Ctx c)
        {
            if (c.P.EnergyAt(c.Now) <= 0)
                throw Fail("no attack energy left", ERR_FUNDS);
            c.P.EnergyFullCt = Math.Max(c.Now, c.P.EnergyFullCt) + c.P.EnergySec;
            return new JsonObject { ["e"] = EnergyJson(c.P, c.Now) };
        }

        //---------------------------------------------------------------------------------------------
        // Battle, replays, progress

        // Player info fields as the game writes them (PlayerInfo: pn name, l level, cr crowns, h honor, league,
        // leaguelevel, br bracket); what is absent stays as it was
        public static void Learn(Player p, JsonNode pi)
        {
            if (!(pi is JsonObject o))
                return;
            if (o["pn"] != null && JStr(o["pn"]) != "")
                p.Name = JStr(o["pn"]);
            if (o["l"] != null)
                p.Level = JInt(o["l"]);
            if (o["cr"] != null)
                p.Crowns = JInt(o["cr"]);
            if (o["h"] != null)
                p.Honor = JInt(o["h"]);
            if (o["league"] != null)
                p.League = JInt(o["league"]);
            if (o["leaguelevel"] != null)
                p.LeagueLevel = JInt(o["leaguelevel"]);
            if (o["br"] != null)
                p.Bracket = JStr(o["br"]);
        }

        // {ai,di,s stars,d destroyed %,acr,dcr new crowns,mp,r{...},ry{sry,lry},an{...}} -> {"r": the attacker's rank}.
        // The attacker is the player of the credentials.
        static JsonNode EndBattle(Ctx c)
        {
            JsonObject b = c.Json(0) as JsonObject;
            if (b == null)
                throw Bad("battle JSON expected");
            Player def = c.W.Find(JStr(b["di"]));
            int stars = JInt(b["s"]), destroyed = JInt(b["d"]);
            if (stars < 0 || stars > 3 || destroyed < 0 || destroyed > 100)
                throw Bad("stars or destroyed out of range");
            if (b["acr"] != null)
                c.P.Crowns = Math.Max(0, JInt(b["acr"]));
            if (b["mp"] != null)
                c.P.AttackPoints = JInt(b["mp"]);

            string replayId = JStr(b["ry"]?["sry"]?["i"]);
            if (replayId == "")
                replayId = Guid.NewGuid().ToString("N");
            Battle battle = new Battle
            {
                Id = replayId, Attacker = c.P.Uid, AttackerName = c.P.Name, AttackerLevel = c.P.Level,
                Defender = JStr(b["di"]), Stars = stars, Destroyed = destroyed, Ct = c.Now
            };
            if (def != null && def != c.P)
            {
                if (b["dcr"] != null)
                    def.Crowns = Math.Max(0, JInt(b["dcr"]));
                def.UnderAttackUntil = 0;
                def.Replays[replayId] = 0;
                battle.DefenderName = def.Name;
                battle.DefenderLevel = def.Level;
                foreach (Showdown s in c.W.Showdowns.Values)
                    if (s.Started > 0 && c.Now < s.Ct && s.Players.Exists(e => e.Uid == c.P.Uid) && s.Players.Exists(e => e.Uid == def.Uid))
                        battle.ShowdownId = s.Id;
            }
            c.W.Battles.Add(battle);
            foreach (Tournament t in c.W.Tournaments.Values)
            {
                Entry e = t.Players.Find(x => x.Uid == c.P.Uid);
                if (e != null && c.Now < t.Ct)
                    e.Score += stars;
            }
            return new JsonObject { ["r"] = c.W.RankOf(c.P.Uid) };
        }

        // {a:{pid,pn,cr,t,l,x,y,tl}, d:{...}, bi:{...}}
        static JsonNode StartScout(Ctx c)
        {
            JsonNode a = c.Json(0)["a"];
            if (a != null && JStr(a["pid"]) == c.P.Uid)
                Learn(c.P, a);
            c.P.Scouts++;
            return Empty();
        }

        // (state, replayId...) -> {"ry":[{i,s},...]}
        static JsonNode SetReplaysState(Ctx c)
        {
            int state = c.Int(0);
            if (c.A.Length < 2)
                throw Bad("no replay id");
            JsonArray ry = new JsonArray();
            for (int i = 1; i < c.A.Length; i++)
            {
                c.P.Replays[c.Str(i)] = state;
                ry.Add(new JsonObject { ["i"] = c.A[i], ["s"] = state });
            }
            return new JsonObject { ["ry"] = ry };
        }

        // (name): sent when the player has entered the name
        static JsonNode FinishTutorial(Ctx c)
        {
            string name = c.Str(0).Trim();
            if (name == "")
                throw Bad("empty name");
            c.P.Name = name;
            c.P.TutorialDone = true;
            StartVillage(c.S, c.P, Server.MAIN_VILLAGE);
            return Empty();
        }

        static JsonNode ClaimAchievement(Ctx c)
        {
            if (!c.P.Achievements.Add(c.Str(0)))
                throw Fail("achievement " + c.A[0] + " already claimed", ERR_CLAIMED);
            return Empty();
        }

        // (name, nowSec, gold, stones): once a day
        static JsonNode ClaimDailyAchievement(Ctx c)
        {
            string name = c.Str(0);
            long day = c.Now / 86400, last;
            c.Num(1);
            c.Int(2);
            c.Int(3);
            if (c.P.DailyClaims.TryGetValue(name, out last) && last == day)
                throw Fail("daily achievement " + name + " already claimed today", ERR_CLAIMED);
            c.P.DailyClaims[name] = day;
            return Empty();
        }

        // {pid,dpmin,dpmax,ci,oppIds[],o}: the known player nearest in crowns within [dpmin,dpmax], not in the caller's
        // clan nor among oppIds, as a game state built from what the server holds of that player
        static JsonNode GetAttackGameState(Ctx c)
        {
            JsonNode q = c.Json(0);
            int min = JInt(q["dpmin"]), max = q["dpmax"] != null ? JInt(q["dpmax"]) : int.MaxValue;
            HashSet<string> skip = new HashSet<string> { c.P.Uid };
            if (q["oppIds"] is JsonArray ids)
                foreach (JsonNode id in ids)
                    skip.Add(JStr(id));
            Player best = null;
            foreach (Player p in c.W.Players.Values)
            {
                if (skip.Contains(p.Uid) || p.Crowns < min || p.Crowns > max || (c.P.ClanId != "" && p.ClanId == c.P.ClanId) || p.ShieldCt > c.Now)
                    continue;
                if (best == null || Math.Abs(p.Crowns - c.P.Crowns) < Math.Abs(best.Crowns - c.P.Crowns))
                    best = p;
            }
            if (best == null)
                throw new CmdError(404, "no opponent in range");
            // Under attack until the battle ends (EndBattle, or the attacker's NodeUpdate "ua":"0") or its time is out;
            // the defender's log-in answer reports it meanwhile.
            best.UnderAttackUntil = c.Now + c.S.AttackSec;
            JsonObject bm = new JsonObject { ["b"] = new JsonArray(), ["t"] = new JsonArray(), ["e"] = new JsonArray() };
            JsonObject village = c.S.Villages[best.Village];
            foreach (Entity e in best.Entities.Values)
                if (e.Tid > 0 && e.Level >= 0)
                {
                    // what the village's own entry says beyond these (a collector's volume, a camp's unit) stays
                    JsonObject entry = VillageEntry(village, e.Kind, e.Id) ?? new JsonObject();
                    entry["i"] = e.Id;
                    entry["t"] = e.Tid;
                    entry["l"] = e.Level;
                    entry["x"] = e.X;
                    entry["y"] = e.Y;
                    entry["ct"] = e.Busy ? e.Ct : 0;
                    ((JsonArray)bm[e.Kind]).Add(entry);
                }
            JsonObject pi = PlayerInfo(best);
            pi["t"] = PVP_NODE;   // a player's base is a PvP node
            foreach (string resource in new[] { "g", "f", "s" })   // the village's resources, to loot
                pi[resource] = village["pi"][resource].DeepClone();
            JsonObject state = new JsonObject
            {
                ["meta"] = new JsonObject { ["vp"] = "4.00", ["s"] = c.Now.ToString(), ["sd"] = "0" },
                ["pi"] = pi,
                ["bm"] = bm
            };
            Clan k = ClanOf(c.W, best.ClanId);
            if (k != null)
                state["clan"] = new JsonObject { ["ci"] = k.Id, ["cn"] = k.Name, ["ct"] = k.Tag, ["cbc"] = k.Banner, ["cic"] = k.Symbol, ["cicc"] = k.SymbolColor, ["ch"] = ClanHonor(c.W, k) };
            return state;
        }

        // The account's village starts from that game state (Server.Villages): its buildings, traps and obstacles take the
        // place of those of the game state it started from before (what the commands added stays); a new account also
        // takes its crowns and league
        public static void StartVillage(Server s, Player p, string name)
        {
            if (p.Village == name)
                return;
            JsonObject village = s.Villages[name];
            foreach (string kind in new[] { "b", "t", "e" })
            {
                if (p.Village != "")
                    foreach (JsonNode n in (JsonArray)s.Villages[p.Village]["bm"][kind])
                        p.Entities.Remove(JInt(n["i"]));
                foreach (JsonNode n in (JsonArray)village["bm"][kind])
                    p.Entities[JInt(n["i"])] = new Entity
                    {
                        Id = JInt(n["i"]), Kind = kind, Tid = JInt(n["t"]), Level = kind == "e" ? 1 : JInt(n["l"]), X = JInt(n["x"]), Y = JInt(n["y"])
                    };
            }
            if (p.Village == "")
            {
                JsonNode pi = village["pi"];
                p.Crowns = JInt(pi["cr"]);
                p.League = JInt(pi["league"]);
                p.LeagueLevel = JInt(pi["leaguelevel"]);
            }
            p.Village = name;
        }

        static JsonObject VillageEntry(JsonObject village, string kind, int id)
        {
            foreach (JsonNode n in (JsonArray)village["bm"][kind])
                if (JInt(n["i"]) == id)
                    return (JsonObject)n.DeepClone();
            return null;
        }

        public static JsonObject PlayerInfo(Player p)
        {
            return new JsonObject
            {
                ["pid"] = p.Uid, ["pn"] = p.Name, ["l"] = p.Level, ["cr"] = p.Crowns, ["h"] = p.Honor, ["league"] = p.League,
                ["leaguelevel"] = p.LeagueLevel, ["br"] = p.Bracket, ["m"] = new JsonObject { ["x"] = p.MapX, ["y"] = p.MapY },
                ["mp"] = p.AttackPoints, ["sct"] = p.ShieldCt, ["rsc"] = p.ShieldsRemoved, ["b"] = p.Builders
            };
        }

        //---------------------------------------------------------------------------------------------
        // Clans. Roles: 0 initiate, 1 member, 2 veteran, 3 officer, 4 leader; type 0 anyone can join, 1 closed.

        public static Clan ClanOf(World w, string id)
        {
            Clan k;
            return id != null && w.Clans.TryGetValue(id, out k) ? k : null;
        }

        static int ClanHonor(World w, Clan k)
        {
            int h = 0;
            foreach (Member m in k.Members)
                h += w.Find(m.Uid)?.Honor ?? 0;
            return h;
        }

        // The clan as ClanInfo(JSONNode) reads it; crowns and honor are the members' sums
        public static JsonObject ClanJson(World w, Clan k)
        {
            int crowns = 0, honor = 0;
            long leaderOnline = 0;
            JsonArray roster = new JsonArray();
            foreach (Member m in k.Members)
            {
                Player p = w.Find(m.Uid);
                if (p == null)
                    continue;
                crowns += p.Crowns;
                honor += p.Honor;
                long online = Math.Max(p.OnlineUntil, p.LastSeen);
                if (m.Role == LEADER)
                    leaderOnline = Math.Max(leaderOnline, online);
                roster.Add(new JsonObject
                {
                    ["pid"] = p.Uid, ["pn"] = p.Name, ["league"] = p.League, ["cr"] = p.Crowns, ["h"] = p.Honor,
                    ["l"] = p.Level, ["cro"] = m.Role, ["dhs"] = 0, ["rhs"] = 0, ["oct"] = online
                });
            }
            return new JsonObject
            {
                ["ci"] = k.Id, ["cn"] = k.Name, ["ct"] = k.Tag, ["cd"] = k.Desc, ["crr"] = k.ReqCrowns, ["c"] = k.Country,
                ["cbc"] = k.Banner, ["cic"] = k.Symbol, ["cicc"] = k.SymbolColor, ["ccr"] = crowns, ["ch"] = honor,
                ["m"] = k.Members.Count, ["t"] = k.Type, ["sd"] = 0, ["lot"] = leaderOnline, ["roster"] = roster
            };
        }

        static bool TagFree(World w, string tag)
        {
            tag = tag.Trim();
            if (tag.Length < 2 || tag.Length > 4)
                return false;
            foreach (Clan k in w.Clans.Values)
                if (string.Equals(k.Tag, tag, StringComparison.OrdinalIgnoreCase))
                    return false;
            return true;
        }

        // (pid, name, crowns, honor, level) at the start of JoinClan/CreateClan: the caller's own data (the caller is
        // the player of the credentials, whatever pid says)
        static void LearnMember(Ctx c, int from)
        {
            c.Str(from);
            if (c.Str(from + 1).Trim() != "")
                c.P.Name = c.A[from + 1].Trim();
            c.P.Crowns = c.Int(from + 2);
            c.P.Honor = c.Int(from + 3);
            c.P.Level = c.Int(from + 4);
        }

        static void Enter(Ctx c, Clan k, int role)
        {
            k.Members.Add(new Member { Uid = c.P.Uid, Role = role, Joined = c.Now });
            c.P.ClanId = k.Id;
            string uid = c.P.Uid;
            c.After.Add(() => c.S.SendClanChat(uid));
        }

        // (pid, name, crowns, honor, level, clanName, desc, country, reqCrowns, tag, bannerColor, symbol, symbolColor, type)
        static JsonNode CreateClan(Ctx c)
        {
            LearnMember(c, 0);
            if (ClanOf(c.W, c.P.ClanId) != null)
                throw Fail("leave the clan first", ERR_LEAVE_FIRST);
            string name = c.Str(5).Trim(), tag = c.Str(9).Trim();
            if (name == "")
                throw Bad("empty clan name");
            if (!TagFree(c.W, tag))
                throw Fail("tag " + tag + " is taken or not valid", ERR_TAG);
            int type = c.Int(13);
            if (type < 0 || type > 1)
                throw Bad("clan type " + type);
            Clan k = new Clan
            {
                Id = (c.W.NextClanId++).ToString(), Name = name, Tag = tag, Desc = c.Str(6), Country = c.Int(7),
                ReqCrowns = c.Int(8), Banner = c.Int(10), Symbol = c.Int(11), SymbolColor = c.Int(12), Type = type, Created = c.Now
            };
            c.W.Clans[k.Id] = k;
            Enter(c, k, LEADER);
            return new JsonObject { ["result"] = new JsonObject { ["ci"] = k.Id } };
        }

        // (clanId, pid, name, crowns, honor, level)
        static JsonNode JoinClan(Ctx c)
        {
            Clan k = ClanOf(c.W, c.Str(0));
            LearnMember(c, 1);
            if (k == null)
                throw Fail("no clan " + c.A[0], ERR_CLAN);
            if (ClanOf(c.W, c.P.ClanId) != null)
                throw Fail("leave the clan first", ERR_LEAVE_FIRST);
            if (k.Type != 0)
                throw Fail("the clan is closed", ERR_CLAN_CLOSED);
            if (c.P.Crowns < k.ReqCrowns)
                throw Fail("the clan asks for " + k.ReqCrowns + " crowns", ERR_CROWNS);
            if (k.Members.Count >= c.S.ClanMaxMembers)
                throw Fail("the clan is full", ERR_CLAN_FULL);
            Enter(c, k, 0);
            return Empty();
        }

        static Member MemberOf(Ctx c, Clan k, string uid)
        {
            Member m = k?.Find(uid);
            if (m == null)
                throw Fail(uid + " is not in clan " + c.A[0], ERR_CLAN);
            return m;
        }

        // (clanId, memberId): the caller leaves, or kicks out a member of a lower role
        static JsonNode LeaveClan(Ctx c)
        {
            Clan k = ClanOf(c.W, c.Str(0));
            Member me = MemberOf(c, k, c.P.Uid), who = MemberOf(c, k, c.Str(1));
            if (who != me && me.Role <= who.Role)
                throw Fail("role " + me.Role + " cannot kick out role " + who.Role, MISMATCH);
            if (who == me && me.Role == LEADER && k.Members.Count > 1 && k.Members.FindAll(m => m.Role == LEADER).Count == 1)
                throw Fail("the leader must name another leader first", ERR_LEADER_LEAVE);
            List<string> told = new List<string>();
            foreach (Member m in k.Members)
                told.Add(m.Uid);
            k.Members.Remove(who);
            c.W.Find(who.Uid).ClanId = "";
            if (k.Members.Count == 0)
                c.W.Clans.Remove(k.Id);
            JsonObject data = new JsonObject { ["ci"] = k.Id, ["pid"] = who.Uid };
            string ev = "LeaveClan:" + k.Tag, left = who.Uid;
            c.After.Add(() => c.S.Emit(told, ev, data));
            c.After.Add(() => c.S.SendClanChat(left));
            return Empty();
        }

        // (clanId, memberId, role): officers and leaders change lower roles up to their own; anyone may step down
        static JsonNode ChangeClanRole(Ctx c)
        {
            Clan k = ClanOf(c.W, c.Str(0));
            Member me = MemberOf(c, k, c.P.Uid), who = MemberOf(c, k, c.Str(1));
            int role = c.Int(2);
            if (role < 0 || role > LEADER)
                throw Bad("role " + role);
            bool allowed = who == me ? role <= me.Role : me.Role >= OFFICER && who.Role < me.Role && role <= me.Role;
            if (!allowed)
                throw Fail("role " + me.Role + " cannot set role " + role + " for role " + who.Role, MISMATCH);
            who.Role = role;
            return Empty();
        }

        // (clanId, desc, country, reqCrowns, type)
        static JsonNode ChangeClanInfo(Ctx c)
        {
            Clan k = ClanOf(c.W, c.Str(0));
            Member me = MemberOf(c, k, c.P.Uid);
            if (me.Role < OFFICER)
                throw Fail("only officers and leaders change the settings", MISMATCH);
            int country = c.Int(2), req = c.Int(3), type = c.Int(4);
            if (type < 0 || type > 1)
                throw Bad("clan type " + type);
            k.Desc = c.Str(1);
            k.Country = country;
            k.ReqCrowns = req;
            k.Type = type;
            return Empty();
        }

        static JsonNode ClanList(Ctx c, List<Clan> clans)
        {
            JsonArray list = new JsonArray();
            foreach (Clan k in clans)
                list.Add(ClanJson(c.W, k));
            return new JsonObject { ["c"] = list };
        }

        // (crowns): open clans that are not full and ask for no more crowns, nearest in crowns per member first
        static JsonNode SuggestedClans(Ctx c)
        {
            int crowns = c.Int(0);
            List<Clan> found = new List<Clan>();
            foreach (Clan k in c.W.Clans.Values)
                if (k.Type == 0 && k.ReqCrowns <= crowns && k.Members.Count < c.S.ClanMaxMembers)
                    found.Add(k);
            Func<Clan, int> distance = k => Math.Abs(JInt(ClanJson(c.W, k)["ccr"]) / Math.Max(1, k.Members.Count) - crowns);
            found.Sort((a, b) => distance(a) != distance(b) ? distance(a).CompareTo(distance(b)) : string.CompareOrdinal(a.Id, b.Id));
            return ClanList(c, found.GetRange(0, Math.Min(found.Count, 50)));
        }

        // (text): clans whose name or tag holds the text
        static JsonNode SearchClans(Ctx c)
        {
            string text = c.Str(0).Trim();
            List<Clan> found = new List<Clan>();
            if (text != "")
                foreach (Clan k in c.W.Clans.Values)
                    if (k.Name.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0 || k.Tag.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
                        found.Add(k);
            found.Sort((a, b) => string.CompareOrdinal(a.Id, b.Id));
            return ClanList(c, found.GetRange(0, Math.Min(found.Count, 50)));
        }

        //---------------------------------------------------------------------------------------------
        // Daily quests. A register: {"t":questTid,"c","d","n":nextInCt,"cc","mc","cl":0|1 claimed,"cr","rr","ra","s"}.

        // Keeps the register of argument i for the slot of argument 0; answers the one held before (null = none)
        static JsonObject KeepQuest(Ctx c, int i)
        {
            int slot = c.Int(0);
            JsonObject register = c.Json(i) as JsonObject;
            if (slot < 0 || register == null)
                throw Bad("a slot and a register {t,c,d,n,...} expected");
            string held;
            c.P.Quests.TryGetValue(slot, out held);
            c.P.Quests[slot] = register.ToJsonString();
            return held == null ? null : JsonNode.Parse(held) as JsonObject;
        }

        // (slot, crowns, "gold"|"stones", amount, register): once per quest (a new quest comes with DailyQuestUpdate)
        static JsonNode DailyQuestClaim(Ctx c)
        {
            int crowns = c.Int(1), amount = c.Int(3);
            string kind = c.Str(2);
            if (crowns < 0 || amount < 0 || (kind != "gold" && kind != "stones"))
                throw Bad("crowns, \"gold\"|\"stones\" and an amount expected");
            JsonObject held = KeepQuest(c, 4);
            if (held != null && JInt(held["cl"]) == 1)
                throw Fail("the quest of slot " + c.A[0] + " is already claimed", ERR_CLAIMED);
            c.P.Crowns += crowns;
            AddBought(c.P, kind == "gold" ? GOLD : STONES, amount);
            return Empty();
        }

        // (slot, skipCt, register): no other skip before skipCt
        static JsonNode DailyQuestSkip(Ctx c)
        {
            long next = (long)c.Num(1);
            if (c.P.QuestSkipCt > c.Now)
                throw Fail("no skip before " + c.P.QuestSkipCt, MISMATCH);
            KeepQuest(c, 2);
            c.P.QuestSkipCt = next;
            return Empty();
        }

        //---------------------------------------------------------------------------------------------
        // Tournaments, showdowns, boards. A player enters one only by TournamentJoin / ShowdownJoin (joining while in one
        // answers that one); the boards only show. A tournament takes players for TournamentOpenSec after it was made and
        // scores the stars won while it runs; a showdown starts when full and scores the best destruction per rival.
        // Places ("pos") count from 0 = first, as the game does; -1 = the caller is not on the board.

        static int FreeId<T>(Dictionary<int, T> taken, ref int next)
        {
            while (taken.ContainsKey(next))
                next++;
            return next++;
        }

        // (league tid, league level)
        static JsonNode TournamentJoin(Ctx c)
        {
            int league = Positive(c, 0), level = Positive(c, 1);
            c.P.League = league;
            c.P.LeagueLevel = level;
            Tournament t = null;
            foreach (Tournament x in c.W.Tournaments.Values)
            {
                if (c.Now < x.Ct && x.Players.Exists(e => e.Uid == c.P.Uid))
                    return TournamentJson(c, x);
                if (t == null && x.League == league && x.LeagueLevel == level && c.Now < x.Created + c.S.TournamentOpenSec
                    && x.Players.Count < c.S.TournamentMaxPlayers)
                    t = x;
            }
            if (t == null)
            {
                t = new Tournament { League = league, LeagueLevel = level, Created = c.Now, Ct = c.Now + c.S.TournamentSec };
                t.Id = FreeId(c.W.Tournaments, ref c.W.NextTournamentId);
                c.W.Tournaments[t.Id] = t;
            }
            t.Players.Add(new Entry { Uid = c.P.Uid, Joined = c.Now });
            return TournamentJson(c, t);
        }

        static JsonNode TournamentJson(Ctx c, Tournament t)
        {
            List<Entry> order = new List<Entry>(t.Players);
            order.Sort((a, b) => a.Score != b.Score ? b.Score.CompareTo(a.Score) : a.Joined.CompareTo(b.Joined));
            JsonArray players = new JsonArray();
            int pos = -1, score = 0;
            for (int i = 0; i < order.Count; i++)
            {
                Player p = c.W.Find(order[i].Uid);
                if (p == c.P)
                {
                    pos = i;
                    score = order[i].Score;
                }
                players.Add(new JsonObject
                {
                    ["id"] = p.Uid, ["name"] = p.Name, ["level"] = p.Level, ["pos"] = i, ["score"] = order[i].Score, ["tournamentid"] = t.Id
                });
            }
            return new JsonObject
            {
                ["id"] = t.Id, ["league"] = t.League, ["leaguelevel"] = t.LeagueLevel, ["ct"] = t.Ct, ["pos"] = pos, ["score"] = score,
                ["completed"] = c.Now >= t.Ct ? 1 : 0, ["totalplayers"] = order.Count, ["players"] = players
            };
        }

        // (bracket)
        static JsonNode ShowdownJoin(Ctx c)
        {
            string bracket = c.Str(0).Trim();
            if (bracket == "")
                throw Bad("a bracket expected");
            c.P.Bracket = bracket;
            Showdown s = null;
            foreach (Showdown x in c.W.Showdowns.Values)
            {
                if ((x.Started == 0 || c.Now < x.Ct) && x.Players.Exists(e => e.Uid == c.P.Uid))
                    return ShowdownJson(c, x);
                if (s == null && x.Started == 0 && x.Bracket == bracket)
                    s = x;
            }
            if (s == null)
            {
                s = new Showdown { Bracket = bracket, MaxPlayers = c.S.ShowdownMaxPlayers, Created = c.Now };
                s.Id = FreeId(c.W.Showdowns, ref c.W.NextShowdownId);
                c.W.Showdowns[s.Id] = s;
            }
            s.Players.Add(new Entry { Uid = c.P.Uid, Joined = c.Now });
            if (s.Players.Count >= s.MaxPlayers)
                s.Started = c.Now;
            s.Ct = (s.Started > 0 ? s.Started : s.Created) + c.S.ShowdownSec;
            return ShowdownJson(c, s);
        }

        // (showdownId): only while it waits for players
        static JsonNode ShowdownLeave(Ctx c)
        {
            Showdown s;
            c.W.Showdowns.TryGetValue(c.Int(0), out s);
            Entry me = s?.Players.Find(e => e.Uid == c.P.Uid);
            if (me == null)
                throw Fail("not in showdown " + c.A[0], MISMATCH);
            if (s.Started > 0)
                throw Fail("showdown " + s.Id + " has started", ERR_SHOWDOWN_STARTED);
            s.Players.Remove(me);
            if (s.Players.Count == 0)
                c.W.Showdowns.Remove(s.Id);
            return Empty();
        }

        // Best stars and destruction of each rival attacked by uid in the showdown
        static Dictionary<string, Battle> BestAttacks(World w, int showdownId, string uid)
        {
            Dictionary<string, Battle> best = new Dictionary<string, Battle>();
            foreach (Battle b in w.Battles)
            {
                Battle have;
                if (b.ShowdownId != showdownId || b.Attacker != uid)
                    continue;
                if (!best.TryGetValue(b.Defender, out have) || b.Destroyed > have.Destroyed || (b.Destroyed == have.Destroyed && b.Stars > have.Stars))
                    best[b.Defender] = b;
            }
            return best;
        }

        sealed class Row
        {
            public Player P;
            public Entry E;
            public int Score, Stars;
            public JsonArray Attacked = new JsonArray();
        }

        static JsonNode ShowdownJson(Ctx c, Showdown s)
        {
            int id = s.Id;
            List<Row> rows = new List<Row>();
            foreach (Entry e in s.Players)
            {
                Row r = new Row { P = c.W.Find(e.Uid), E = e };
                foreach (Battle b in BestAttacks(c.W, id, e.Uid).Values)
                {
                    r.Score += b.Destroyed;
                    r.Stars += b.Stars;
                    r.Attacked.Add(new JsonObject { ["id"] = b.Defender, ["stars"] = b.Stars, ["destroyed"] = b.Destroyed });
                }
                rows.Add(r);
            }
            rows.Sort((a, b) => a.Score != b.Score ? b.Score.CompareTo(a.Score) : a.Stars != b.Stars ? b.Stars.CompareTo(a.Stars) : a.E.Joined.CompareTo(b.E.Joined));
            JsonArray players = new JsonArray();
            int pos = rows.FindIndex(r => r.P == c.P);
            for (int i = 0; i < rows.Count; i++)
                players.Add(new JsonObject
                {
                    ["id"] = rows[i].P.Uid, ["name"] = rows[i].P.Name, ["level"] = rows[i].P.Level, ["pos"] = i,
                    ["score"] = rows[i].Score, ["stars"] = rows[i].Stars, ["showdownid"] = id, ["mapid"] = rows[i].P.Uid
                });
            Row mine = pos >= 0 ? rows[pos] : new Row { E = new Entry() };
            return new JsonObject
            {
                ["id"] = id, ["bracket"] = s.Bracket, ["ct"] = s.Ct, ["pos"] = pos, ["score"] = mine.Score, ["stars"] = mine.Stars,
                ["state"] = s.Started == 0 ? 0 : c.Now < s.Ct ? 1 : 2, ["openpositions"] = Math.Max(0, s.MaxPlayers - s.Players.Count),
                ["joined"] = mine.E.Joined, ["opponentsattacked"] = mine.Attacked, ["players"] = players
            };
        }

        static JsonNode ShowdownBattles(Ctx c)
        {
            int id = c.Int(0);
            if (id <= 0 || !c.W.Showdowns.ContainsKey(id))
                return Empty();
            JsonArray list = new JsonArray();
            for (int i = c.W.Battles.Count - 1; i >= 0; i--)
            {
                Battle b = c.W.Battles[i];
                if (b.ShowdownId == id)
                    list.Add(new JsonObject
                    {
                        ["id"] = b.Id, ["attackerid"] = b.Attacker, ["attackername"] = b.AttackerName, ["attackerlevel"] = b.AttackerLevel,
                        ["defenderid"] = b.Defender, ["defendername"] = b.DefenderName, ["defenderlevel"] = b.DefenderLevel,
                        ["destroyed"] = b.Destroyed, ["stars"] = b.Stars, ["ct"] = b.Ct
                    });
            }
            return new JsonObject { ["battles"] = list };
        }
    }
}
