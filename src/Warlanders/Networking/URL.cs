using System;
using System.IO;
using UnityEngine;

namespace Warlanders.Networking
{
    // Addresses of the game server's HTTP routes (the wire format is written at the top of Prot2D.Game.Client).
    // The server's address is the setting "server" of StreamingAssets/config.txt (a line "server=http://127.0.0.1:47820"),
    // overridden by the environment variable GAME_SERVER_URL; the domain the server selector answers may re-point it.
    public static class URL
    {
        public const String SERVER_URL_ENV = "GAME_SERVER_URL";
        public const String SERVER_SETTING = "server";
        public const String DEFAULT_SERVER = "http://127.0.0.1:47820";

        private static String configuredServer;
        private static String server;

        //---------------------------------------------------------------------------------------------
        // The six routes the client reads
        //---------------------------------------------------------------------------------------------

        // GET -> {"v","mct","s","tplv"}
        public static String SERVER_STATUS { get { return getServer() + "/status"; } }

        // GET -> {"h","url","p","prod"}; always asked at the configured address
        public static String REMOTE_SERVER_SELECTOR { get { return getConfiguredServer() + "/domain"; } }

        // GET -> {"s","ms"}
        public static String GET_SERVER_TIME { get { return getServer() + "/time"; } }

        // GET + level -> {"token","uid"}
        public static String STARTING_PVP_LEVEL { get { return getServer() + "/starting-pvp-level/"; } }

        // GET ?type=<platform>&id=<socialId> -> {"token","uid"}
        public static String REQUEST_CREDENTIALS { get { return getServer() + "/credentials"; } }

        // POST + "/type" with X-HTTP-Method-Override: PUT, body {"<platform>":"<socialId>"}
        public static String PUT_CREDENTIALS { get { return getServer() + "/credentials"; } }

        //---------------------------------------------------------------------------------------------
        // Routes of Client
        //---------------------------------------------------------------------------------------------

        // POST + CMD name, body {"a":[args]}
        public static String COMMAND { get { return getServer() + "/cmd/"; } }

        // WebSocket of the socket events
        public static String SOCKET
        {
            get
            {
                String s = getServer();
                if (s.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    return "wss://" + s.Substring(8) + "/socket";
                }
                if (s.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
                {
                    return "ws://" + s.Substring(7) + "/socket";
                }
                return s + "/socket";
            }
        }

        //---------------------------------------------------------------------------------------------

        public static String getServer()
        {
            if (server == null)
            {
                server = getConfiguredServer();
            }
            return server;
        }

        // Re-points every route but the selector (the domain answered by REMOTE_SERVER_SELECTOR). Null or empty goes back
        // to the configured address.
        public static void setServer(String url)
        {
            server = String.IsNullOrEmpty(url) ? null : url.TrimEnd('/');
        }

        public static String getConfiguredServer()
        {
            if (configuredServer == null)
            {
                configuredServer = readConfiguredServer().TrimEnd('/');
            }
            return configuredServer;
        }

        private static String readConfiguredServer()
        {
            String env = Environment.GetEnvironmentVariable(SERVER_URL_ENV);
            if (!String.IsNullOrEmpty(env))
            {
                return env.Trim();
            }

            String path = Path.Combine(Application.streamingAssetsPath, StreamingAssetsPaths.ConfigFilePath);
            if (File.Exists(path))
            {
                String[] lines = File.ReadAllLines(path);
                for (int i = 0; i < lines.Length; i++)
                {
                    String line = lines[i].Trim();
                    if (line.Length == 0 || line[0] == '#')
                    {
                        continue;
                    }
                    int eq = line.IndexOf('=');
                    if (eq > 0 && line.Substring(0, eq).Trim() == SERVER_SETTING)
                    {
                        String value = line.Substring(eq + 1).Trim();
                        if (value.Length > 0)
                        {
                            return value;
                        }
                    }
                }
            }

            Debug.LogWarning("URL: no '" + SERVER_SETTING + "' setting in " + path + ", using " + DEFAULT_SERVER);
            return DEFAULT_SERVER;
        }
    }
}
