/*
 * Stand-in for the game's server: a small program on 127.0.0.1 that answers the game client's HTTP requests and
 * commands and relays its socket events, keeping every player, clan and board in memory (nothing is written to disk).
 * The wire format is the client's (top of src/Prot2D/Game/Client.cs). Server (Server.cs) can also be started
 * in-process: new Server().Start(port) ... Stop().
 *
 * Usage: dotnet GameServer.dll [--port N | N] [--version V] [--map-version V] [--maintenance-until UNIXSEC]
 *   Without a port: the port of GAME_SERVER_URL, else of the "server=" line of src/StreamingAssets/config.txt (looked
 *   for from the current folder and the program's folder upwards), else 47820.
 *
 * Credentials: headers X-Player-Id and X-Token (401 without them where they are needed). A POST with
 * X-HTTP-Method-Override is taken as that method. Errors answer {"error":message,"code":TID of the text to show}.
 *   GET  /status                    {"v","mct","s","tplv"}           GET /domain {"h","url","p","prod":0}
 *   GET  /time                      {"s","ms"}
 *   GET  /starting-pvp-level/<lvl>  {"token","uid"} of a new account at that level (404 for a level without a start)
 *   POST /signup {"name"}           {"token","uid"} of a new account
 *   POST /login [{pi fields}]       {"uid","ua":under attack until (0 = not)}; PlayerInfo fields in the body are kept
 *   GET  /credentials?type=&id=     {"token","uid"} linked to the social id (404 none)
 *   PUT  /credentials/type {"<platform>":"<socialId>"}   {} (409 when linked to another account)
 *   GET  /save, /savesys            {"key":"value",...}     POST /save, /savesys {"key":"value",...} -> {}
 *   GET  /leaderboard/players?n=    players by crowns;  GET /leaderboard/clans?n= clans by crowns (see Server.cs)
 *   POST /cmd/<CMD name> {"a":[..]} the command's answer (Commands.cs); /cmd/CompoundCommand {"c":[{cmd,a},..]}
 *                                   -> [[answer1, answer2]], all or nothing. 412 = the held state does not allow it,
 *                                   400 bad arguments, 404 unknown name, 501 a name that never comes here.
 *     Daily quests: DailyQuestUpdate (slot, register), DailyQuestClaim (slot, crowns, "gold"|"stones", amount, register),
 *       DailyQuestSkip (slot, skipCt, register), DailyQuestReward (gems, questsClaimed) -> {}; registers kept per slot.
 *     TournamentJoin (league, leagueLevel) -> the tournament with its board; ShowdownJoin (bracket) -> the showdown with
 *       its board; ShowdownLeave (id) -> {} (412 once started). Only these enter or leave: TournamentLeaderboard (id),
 *       ShowdownLeaderboard (id) and ShowdownBattleLeaderboard (id) only show ({} = none). "pos" counts from 0 = first
 *       (-1 = the caller is not on it), as the game does; the HTTP leaderboards above count from 1.
 * Socket: ws://127.0.0.1:<port>/socket?uid=&token=, text frames {"event":name,"data":json} both ways.
 *   game -> server: NodeUpdate, DebugCreateMove (relayed to the other players whose MovesNotifications are on),
 *     PlayTime, MovesNotifications {"on"}, ChatMessage <message> (relayed to every connected player, sender included),
 *     ClanChatMessage <message> (relayed to the sender's clan).
 *   server -> game: ChatHistory {"m":[last messages]} on connect; ClanChatHistory {"ci","m"} on connect and when the
 *     player's clan changes; "LeaveClan:<tag>" {"ci","pid"} to the clan's members when a member leaves or is kicked;
 *     the relayed events above under their own names.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace GameServer
{
    static class Program
    {
        const int DEFAULT_PORT = 47820;

        static int Main(string[] args)
        {
            Server server = new Server { Log = Console.WriteLine };
            int port = -1;
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    string next = i + 1 < args.Length ? args[i + 1] : null;
                    switch (args[i])
                    {
                        case "--port": port = int.Parse(next); i++; break;
                        case "--version": server.GameVersion = next; i++; break;
                        case "--map-version": server.MapVersion = next; i++; break;
                        case "--maintenance-until": server.MaintenanceEndSec = long.Parse(next); i++; break;
                        default: port = int.Parse(args[i]); break;
                    }
                }
            }
            catch (Exception)
            {
                Console.Error.WriteLine("usage: GameServer [--port N | N] [--version V] [--map-version V] [--maintenance-until UNIXSEC]");
                return 2;
            }
            if (port < 0)
                port = PortFromSetting();

            server.Start(port);
            Console.WriteLine("Game server stand-in on " + server.Url);
            ManualResetEventSlim done = new ManualResetEventSlim();
            Console.CancelKeyPress += (o, e) => { e.Cancel = true; done.Set(); };
            using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; done.Set(); }))
                done.Wait();
            server.Stop();
            return 0;
        }

        static int PortFromSetting()
        {
            string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            if (string.IsNullOrEmpty(url))
                url = SettingFromConfig(Directory.GetCurrentDirectory()) ?? SettingFromConfig(AppContext.BaseDirectory);
            Uri uri;
            return url != null && Uri.TryCreate(url.Trim(), UriKind.Absolute, out uri) ? uri.Port : DEFAULT_PORT;
        }

        // The "server=" line of src/StreamingAssets/config.txt in dir or a folder above it
        static string SettingFromConfig(string dir)
        {
            for (DirectoryInfo d = new DirectoryInfo(dir); d != null; d = d.Parent)
            {
                string path = Path.Combine(d.FullName, "src", "StreamingAssets", "config.txt");
                if (!File.Exists(path))
                    continue;
                foreach (string line in File.ReadAllLines(path))
                {
                    int eq = line.IndexOf('=');
                    if (!line.TrimStart().StartsWith("#") && eq > 0 && line.Substring(0, eq).Trim() == "server")
                        return line.Substring(eq + 1);
                }
            }
            return null;
        }
    }
}
