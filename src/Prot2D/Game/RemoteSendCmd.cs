/*
 * Builds the JSON body of a game command at send time and posts it to the command route named
 * after the command id. When the reply arrives it stores the response, then runs the base action's
 * completion step. A plain command puts its arguments under "a". A compound one lists its two
 * parts under "c", each with its own name and arguments, and posts to the compound route.
 */
using System;
using SimpleJSON;
using Warlanders.Networking;

namespace Prot2D.Game
{
    // A command sent to the game server: POST URL.COMMAND + name with the body {"a":[args]}; a compound command sends
    // {"c":[{"cmd":name,"a":[args]},{"cmd":name,"a":[args]}]} to CompoundCommand. Wire format: Client.
    public class RemoteSendCmd : ClientAction
    {
        private CMD cmdID;
        private string[] args;
        private RemoteSendCmd[] parts;

        public RemoteSendCmd(GameClient client, CMD cmdID, Action<ClientAction> onCmdComplete, params String[] args) : base(client, onCmdComplete)
        {
            this.cmdID = cmdID;
            // A null params array becomes empty so argsAsJSON can loop without a check; passing
            // (string[])null sends {"a":[]}.
            this.args = args ?? new String[0];
        }

        // CompoundCommand made of two commands answered together
        public RemoteSendCmd(GameClient client, RemoteSendCmd first, RemoteSendCmd second, Action<ClientAction> onCmdComplete) : base(client, onCmdComplete)
        {
            this.cmdID = CMD.CompoundCommand;
            this.args = new String[0];
            // Only the parts' names and arguments are read, in getBody; the parts are not sent
            // themselves. Both must be non-null, since getBody reads their fields.
            this.parts = new RemoteSendCmd[] { first, second };
        }

        public override void send()
        {
            client.POST(URL.COMMAND + cmdID.CMDToString(), null, getBody().ToString(), onRequestCompleteHandler);
        }

        private JSONNode getBody()
        {
            JSONClass body = new JSONClass();
            // A plain command with arguments "7" and "x" gives {"a":["7","x"]}.
            if (parts == null)
            {
                body.Add("a", argsAsJSON());
            }
            else
            {
                JSONArray cmds = new JSONArray();
                for (int i = 0; i < parts.Length; i++)
                {
                    JSONClass part = new JSONClass();
                    part.Add("cmd", new JSONData(parts[i].cmdID.CMDToString()));
                    part.Add("a", parts[i].argsAsJSON());
                    cmds.Add(part);
                }
                body.Add("c", cmds);
            }
            return body;
        }

        private JSONArray argsAsJSON()
        {
            JSONArray list = new JSONArray();
            for (int i = 0; i < args.Length; i++)
            {
                // A null argument becomes an empty string so the positions are kept: ["5", null]
                // is sent as ["5",""].
                list.Add(new JSONData(args[i] ?? String.Empty));
            }
            return list;
        }

        private void onRequestCompleteHandler(Response response)
        {
            // The response is stored before completion runs, so the completion step can already
            // read it.
            setResponseWWW(response);
            onCmdComplete();
        }

        public CMD getCmd()
        {
            return cmdID;
        }

        public String[] getArgs()
        {
            // Returns the held array itself, so changing its items changes the body of a later
            // send.
            return args;
        }
    }
}
