using System;
using System.Collections.Generic;
using SimpleJSON;
using SocketIO;
using UnityEngine;
using Warlanders.Networking;

namespace Prot2D.Game
{
    /*
     * WIRE FORMAT between the game and its server (HTTP/1.1 and one WebSocket, JSON text in UTF-8)
     * ---------------------------------------------------------------------------------------------------------------
     * Address: Warlanders.Networking.URL. The environment variable GAME_SERVER_URL, else the line "server=<url>" of
     *   StreamingAssets/config.txt (shipped: server=http://127.0.0.1:47820). URL.setServer(url) re-points every route
     *   but /domain (for the domain that /domain answers).
     * Credentials: every HTTP request carries the headers "X-Player-Id: <uid>" and "X-Token: <token>" once the game has
     *   them (GameClient.setCredentials; kept in PlayerPrefs). Requests send "Accept: application/json"; bodies are JSON.
     *
     * HTTP routes (GameClient + URL):
     *   GET  /status                       -> {"v":gameVersion,"mct":maintenanceEndSec (0 = none),"s":serverNowSec,
     *                                          "tplv":bigMapTemplateVersion}                        (GetServerStatus)
     *   GET  /domain                       -> {"h":host,"url":"http://host:port","p":port,"prod":0|1} (GetDomainAction)
     *   GET  /time                         -> {"s":serverNowSec,"ms":serverNowMs}             (LatencyMeasureAction)
     *   GET  /starting-pvp-level/<lvl>     -> {"token","uid"} of a NEW account that starts at that level (sign-up);
     *                                          404 for a level the server has no start for       (StartingPVPLevelAction)
     *   GET  /credentials?type=<platform>&id=<socialId> -> {"token","uid"} linked to that social id; 404 none (RequestCredentials)
     *   POST /credentials/type  + header "X-HTTP-Method-Override: PUT", body {"<platform>":"<socialId>"}
     *                                      -> {} links the social id to the caller's account   (PutCredentials)
     *   The server answers every POST carrying X-HTTP-Method-Override as that method.
     *   Used by the start tasks and SaveSys (address URL.getServer() + route):
     *   POST /signup  body {"name":...}      -> {"token","uid"} of a new account                     (SignUpTask)
     *   POST /login                          -> {"uid","ua":underAttackEndSec (0 = not under attack)}  (LoginTask)
     *   GET  /savesys -> {"<key>":"<value>",...};  POST /savesys body {"<key>":"<value>",...} -> {}  (SaveSys.Mode.LocalAndServer)
     *
     * Commands (Client.sendCmd; GetPlayerGameState and GetReplay never reach the server: LocalSendCmd reads files):
     *   POST /cmd/<CMD name>   body {"a":["arg0","arg1",...]}
     *     "a" = sendCmd's string arguments in order, always strings (arguments that hold JSON stay JSON text).
     *   POST /cmd/CompoundCommand   body {"c":[{"cmd":"<first name>","a":[...]},{"cmd":"<second name>","a":[...]}]}
     *     both run in order, all or nothing -> 200 [[answer1, answer2]] (CMDCheck.CompoundCommand reads [0][0], [0][1]).
     *   Status of an answer:
     *     200  the JSON answer of the command (below); {} where nothing is read.
     *     412  {"error":"<message>","code":<TID int of the text to show>}: the player's state on the server does not
     *          allow the command (not enough resources, unknown id, ...): the game shows the "server mismatch" dialog
     *          whose Reload button reloads the game (CMDCheck.resHandler).
     *     401  no or wrong credentials; 404 unknown command name; 400 malformed arguments; 501 a command the server
     *          does not do. The game only logs these (callbacks see success() == false).
     *   A timeout or a refused connection reaches the game as a 408 / 417 made by the client itself.
     *   Every answer goes to CMDCheck(cmd, owner) (owner may be null), then to the callback when one was given.
     *
     *   Arguments -> what the answer must hold. Only the fields named are read (by CMDCheck or the callback); {} is a
     *   valid answer for every command not listed with fields. "*" = no sender in src yet: its arguments are the future
     *   sender's choice. CMDCheck compares the ids, levels and times it reads with the game's own and logs mismatches.
     *   Buildings/traps/obstacles
     *     *BuyBuilding                           -> {"b":{"i":newServerId,"ct":completeSec}[,"du":{"i","t","is":[..]} army camp]}
     *                                               (the game replaces the entity's own id with b.i)
     *     *UpgradeBuilding                       -> {"b":{"i","ct"},"ct"[,"du"]}
     *     *CancelConstruction                    -> {"b":{"i","t","l"}} (l 0 = the building was removed)
     *     *FinishNowBuilding, *FinishNowTrap     -> {"i","t","l","ct":0}
     *     *BuyTrap                               -> {"t":{"i":newServerId,"ct"}} (id replaced as for BuyBuilding)
     *     *UpgradeTrap -> {"t":{"i","ct"},"ct"};  *CancelTrap -> {"t":{"i","t","l"}};  *MoveTrap -> {"t":[{"i","x","y"}]}
     *     MoveBuilding ("[{i,x,y},...]")         -> {"b":[{"i","x","y"},...]} (the positions stored)
     *     CMD_NEW_BUILDING / CMD_NEW_TRAP (same "[{i,x,y},...]" after a drag) = move buildings / traps; {} (no check)
     *     UpgradeMultipleBuildings ("[ids]")     -> {}
     *     *ClearObstacle -> {"i","e":{"ct"}};  *CancelClearing -> {"e":{"i"}};  *FinishNowClearing -> {}
     *     CollectResources (buildingId, amount)  -> {"i","b":{"v":volume left in the collector}}
     *   Production/research
     *     TrainUnit (barrackId, unitTid[, count]), CancelUnitProduction ({"i","u":...})
     *                                            -> {"i","aq":[{"i":barrackId,"ct","tl":secLeftFirstUnit}],"q":[one per unit kind queued]}
     *     FinishNowTrainUnit (id), FinishNowTrainMana (id) -> {}
     *     *TrainMana, *CancelManaProduction      -> {"i","rq":[{"i","ct","tl","n":units left}]}
     *     Research (labId, tid, newLevel, tidType), FinishNowResearch (labId, tid, level, tidType, remainingSec) -> {}
     *     *UpgradeUnit, *UpgradeSpell            -> {"i","rq":[{"i":labId,"t","l","ct"}]}
     *     *FinishNowUpgradeUnit, *FinishNowUpgradeSpell -> {"i","ri":[{"t","l"}]}
     *     ChangeDefenseArmyTid (campId, unitTid), RemoveUnit ("[{ty,t,l,c}]"), KickOutSupportUnits ("[...]"),
     *     SetHero (5 hero tids)                  -> {}
     *     *EquipSpell, *UnEquipSpell             -> {"se":[spellTid,...]} in equip order
     *   Resources/shop/cards/energy
     *     BuyResources (resTid, amount), AddResource (cost, 0, gems, 0) -> {}
     *     CollectHonor (index)                   -> {"h":{"p":points,"c":collectables}}
     *     *BuyShield, *RemoveShield              -> {"sct":shieldCompleteSec}
     *     BuyMagicDust (amount), BuyChest / BuyChestMagicDust (cost, chestType), AddCards / RemoveCards ({"<tid>":n}),
     *     ChestsQuality ({"sq","ar":[...]}), OfferEvent (offerTid), RefillEnergy (), FinishNowEnergy (lostSec) -> {}
     *     DeductEnergy ()                        -> {"e":{"s":max,"ct":rechargeSec,"v":current,"c":boosterMax}}
     *   Battle/replays/progress
     *     EndBattle (battle JSON {ai,di,r,an,...}) -> {"r":newRankPosition}
     *     SetReplaysState (state, replayId...)   -> {"ry":[{"i":replayId,"s":state},...]}
     *     StartScout (json), BanditCampaign ({"ar":...}), FinishTutorial (name), ClaimAchievement (name),
     *     ClaimDailyAchievement (name, nowSec, gold, stones), ReportBadBehaviour ({reporterId,reporteeId,msg,msgDate}) -> {}
     *     GetAttackGameState (json)              -> an opponent's game state (dead code in src)
     *   Clans (callbacks; 200 = done)
     *     RequestClanInfo (clanId)               -> {"c":clan} (clan as read by ClanInfo(JSONNode)); {} = no such clan
     *     JoinClan (clanId, pid, name, crowns, honor, level), LeaveClan (clanId, memberId: self = leave, other = kick),
     *     ChangeClanRole (clanId, memberId, role), ChangeClanInfo (clanId, desc, country, reqCrowns, type) -> {}
     *     CheckTagAvailable (tag)                -> {"status": <0 taken, >=0 free}
     *     CreateClan (pid, name, crowns, honor, level, clanName, desc, country, reqCrowns, tag, bannerColor, symbol,
     *                 symbolColor, type)         -> {"result":{"ci":newClanId}}
     *     RequestSuggestedClanList (crowns), SearchForAlliance (text) -> {"c":[clan,...]}
     *   Daily quests (register = {"t","c","d","n","cc","mc","cl","cr","rr","ra","s"}, see CMD) -> {}
     *     DailyQuestUpdate (slot, register), DailyQuestClaim (slot, crowns, "gold"|"stones", amount, register: a quest
     *     is claimed once), DailyQuestSkip (slot, skipCt, register: no other skip before skipCt), DailyQuestReward
     *     (gems, questsClaimed)
     *   Tournaments and showdowns (callbacks). Places ("pos", the caller's and each player's) count from 0 = first;
     *     -1 = the caller is not on the board. Only a join enters one; a join while in one answers that one.
     *     TournamentJoin (league tid, league level) -> the tournament as TournamentData.Read reads it ({"id","league",
     *       "leaguelevel","ct":completeSec,"pos","score","completed":0|1,"totalplayers"}, plus "players" as below)
     *     ShowdownJoin (bracket)                 -> the showdown as ShowdownLogData.Read reads it ({"id","bracket","ct",
     *       "pos","score","stars","state":0 waiting|1 started|2 finished,"openpositions","joined":sec,"opponentsattacked":
     *       [{"id","stars","destroyed"}]}, plus "players" as below)
     *     ShowdownLeave (showdownId)             -> {}; 412 once it has started
     *   Boards (callbacks): TournamentLeaderboard (id) -> as TournamentLeaderboardData.Read reads (the tournament and
     *     "players":[{"id","name","level","pos","score","tournamentid"}]); ShowdownLeaderboard (id) -> as
     *     ShowdownLeaderboardData.Read reads (the showdown and "players":[{"id","name","level","pos","score","stars",
     *     "showdownid","mapid"}]); ShowdownBattleLeaderboard (id) -> ShowdownBatteLogLeaderboardData.Read; {} = none.
     *
     * Socket (Client.Socket, SocketIO stand-in): WebSocket ws://<server host:port>/socket?uid=<uid>&token=<token>,
     *   every text frame one event {"event":name,"data":json}, both ways.
     *   game -> server: Client.emitCmd(CMD, json) = event <CMD name> with the JSON: NodeUpdate {"i":pid,"m":{"x","y"},
     *     "n":{...}}, PlayTime {"i":pid}, DebugCreateMove {move}; "MovesNotifications" {"on":true|false} = whether the
     *     server sends this player the big-map moves of others (Client.turnBigMapMovesNotificationsOn).
     *   server -> game: "LeaveClan:<clan tag>" {"ci":clanId,"pid":playerId} when a member leaves or is kicked (the
     *     game acts when pid is itself); chat events are relayed to the players they are for.
     * ---------------------------------------------------------------------------------------------------------------
     */
    public static class Client
    {
        private const String SOCKET_OBJECT_NAME = "SocketIO";
        private const String MOVES_NOTIFICATIONS_EVENT = "MovesNotifications";
        private const float LATENCY_MEASURE_PERIOD_SEC = 5f;
        private const int LATENCY_SAMPLES = 10;

        private static GameClient gameClient;
        private static GameClientStatus status;
        private static SocketIOComponent socket;

        // First command of a compound, waiting for the second one (sent alone in the next frame if none comes)
        private static bool waitingForCompound;
        private static CMD compoundCmd;
        private static object compoundObj;
        private static string[] compoundArgs;
        private static int compoundSerial;

        private static bool bigMapMovesNotificationsOn = true;

        private static List<int> latencySamples = new List<int>(LATENCY_SAMPLES);
        private static bool measuringLatency;
        private static bool latencyMeasured;
        private static float lastLatencyMeasureSec;

        //---------------------------------------------------------------------------------------------
        // Connection
        //---------------------------------------------------------------------------------------------

        public static GameClient GameClient
        {
            get
            {
                if (gameClient == null)
                {
                    gameClient = new GameClient();
                }
                return gameClient;
            }
        }

        public static GameClientStatus Status
        {
            get
            {
                if (status == null)
                {
                    GameClientDispatcher.ensure();
                    status = new GameClientStatus();
                    GameClientDispatcher.OnApplicationQuitting += status.aboutToDisconnect;
                }
                return status;
            }
        }

        // The socket of the server's events; its address follows the server and the credentials until it connects
        public static SocketIOComponent Socket
        {
            get
            {
                if (socket == null)
                {
                    GameObject go = new GameObject(SOCKET_OBJECT_NAME);
                    UnityEngine.Object.DontDestroyOnLoad(go);
                    socket = go.AddComponent<SocketIOComponent>();
                }
                if (!socket.IsConnected)
                {
                    socket.url = getSocketURL();
                }
                return socket;
            }
        }

        public static bool hasCredentials()
        {
            return GameClient.hasCredentials();
        }

        private static String getSocketURL()
        {
            String url = URL.SOCKET;
            if (hasCredentials())
            {
                url += "?uid=" + Uri.EscapeDataString(GameClient.getID()) + "&token=" + Uri.EscapeDataString(GameClient.getToken());
            }
            return url;
        }

        //---------------------------------------------------------------------------------------------
        // Commands
        //---------------------------------------------------------------------------------------------

        public static ClientAction sendCmd(CMD cmd, params string[] args)
        {
            return sendCmd(cmd, null, null, args);
        }

        public static ClientAction sendCmd(CMD cmd, object obj, params string[] args)
        {
            return sendCmd(cmd, obj, null, args);
        }

        public static ClientAction sendCmd(CMD cmd, Action<ClientAction> onCmdComplete, params string[] args)
        {
            return sendCmd(cmd, null, onCmdComplete, args);
        }

        // The answer goes to CMDCheck(cmd, obj) and then to onCmdComplete, on the main thread
        public static ClientAction sendCmd(CMD cmd, object obj, Action<ClientAction> onCmdComplete, params string[] args)
        {
            if (args == null)
            {
                args = new string[0];
            }
            Route route = new Route(new CMDCheck(cmd, obj), onCmdComplete);
            ClientAction action;
            if (cmd == CMD.GetPlayerGameState || cmd == CMD.GetReplay)
            {
                action = new LocalSendCmd(new GameClient(), cmd, route.onComplete, args);
            }
            else
            {
                action = new RemoteSendCmd(new GameClient(), cmd, route.onComplete, args);
            }
            action.send();
            return action;
        }

        // The first call keeps the command; the next one sends both as one CompoundCommand (each answer checked by its
        // own CMDCheck). A first command left alone is sent by itself in the next frame.
        public static void compoundCommand(CMD cmd, object obj, params string[] args)
        {
            if (args == null)
            {
                args = new string[0];
            }

            if (!waitingForCompound)
            {
                waitingForCompound = true;
                compoundCmd = cmd;
                compoundObj = obj;
                compoundArgs = args;
                int serial = ++compoundSerial;
                GameClientDispatcher.ensure();
                GameClientDispatcher.post(() => sendCompoundAlone(serial));
                return;
            }

            waitingForCompound = false;
            CMDCheck[] checks = new CMDCheck[] { new CMDCheck(compoundCmd, compoundObj), new CMDCheck(cmd, obj) };
            GameClient client = new GameClient();
            RemoteSendCmd first = new RemoteSendCmd(client, compoundCmd, null, compoundArgs);
            RemoteSendCmd second = new RemoteSendCmd(client, cmd, null, args);
            compoundObj = null;
            compoundArgs = null;

            Route route = new Route(new CMDCheck(CMD.CompoundCommand, checks), null);
            new RemoteSendCmd(client, first, second, route.onComplete).send();
        }

        public static bool isWaitingForCompound()
        {
            return waitingForCompound;
        }

        private static void sendCompoundAlone(int serial)
        {
            if (!waitingForCompound || serial != compoundSerial)
            {
                return;
            }
            waitingForCompound = false;
            object obj = compoundObj;
            string[] args = compoundArgs;
            compoundObj = null;
            compoundArgs = null;
            sendCmd(compoundCmd, obj, args);
        }

        // Sends the event <cmd name> with the JSON over the socket (kept until the socket connects)
        public static void emitCmd(CMD cmd, string json)
        {
            Socket.Emit(cmd.CMDToString(), json);
        }

        // Debug: a new account that starts at a PvP level; its credentials replace the current ones on success
        public static ClientAction startingPVPLevel(int lvl, Action<ClientAction> onCmdComplete)
        {
            ClientAction action = new StartingPVPLevelAction(new GameClient(), lvl, onCmdComplete);
            action.send();
            return action;
        }

        // Whether the server sends the big-map moves of other players (off while attacking)
        public static void turnBigMapMovesNotificationsOn(bool on)
        {
            if (bigMapMovesNotificationsOn == on)
            {
                return;
            }
            bigMapMovesNotificationsOn = on;
            JSONNode data = new JSONClass();
            data["on"].AsBool = on;
            Socket.Emit(MOVES_NOTIFICATIONS_EVENT, data);
        }

        //---------------------------------------------------------------------------------------------
        // Latency
        //---------------------------------------------------------------------------------------------

        // Average round trip of the last server-time requests in ms (0 before the first answer). Asking for it measures
        // again every few seconds.
        public static int getLatencyAvg()
        {
            float now = Time.realtimeSinceStartup;
            if (!measuringLatency && (!latencyMeasured || now - lastLatencyMeasureSec >= LATENCY_MEASURE_PERIOD_SEC))
            {
                measuringLatency = true;
                latencyMeasured = true;
                lastLatencyMeasureSec = now;
                try
                {
                    new LatencyMeasureAction(new GameClient(), onLatencyMeasured).send();
                }
                catch (Exception e)
                {
                    measuringLatency = false;
                    Debug.LogException(e);
                }
            }

            if (latencySamples.Count == 0)
            {
                return 0;
            }
            int sum = 0;
            for (int i = 0; i < latencySamples.Count; i++)
            {
                sum += latencySamples[i];
            }
            return sum / latencySamples.Count;
        }

        private static void onLatencyMeasured(ClientAction action)
        {
            measuringLatency = false;
            if (latencySamples.Count == LATENCY_SAMPLES)
            {
                latencySamples.RemoveAt(0);
            }
            latencySamples.Add(((LatencyMeasureAction)action).getLatencyMS());
        }

        //---------------------------------------------------------------------------------------------

        // Where an answer goes: the command's check first, then the caller's callback
        private class Route
        {
            private CMDCheck check;
            private Action<ClientAction> callback;

            public Route(CMDCheck check, Action<ClientAction> callback)
            {
                this.check = check;
                this.callback = callback;
            }

            public void onComplete(ClientAction action)
            {
                if (action.IsCanceled)
                {
                    return;
                }
                try
                {
                    check.resHandler(action);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                if (callback != null)
                {
                    callback(action);
                }
            }
        }
    }
}
