// Stand-in for the game's server, startable in-process: new Server().Start(port) listens on 127.0.0.1 (port 0 = a free
// port, see Port/Url) until Stop(). HTTP routes and the event socket as listed at the top of Program.cs; all state is
// in memory and dies with the object. Every command runs all or nothing: a failed one leaves the state as it was.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace GameServer
{
    public sealed class Server
    {
        // Settings (set before Start)
        public string GameVersion = "1.0", MapVersion = "1";
        public long MaintenanceEndSec;                                   // maintenance until then (0 = none)
        public int[] StartingLevels = { 1, 5, 10, 15, 20, 25, 30, 35 };  // levels a new account can start at
        public int StartLeague = 409001, EnergyCapacity = 5, EnergySecPerUnit = 1800;
        public int ClanMaxMembers = 50, TournamentMaxPlayers = 50, ShowdownMaxPlayers = 20, ChatKept = 50;  // players: the tables'
        public long TournamentSec = 7 * 86400, TournamentOpenSec = 86400, ShowdownSec = 86400;          // open = takes players
        public long AttackSec = 30 + 180;  // a served opponent is under attack this long: the tables' pre-battle + battle time
        public Func<double> Clock = () => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0;
        // The villages an account starts from, the game's own game states (src/StreamingAssets/level/gamestates): the new
        // player's until the tutorial is finished (FinishTutorial, or its end kept in the saved values), then the
        // main-player base; what the account's commands change is kept on top
        public const string STARTING_VILLAGE = "starting_tutorial", MAIN_VILLAGE = "main_player", TUTORIAL_FINISHED = "TUTORIAL_FINISHED";
        internal readonly Dictionary<string, JsonObject> Villages = new Dictionary<string, JsonObject>();
        public Action<string> Log;

        public int Port { get; private set; }
        public string Url { get { return "http://127.0.0.1:" + Port; } }

        static readonly JsonSerializerOptions copy = new JsonSerializerOptions { IncludeFields = true };

        readonly object gate = new object();
        World world = new World();
        readonly List<string> chat = new List<string>();
        readonly Dictionary<string, List<string>> clanChat = new Dictionary<string, List<string>>();
        readonly List<Conn> conns = new List<Conn>();
        HttpListener listener;

        sealed class Conn
        {
            public string Uid;
            public WebSocket Ws;
            public readonly Channel<byte[]> Out = Channel.CreateUnbounded<byte[]>();
        }

        long Now() { return (long)Math.Floor(Clock()); }

        //---------------------------------------------------------------------------------------------

        public void Start(int port)
        {
            if (listener != null)
                throw new InvalidOperationException("the server is running on port " + Port);
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            foreach (string name in new[] { STARTING_VILLAGE, MAIN_VILLAGE })
                Villages[name] = LoadVillage(name);
            HttpListener l = new HttpListener();
            l.Prefixes.Add("http://127.0.0.1:" + port + "/");
            l.Start();
            listener = l;
            Port = port;
            Task.Run(() => Accept(l));
        }

        public void Stop()
        {
            HttpListener l = listener;
            listener = null;
            if (l == null)
                return;
            List<Conn> open;
            lock (gate)
                open = new List<Conn>(conns);
            foreach (Conn c in open)
                c.Ws.Abort();
            try
            {
                l.Stop();
                l.Close();
            }
            catch (ObjectDisposedException) { }
        }

        async Task Accept(HttpListener l)
        {
            while (l.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = await l.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Handle(ctx));
            }
        }

        async Task Handle(HttpListenerContext ctx)
        {
            HttpListenerRequest req = ctx.Request;
            string method = req.HttpMethod.ToUpperInvariant();
            string over = req.Headers["X-HTTP-Method-Override"];
            if (method == "POST" && !string.IsNullOrWhiteSpace(over))
                method = over.Trim().ToUpperInvariant();
            string path = req.Url.AbsolutePath.TrimEnd('/');
            int status = 200;
            JsonNode answer;
            try
            {
                if (path == "/socket")
                {
                    await Socket(ctx);
                    return;
                }
                string body = "";
                if (req.HasEntityBody)
                    using (StreamReader r = new StreamReader(req.InputStream, Encoding.UTF8))
                        body = await r.ReadToEndAsync();
                List<Action> after = new List<Action>();
                answer = Route(method, path, req, body, after);
                foreach (Action a in after)
                    a();
            }
            catch (CmdError e)
            {
                status = e.Status;
                answer = new JsonObject { ["error"] = e.Message, ["code"] = e.Code };
            }
            catch (Exception e)
            {
                status = 500;
                answer = new JsonObject { ["error"] = e.Message, ["code"] = 0 };
            }
            if (Log != null)
                Log(method + " " + path + " -> " + status + (status == 200 ? "" : " " + answer.ToJsonString()));
            Write(ctx.Response, status, answer);
        }

        static void Write(HttpListenerResponse res, int status, JsonNode answer)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(answer == null ? "{}" : answer.ToJsonString());
            try
            {
                res.StatusCode = status;
                res.ContentType = "application/json; charset=utf-8";
                res.ContentLength64 = bytes.Length;
                res.OutputStream.Write(bytes, 0, bytes.Length);
                res.Close();
            }
            catch (Exception) { }
        }

        static void Only(string method, string wanted)
        {
            if (method != wanted)
                throw new CmdError(405, "use " + wanted);
        }

        static JsonObject Body(string body)
        {
            if (body.Trim() == "")
                return new JsonObject();
            try
            {
                JsonObject o = JsonNode.Parse(body) as JsonObject;
                if (o != null)
                    return o;
            }
            catch (JsonException) { }
            throw new CmdError(400, "the body is not a JSON object");
        }

        //---------------------------------------------------------------------------------------------
        // HTTP routes

        JsonNode Route(string method, string path, HttpListenerRequest req, string body, List<Action> after)
        {
            string[] parts = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
            string route = parts.Length > 0 ? parts[0] : "";
            long now = Now();
            lock (gate)
            {
                switch (route)
                {
                    case "status":
                        Only(method, "GET");
                        return new JsonObject { ["v"] = GameVersion, ["mct"] = MaintenanceEndSec > now ? MaintenanceEndSec : 0, ["s"] = now, ["tplv"] = MapVersion };
                    case "domain":
                        Only(method, "GET");
                        return new JsonObject { ["h"] = "127.0.0.1", ["url"] = Url, ["p"] = Port, ["prod"] = 0 };
                    case "time":
                        Only(method, "GET");
                        return new JsonObject { ["s"] = now, ["ms"] = (long)Math.Floor(Clock() * 1000) };
                    case "starting-pvp-level":
                        Only(method, "GET");
                        int level;
                        if (parts.Length != 2 || !int.TryParse(parts[1], out level))
                            throw new CmdError(400, "a level number expected");
                        if (Array.IndexOf(StartingLevels, level) < 0)
                            throw new CmdError(404, "no start for level " + level);
                        return Credentials(NewPlayer(now, level, ""));
                    case "signup":
                        Only(method, "POST");
                        return Credentials(NewPlayer(now, 1, Commands.JStr(Body(body)["name"]).Trim()));
                    case "login":
                        Only(method, "POST");
                        Player me = Auth(req, now);
                        Commands.Learn(me, Body(body));
                        return new JsonObject { ["uid"] = me.Uid, ["ua"] = me.UnderAttackUntil > now ? me.UnderAttackUntil : 0 };
                    case "credentials":
                        return method == "GET" ? FindCredentials(req) : LinkCredentials(method, Auth(req, now), Body(body));
                    case "save":
                    case "savesys":
                        Player saver = Auth(req, now);
                        JsonNode saved = SaveValues(method, saver, Body(body));
                        string finished;
                        if (saver.Save.TryGetValue(TUTORIAL_FINISHED, out finished) && finished == "1")
                            Commands.StartVillage(this, saver, MAIN_VILLAGE);
                        return saved;
                    case "leaderboard":
                        Only(method, "GET");
                        if (parts.Length == 2 && parts[1] == "players")
                            return PlayersBoard(TryAuth(req, now), req.QueryString["n"]);
                        if (parts.Length == 2 && parts[1] == "clans")
                            return ClansBoard(TryAuth(req, now), req.QueryString["n"], now);
                        break;
                    case "cmd":
                        Only(method, "POST");
                        if (parts.Length != 2)
                            throw new CmdError(404, "a command name expected");
                        return Command(Auth(req, now), parts[1], Body(body), now, after);
                }
            }
            throw new CmdError(404, "no route " + path);
        }

        // src/StreamingAssets/level/gamestates/<name>.json, looked for from the current folder and the program's folder upwards
        static JsonObject LoadVillage(string name)
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    string path = Path.Combine(d.FullName, "src", "StreamingAssets", "level", "gamestates", name + ".json");
                    if (File.Exists(path))
                        return (JsonObject)JsonNode.Parse(File.ReadAllText(path));
                }
            throw new FileNotFoundException("no game state " + name + ".json under src/StreamingAssets/level/gamestates");
        }

        Player NewPlayer(long now, int level, string name)
        {
            Player p = new Player
            {
                Uid = (world.NextUid++).ToString(), Token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant(),
                Name = name, Level = level, League = StartLeague, Created = now, LastSeen = now,
                EnergyCap = EnergyCapacity, EnergySec = EnergySecPerUnit
            };
            Commands.StartVillage(this, p, STARTING_VILLAGE);
            world.Players[p.Uid] = p;
            return p;
        }

        static JsonObject Credentials(Player p)
        {
            return new JsonObject { ["token"] = p.Token, ["uid"] = p.Uid };
        }

        Player TryAuth(HttpListenerRequest req, long now)
        {
            Player p = world.Find(req.Headers[HeaderId]);
            string token = req.Headers[HeaderToken];
            if (p == null || string.IsNullOrEmpty(token) || p.Token != token)
                return null;
            p.LastSeen = now;
            return p;
        }

        const string HeaderId = "X-Player-Id", HeaderToken = "X-Token";

        Player Auth(HttpListenerRequest req, long now)
        {
            Player p = TryAuth(req, now);
            if (p == null)
                throw new CmdError(401, "no or wrong credentials");
            return p;
        }

        // GET /credentials?type=<platform>&id=<socialId>
        JsonNode FindCredentials(HttpListenerRequest req)
        {
            string type = req.QueryString["type"], id = req.QueryString["id"], uid;
            if (string.IsNullOrEmpty(type) || string.IsNullOrEmpty(id))
                throw new CmdError(400, "type and id expected");
            if (!world.Social.TryGetValue(type + ":" + id, out uid))
                throw new CmdError(404, "no account for " + type + " " + id);
            return Credentials(world.Find(uid));
        }

        // PUT /credentials/type {"<platform>":"<socialId>"}: 409 when the social id belongs to another account
        JsonNode LinkCredentials(string method, Player me, JsonObject body)
        {
            Only(method, "PUT");
            if (body.Count == 0)
                throw new CmdError(400, "{\"<platform>\":\"<socialId>\"} expected");
            foreach (KeyValuePair<string, JsonNode> kv in body)
            {
                string uid;
                if (world.Social.TryGetValue(kv.Key + ":" + Commands.JStr(kv.Value), out uid) && uid != me.Uid)
                    throw new CmdError(409, kv.Key + " " + Commands.JStr(kv.Value) + " belongs to another account");
            }
            foreach (KeyValuePair<string, JsonNode> kv in body)
                world.Social[kv.Key + ":" + Commands.JStr(kv.Value)] = me.Uid;
            return new JsonObject();
        }

        // GET -> {"<key>":"<value>",...}; POST {"<key>":"<value>",...} -> {}
        static JsonNode SaveValues(string method, Player me, JsonObject body)
        {
            JsonObject values = new JsonObject();
            if (method == "GET")
            {
                foreach (KeyValuePair<string, string> kv in me.Save)
                    values[kv.Key] = kv.Value;
                return values;
            }
            Only(method, "POST");
            foreach (KeyValuePair<string, JsonNode> kv in body)
                me.Save[kv.Key] = Commands.JStr(kv.Value);
            return values;
        }

        static int Count(string n)
        {
            int v;
            return int.TryParse(n, out v) && v > 0 ? Math.Min(v, 1000) : 100;
        }

        // GET /leaderboard/players?n= -> {"players":[{pos,pid,pn,l,cr,h,league,leaguelevel,ci,cn,ct}],"pos":caller's,"total"}
        JsonNode PlayersBoard(Player me, string n)
        {
            List<Player> ranked = world.Ranked();
            JsonArray list = new JsonArray();
            for (int i = 0; i < ranked.Count && i < Count(n); i++)
            {
                Player p = ranked[i];
                Clan k = Commands.ClanOf(world, p.ClanId);
                list.Add(new JsonObject
                {
                    ["pos"] = i + 1, ["pid"] = p.Uid, ["pn"] = p.Name, ["l"] = p.Level, ["cr"] = p.Crowns, ["h"] = p.Honor,
                    ["league"] = p.League, ["leaguelevel"] = p.LeagueLevel, ["ci"] = k?.Id ?? "", ["cn"] = k?.Name ?? "", ["ct"] = k?.Tag ?? ""
                });
            }
            return new JsonObject { ["players"] = list, ["pos"] = me == null ? 0 : ranked.IndexOf(me) + 1, ["total"] = ranked.Count };
        }

        // GET /leaderboard/clans?n= -> {"clans":[{pos,ci,cn,ct,ccr,ch,m,t,c,cbc,cic,cicc}],"pos":caller's clan,"total",
        // "hpct": next honor payout (Mondays 00:00 UTC)}
        JsonNode ClansBoard(Player me, string n, long now)
        {
            List<JsonObject> clans = new List<JsonObject>();
            foreach (Clan k in world.Clans.Values)
            {
                JsonObject j = Commands.ClanJson(world, k);
                j.Remove("roster");
                j.Remove("cd");
                clans.Add(j);
            }
            clans.Sort((a, b) =>
            {
                int ca = Commands.JInt(a["ccr"]), cb = Commands.JInt(b["ccr"]);
                return ca != cb ? cb.CompareTo(ca) : string.CompareOrdinal(Commands.JStr(a["ci"]), Commands.JStr(b["ci"]));
            });
            JsonArray list = new JsonArray();
            int pos = 0;
            for (int i = 0; i < clans.Count; i++)
            {
                clans[i]["pos"] = i + 1;
                if (me != null && Commands.JStr(clans[i]["ci"]) == me.ClanId)
                    pos = i + 1;
                if (i < Count(n))
                    list.Add(clans[i]);
            }
            long day = now / 86400, monday = (day + 3) % 7;
            return new JsonObject { ["clans"] = list, ["pos"] = pos, ["total"] = clans.Count, ["hpct"] = (day - monday + 7) * 86400 };
        }

        //---------------------------------------------------------------------------------------------
        // Commands

        JsonNode Command(Player me, string name, JsonObject body, long now, List<Action> after)
        {
            List<string> names = new List<string>();
            List<string[]> args = new List<string[]>();
            if (name == "CompoundCommand")
            {
                JsonArray parts = body["c"] as JsonArray;
                if (parts == null || parts.Count == 0)
                    throw new CmdError(400, "\"c\":[{cmd,a},...] expected");
                foreach (JsonNode part in parts)
                {
                    string inner = Commands.JStr(part?["cmd"]);
                    if (inner == "CompoundCommand")
                        throw new CmdError(400, "a compound inside a compound");
                    names.Add(inner);
                    args.Add(Args(part?["a"]));
                }
            }
            else
            {
                names.Add(name);
                args.Add(Args(body["a"]));
            }
            foreach (string n in names)
            {
                if (Commands.NotHere.Contains(n))
                    throw new CmdError(501, n + " is not a server command");
                if (!Commands.All.ContainsKey(n))
                    throw new CmdError(404, "no command " + n);
            }

            string saved = JsonSerializer.Serialize(world, copy);
            JsonArray answers = new JsonArray();
            try
            {
                me.Tick(now);
                for (int i = 0; i < names.Count; i++)
                {
                    Ctx c = new Ctx { S = this, W = world, P = me, A = args[i], Now = now };
                    answers.Add(Commands.All[names[i]](c));
                    after.AddRange(c.After);
                }
            }
            catch (Exception)
            {
                world = JsonSerializer.Deserialize<World>(saved, copy);
                after.Clear();
                throw;
            }
            return name == "CompoundCommand" ? new JsonArray(answers) : answers[0].DeepClone();
        }

        static string[] Args(JsonNode a)
        {
            if (a == null)
                return new string[0];
            JsonArray list = a as JsonArray;
            if (list == null)
                throw new CmdError(400, "\"a\" must be a list of strings");
            string[] args = new string[list.Count];
            for (int i = 0; i < list.Count; i++)
                args[i] = Commands.JStr(list[i]);
            return args;
        }

        //---------------------------------------------------------------------------------------------
        // Event socket: ws://127.0.0.1:<port>/socket?uid=<uid>&token=<token>, text frames {"event":name,"data":json}

        async Task Socket(HttpListenerContext ctx)
        {
            HttpListenerRequest req = ctx.Request;
            if (!req.IsWebSocketRequest)
                throw new CmdError(400, "a WebSocket request expected");
            string uid = req.QueryString["uid"] ?? req.Headers[HeaderId], token = req.QueryString["token"] ?? req.Headers[HeaderToken];
            lock (gate)
            {
                Player p = world.Find(uid);
                if (p == null || string.IsNullOrEmpty(token) || p.Token != token)
                    throw new CmdError(401, "no or wrong credentials");
            }
            WebSocket ws = (await ctx.AcceptWebSocketAsync(null)).WebSocket;
            Conn conn = new Conn { Uid = uid, Ws = ws };
            lock (gate)
                conns.Add(conn);
            _ = Task.Run(() => SendLoop(conn));
            if (Log != null)
                Log("socket open " + uid);
            List<string> history;
            lock (gate)
                history = new List<string>(chat);
            Send(conn, "ChatHistory", new JsonObject { ["m"] = Messages(history) });
            SendClanChat(uid);

            byte[] buffer = new byte[16384];
            MemoryStream message = new MemoryStream();
            try
            {
                while (ws.State == WebSocketState.Open)
                {
                    WebSocketReceiveResult r = await ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (r.MessageType == WebSocketMessageType.Close)
                    {
                        await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                        break;
                    }
                    message.Write(buffer, 0, r.Count);
                    if (!r.EndOfMessage)
                        continue;
                    if (r.MessageType == WebSocketMessageType.Text)
                        OnEvent(conn, Encoding.UTF8.GetString(message.ToArray()));
                    message.SetLength(0);
                }
            }
            catch (Exception) { }
            finally
            {
                lock (gate)
                    conns.Remove(conn);
                conn.Out.Writer.TryComplete();
                ws.Dispose();
                if (Log != null)
                    Log("socket closed " + uid);
            }
        }

        static JsonArray Messages(List<string> texts)
        {
            JsonArray list = new JsonArray();
            foreach (string t in texts)
                list.Add(JsonNode.Parse(t));
            return list;
        }

        // game -> server events: NodeUpdate {i,m{x,y},n{o,l,ua}} and DebugCreateMove {..} (stored, then relayed to the
        // other players who have moves notifications on), PlayTime {i}, MovesNotifications {on}, ChatMessage <message>
        // (relayed to everyone connected) and ClanChatMessage <message> (relayed to the sender's clan)
        void OnEvent(Conn from, string text)
        {
            JsonNode frame;
            try
            {
                frame = JsonNode.Parse(text);
            }
            catch (JsonException)
            {
                return;
            }
            string ev = Commands.JStr(frame?["event"]);
            JsonNode data = frame?["data"];
            List<string> to = new List<string>();
            lock (gate)
            {
                Player me = world.Find(from.Uid);
                if (me == null)
                    return;
                long now = Now();
                me.LastSeen = now;
                switch (ev)
                {
                    case "NodeUpdate":
                        Player who = world.Find(Commands.JStr(data?["i"]));
                        if (who != null)
                        {
                            if (data["m"] != null)
                            {
                                who.MapX = Commands.JInt(data["m"]["x"]);
                                who.MapY = Commands.JInt(data["m"]["y"]);
                            }
                            JsonNode n = data["n"];
                            if (n?["o"] != null)
                                who.OnlineUntil = Commands.JInt(n["o"]);
                            if (n?["l"] != null && who == me)
                                who.Level = Commands.JInt(n["l"]);
                            if (n?["ua"] != null)
                                who.UnderAttackUntil = Commands.JInt(n["ua"]);
                        }
                        goto case "DebugCreateMove";
                    case "DebugCreateMove":
                        foreach (Player p in world.Players.Values)
                            if (p != me && p.MovesOn)
                                to.Add(p.Uid);
                        break;
                    case "PlayTime":
                        me.LastPlayTime = now;
                        break;
                    case "MovesNotifications":
                        bool on;
                        me.MovesOn = data is JsonValue v && v.TryGetValue(out on) ? on : Commands.JStr(data?["on"]) == "true";
                        break;
                    case "ChatMessage":
                        LearnFromChat(me, data);
                        Keep(chat, data);
                        foreach (Player p in world.Players.Values)
                            to.Add(p.Uid);
                        break;
                    case "ClanChatMessage":
                        Clan k = Commands.ClanOf(world, me.ClanId);
                        if (k == null)
                            return;
                        LearnFromChat(me, data);
                        List<string> kept;
                        if (!clanChat.TryGetValue(k.Id, out kept))
                            clanChat[k.Id] = kept = new List<string>();
                        Keep(kept, data);
                        foreach (Member m in k.Members)
                            to.Add(m.Uid);
                        break;
                    default:
                        if (Log != null)
                            Log("socket event not handled: " + ev);
                        return;
                }
                if (to.Count > 0)
                    Emit(to, ev, data);
            }
        }

        void Keep(List<string> kept, JsonNode message)
        {
            kept.Add(message == null ? "null" : message.ToJsonString());
            if (kept.Count > ChatKept)
                kept.RemoveAt(0);
        }

        // The chat message's payload.player {playerID,playerName,playerLevel,playerCrown,playerHonor,league,leaguelevel}
        static void LearnFromChat(Player me, JsonNode message)
        {
            JsonNode pl = message?["payload"]?["player"];
            if (pl == null || Commands.JStr(pl["playerID"]) != me.Uid)
                return;
            JsonObject pi = new JsonObject();
            string[,] names = { { "playerName", "pn" }, { "playerLevel", "l" }, { "playerCrown", "cr" }, { "playerHonor", "h" }, { "league", "league" }, { "leaguelevel", "leaguelevel" } };
            for (int i = 0; i < names.GetLength(0); i++)
                if (pl[names[i, 0]] != null)
                    pi[names[i, 1]] = pl[names[i, 0]].DeepClone();
            Commands.Learn(me, pi);
        }

        // "ClanChatHistory" {"ci":clanId ("" = none),"m":[messages]} to the player's sockets (on connect and clan changes)
        internal void SendClanChat(string uid)
        {
            JsonObject data;
            lock (gate)
            {
                Player p = world.Find(uid);
                Clan k = p == null ? null : Commands.ClanOf(world, p.ClanId);
                List<string> kept = null;
                if (k != null)
                    clanChat.TryGetValue(k.Id, out kept);
                data = new JsonObject { ["ci"] = k?.Id ?? "", ["m"] = Messages(kept ?? new List<string>()) };
            }
            Emit(new List<string> { uid }, "ClanChatHistory", data);
        }

        // Sends the event to every socket of those players
        internal void Emit(List<string> uids, string ev, JsonNode data)
        {
            List<Conn> targets = new List<Conn>();
            lock (gate)
                foreach (Conn c in conns)
                    if (uids.Contains(c.Uid))
                        targets.Add(c);
            foreach (Conn c in targets)
                Send(c, ev, data);
        }

        // Frames leave in the order they were queued
        static void Send(Conn c, string ev, JsonNode data)
        {
            JsonObject frame = new JsonObject { ["event"] = ev, ["data"] = data?.DeepClone() };
            c.Out.Writer.TryWrite(Encoding.UTF8.GetBytes(frame.ToJsonString()));
        }

        static async Task SendLoop(Conn c)
        {
            try
            {
                await foreach (byte[] bytes in c.Out.Reader.ReadAllAsync())
                    if (c.Ws.State == WebSocketState.Open)
                        await c.Ws.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None);
            }
            catch (Exception) { }
        }
    }
}
