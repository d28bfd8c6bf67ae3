/*
 * Wraps each client request to the server as an action object whose outcome is reported through a
 * completion event. A subclass's send() issues a GET or POST through the shared GameClient and
 * passes its own handler as the callback. The handler stores the Response through setResponseWWW,
 * may parse the body into a JSONNode for later getters, and then calls onCmdComplete to raise
 * OnActionComplete with the action itself. The status predicates and getters read that stored
 * state, so callers should use them only inside or after the completion callback. LocalSendCmd can
 * build a Response locally instead of using the network, and then completes before send() returns.
 */
using System;
using System.IO;
using System.Net;
using SimpleJSON;
using UnityEngine;
using System.Collections.Generic;
using Prot2D.Replay;
using Warlanders.Networking;
using Warlanders.Networking.Logger;

namespace Prot2D.Game
{
    // Responsible for asynchronous cmd handle
    public abstract class ClientAction        
    {
        /// <summary>
        /// Raised once per request, by onCmdComplete, with this action as the argument so one
        /// listener can serve several actions.
        /// </summary>
        public event Action<ClientAction> OnActionComplete;

        /// <summary>
        /// Shared transport; cancel() and getProgress() act on it directly, so they affect whatever
        /// request the client is currently running.
        /// </summary>
        protected GameClient client;
        public abstract void send();
        public Response Response { get; protected set; }
        public bool IsCanceled { get; private set; }

        public ClientAction(GameClient client, Action<ClientAction> onCmdComplete)
        {
            this.client = client;
            // The constructor's callback is the first subscriber; dispose() removes it along with
            // any added later.
            OnActionComplete += onCmdComplete;
        }

        /// <summary>
        /// Stores the response for the status predicates and returns its Succeeded flag, so callers
        /// can branch on it without reading Response again.
        /// </summary>
        public bool setResponseWWW(Response response)
        {
            Response = response;
            return response.Succeeded;
        }
        
        /// <summary>
        /// Counts both 200 and 302 as success; any other code, including other 2xx values, returns
        /// false.
        /// </summary>
        public bool success()
        {
            return Response.Metadata.StatusCode == HttpStatusCode.OK || Response.Metadata.StatusCode == HttpStatusCode.Found;
        }

        public bool conflict()
        {
            return Response.Metadata.StatusCode == HttpStatusCode.Conflict;
        }


        public bool badGateway()
        {
            return Response.Metadata.StatusCode == HttpStatusCode.BadGateway;
        }

        public bool notImplemented()
        {
            return Response.Metadata.StatusCode == HttpStatusCode.NotImplemented;
        }

        public bool recvFailure()
        {
            return Response.Metadata.StatusCode == HttpStatusCode.ExpectationFailed;
        }

        public bool timeOut()
        {
            return Response.Metadata.StatusCode == HttpStatusCode.RequestTimeout || Response.Metadata.StatusCode == HttpStatusCode.GatewayTimeout;
        }

        public bool notFound()
        {
            return Response.Metadata.StatusCode == HttpStatusCode.NotFound;
        }

        /// <summary>
        /// Compares the numeric code, so the value needs no named HttpStatusCode member.
        /// </summary>
        public bool userBanned()
        {
            return (int)Response.Metadata.StatusCode == 423;
        }

        public bool internalServerError()
        {
            return Response.Metadata.StatusCode == HttpStatusCode.InternalServerError;
        }

        public bool serviceUnavailable()
        {
            return Response.Metadata.StatusCode == HttpStatusCode.ServiceUnavailable;
        }

        public bool isPreconditionFailed()
        {
            return Response.Metadata.StatusCode == HttpStatusCode.PreconditionFailed;
        }

        public bool teapot()
        {
            return (int)Response.Metadata.StatusCode == 418;
        }


        /// <summary>
        /// Does nothing when no listener is subscribed, for example after dispose().
        /// </summary>
        protected void onCmdComplete()
        {
            if (OnActionComplete != null)
            {
                OnActionComplete(this);
            }
        }

        /// <summary>
        /// The flag is set after the client is told to cancel; nothing here raises
        /// OnActionComplete, so listeners hear of the cancel only if the client still calls the
        /// handler.
        /// </summary>
        public void cancel()
        {
            client.cancel();
            IsCanceled = true;
        }

        public float getProgress()
        {
            return client.getProgress();
        }
        
        public void dispose()
        {
            OnActionComplete = null;
        }
    }

    public class GetServerStatus : ClientAction
    {
        /// <summary>
        /// Holds the parsed body; it stays null until the reply arrives, so the getters below must
        /// wait for completion.
        /// </summary>
        private JSONNode response;

        public GetServerStatus(GameClient client, Action<ClientAction> onCmdComplete) : base(client, onCmdComplete)
        {
        }

        public override void send()
        {
            client.GET(URL.SERVER_STATUS, null, onRequestCompleteHandler);
        }

        private void onRequestCompleteHandler(Response response)
        {
            setResponseWWW(response);
            // The body is parsed whether or not the request succeeded, so the getters read
            // whatever JSON an error reply carried.
            this.response = JSONNode.Parse(response.Result);
            onCmdComplete();
        }

        public string getGameVersion()
        {
            // Each getter reads one short key from the parsed JSON, here "v", below "mct", "s" and
            // "tplv"; AsInt applies SimpleJSON's number conversion to the stored value.
            return response["v"].Value;
        }

        public int getServerMaintenanceCT()
        {
            return response["mct"].AsInt;
        }

        public int getServerTimeSec()
        {
            return response["s"].AsInt;
        }

        public string getBigMapVersion()
        {
            return response["tplv"].Value;
        }
    }

    public class GetDomainAction : ClientAction
    {
        private JSONNode response;

        public GetDomainAction(GameClient client, Action<ClientAction> onCmdComplete) : base(client, onCmdComplete)
        {
        }

        public override void send()
        {
            // Same flow as GetServerStatus: the parsed body feeds the host, URL, production flag
            // and port getters.
            client.GET(URL.REMOTE_SERVER_SELECTOR, null, onRequestCompleteHandler);
        }

        private void onRequestCompleteHandler(Response response)
        {
            setResponseWWW(response);
            this.response = JSONNode.Parse(response.Result);
            onCmdComplete();
        }

        public String getHost()
        {
            return response["h"].Value;
        }

        public String getURL()
        {
            return response["url"].Value;
        }

        public bool isProductionServer()
        {
            // True only when "prod" holds the integer 1; any other value, or a missing key, gives
            // false.
            return response["prod"].AsInt == 1;
        }

        public String getPort()
        {
            return response["p"].Value;
        }
    }

    public class LatencyMeasureAction : ClientAction
    {
        /// <summary>
        /// Time in seconds when send() was called, taken from the same clock as the reply time so
        /// the two can be subtracted.
        /// </summary>
        private double sentReqTS;
        private int latency;

        public LatencyMeasureAction(GameClient client, Action<ClientAction> onCmdComplete) : base(client, onCmdComplete)
        {
        }

        public override void send()
        {
            // The timestamp is taken before GET so that the measured span covers the whole round
            // trip.
            sentReqTS = SingletonMono<GlobalTimePlanner>.Instance.nowSec();
            client.GET(URL.GET_SERVER_TIME, null, onRequestCompleteHandler);
        }

        private void onRequestCompleteHandler(Response result)
        {
            // Round trip in whole milliseconds, rounded down: sent at 100.250 s and answered at
            // 100.4127 s gives 0.1627 s, then 162.7, and FloorToInt returns 162.
            latency = Mathf.FloorToInt((float)(SingletonMono<GlobalTimePlanner>.Instance.nowSec() - sentReqTS) * 1000);
            // The reply itself is not stored through setResponseWWW, so getLatencyMS is the only
            // result this action gives.
            onCmdComplete();
        }

        public int getLatencyMS()
        {
            return latency;
        }
    }

    public class StartingPVPLevelAction : ClientAction
    {
        private int lvl;
        
        public StartingPVPLevelAction(GameClient client, int lvl, Action<ClientAction> onCmdComplete) : base(client, onCmdComplete)
        {
            this.lvl = lvl;
        }

        private JSONNode response;

        public override void send()
        {
            // The level number is appended to the URL as text, so lvl 3 produces
            // URL.STARTING_PVP_LEVEL followed by "3".
            client.GET(URL.STARTING_PVP_LEVEL + lvl, null, onRequestCompleteHandler);
        }

        private void onRequestCompleteHandler(Response response)
        {
            // The success flag is captured before parsing so that credentials are set only for a
            // successful reply.
            bool succeeded = setResponseWWW(response);
            this.response = JSONNode.Parse(response.Result);
            Warlanders.Networking.Logger.Logger.Debug(string.Format("SignUp finish {0} - {1}", response.Metadata.StatusCode, response.Result));

            if (succeeded)
            {
                // Passes the "token" and "uid" strings from the reply to the client, so later
                // requests made through this client can use them.
                client.setCredentials((string)this.response["token"], (string)this.response["uid"]);
            }

            onCmdComplete();
        }
    }

    public class RequestCredentials : ClientAction
    {
        public RequestCredentials(GameClient client, Action<ClientAction> onCmdComplete) : base(client, onCmdComplete)
        {
        }

        public override void send()
        {
            String type = SingletonMono<SocialPlatform>.Instance.PlatformName();
            String id = SingletonMono<SocialPlatform>.Instance.SocialId;
            // The query holds the platform name as type and the social id as id, inserted into the
            // URL exactly as given.
            String url = String.Format("{0}?type={1}&id={2}", URL.REQUEST_CREDENTIALS, type, id);

            client.GET(url, null, onRequestCompleteHandler);
        }

        private void onRequestCompleteHandler(Response response)
        {
            setResponseWWW(response);
           
            onCmdComplete();
        }
    }

    public class PutCredentials : ClientAction
    {
        public PutCredentials(GameClient client, Action<ClientAction> onCmdComplete) : base(client, onCmdComplete)
        {
        }



        public override void send()
        {

            String url = URL.PUT_CREDENTIALS + "/type";
            // The body is a JSON object with a single member, keyed by the platform name and
            // holding the social id.
            JSONNode body = JSONNode.Parse("{}");
            body[SingletonMono<SocialPlatform>.Instance.PlatformName()] = SingletonMono<SocialPlatform>.Instance.SocialId; 
                
            // Copies the client's default headers into a new dictionary so the override header
            // does not change client.headers for other requests; Add throws if that key is already
            // present in the copy.
            Dictionary<String, String> headersPut = new Dictionary<string, String>(client.headers);
            // The request goes out as a POST, and this header tells the server to treat it as a
            // PUT.
            headersPut.Add("X-HTTP-Method-Override", "PUT");

            client.POST(url, headersPut, body.ToString(), onRequestCompleteHandler);
        }

        private void onRequestCompleteHandler(Response response)
        {
            setResponseWWW(response);
           
            onCmdComplete();
        }
    }




    public class LocalSendCmd : ClientAction
    {
        private Stack<String> argsStack;
        private CMD cmdID;
        /// <summary>
        /// The raw params array given to the constructor; args[0] is the only element read here,
        /// for both supported commands.
        /// </summary>
        private string[] args;

        public LocalSendCmd(GameClient client, CMD cmdID, Action<ClientAction> onCmdComplete, params String[] args) : base(client, onCmdComplete)
        {
            this.cmdID = cmdID;
            this.args = args;
        }

        public override void send()
        {
            switch (cmdID)
            {
                case CMD.GetPlayerGameState:
                {                        
                    string url = String.Empty;
                    // In debug testing the game state is read from disk instead of the server,
                    // taking the LevelFile of the first NPC row whose Name equals args[0].
                    if (GUIDebugMenu.debugTesting)
                    {
                        var list = BaseModel<NpcsModel>.getAllExcelRows();
                        NpcsModel npc = null;
                        for (int i = 0; i < list.Length; i++)
                        {
                            if (args[0] == list[i].Name)
                            {
                                npc = list[i];
                                break;
                            }
                        }

                        var Url = npc.LevelFile;

                        string result = System.IO.File.ReadAllText(Url);

                        // Builds an OK JSON response by hand so the file content goes through the
                        // same handler as a server reply.
                        Response response1 = new Response()
                        {
                            Result = result,
                            Metadata = new HttpMetadata()
                            {
                                StatusCode = HttpStatusCode.OK,
                                ContentType = "application/json"
                            }
                        };

                        // This path is synchronous, so listeners run before send() returns.
                        onRequestCompleteHandlerForGetPlayerGameState(response1);
                    }
                    else
                    {
                        String arg1 = args[0];
                        // Otherwise the state is fetched from the server as
                        // level/gamestates/<args[0]>.json.
                        url = InputOutputString.getConcatPath("level/gamestates/")  + arg1 + ".json";
                        client.GET(url, null, onRequestCompleteHandlerForGetPlayerGameState);
                    }
                    break;
                }
                case CMD.GetReplay:
                {
                    string replayUUID = args[0];
                    ReplayLog replayLog = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().getReplayCached();
                    // Reuses the cached replay only when its ID matches the request and it is a
                    // long replay; in every other case the replay is downloaded.
                    if (replayLog != null && replayLog.getReplayID().Equals(replayUUID) &&
                        replayLog.isLongReplay())
                    {
                        Response responseLogCached = new Response()
                        {
                            Result = replayLog.getReplayData().ToString(),
                            Metadata = new HttpMetadata()
                            {
                                StatusCode = HttpStatusCode.OK,
                                ContentType = "application/json"
                            }
                        };

                        // The handler changes only GetPlayerGameState replies, so replay data
                        // passes through it unchanged.
                        onRequestCompleteHandlerForGetPlayerGameState(responseLogCached);
                    }
                    else
                    {
                        string url = InputOutputString.getConcatPath("replays/" + replayUUID + ".json");
                        client.GET(url, null, onRequestCompleteHandlerForGetPlayerGameState);
                    }
                    break;

                }
                default:
                {
                    // Unsupported commands finish immediately with 501 and an empty JSON object,
                    // so notImplemented() returns true in the callback.
                    Response response = new Response()
                    {
                        Result = "{}",
                        Metadata = new HttpMetadata()
                        {
                            StatusCode = HttpStatusCode.NotImplemented,
                            ContentType = "application/json"
                        }
                    };
                    setResponseWWW(response);
                    onCmdComplete();
                    break;
                }
            }
        }

        protected void onRequestCompleteHandlerForGetPlayerGameState(Response response)
        {
            // Only successful game-state replies are rewritten; failed replies and replays are
            // stored unchanged.
            if (cmdID == CMD.GetPlayerGameState && response.Succeeded)
            {
                // the file stands for the server's answer, which carries the server's time
                JSONNode gameState = JSONNode.Parse(response.Result);
                // Overwrites meta.s with the local clock in seconds, so the same value is seen
                // whether the state came from a file or the network.
                gameState["meta"]["s"].AsDouble = SingletonMono<GlobalTimePlanner>.Instance.nowSec();
                response.Result = gameState.ToString();
            }
            // Stored after the rewrite so Response.Result holds the JSON with the updated time.
            setResponseWWW(response);
            onCmdComplete();
        }

        public CMD getCmd()
        {
            return cmdID;
        }

        public String[] getArgs()
        {
            // Returns the array itself, so changes made by a caller are seen by this action.
            return args;
        }
    }
}
