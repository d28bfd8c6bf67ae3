// Stand-in for the event-socket client plugin's SocketIOComponent (namespace SocketIO): an event socket to the game
// server over a WebSocket (System.Net.WebSockets). Each text frame is one event, {"event":name,"data":...}, both ways.
// Received events are queued by the network thread and handed to the On handlers on the engine's main thread, from
// Update (or from DispatchEvents, for a caller that drives it itself). Connection changes arrive as the events
// "open", "close" and "error". While there is no connection, Emit keeps the events until it opens, and the component
// retries the connection every few seconds until Close is called; without a server no event ever arrives.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SimpleJSON;
using UnityEngine;

namespace SocketIO
{
    public class SocketIOComponent : MonoBehaviour
    {
        /// <summary>The server's address, ws://host:port/path.</summary>
        public string url;

        /// <summary>Seconds between connection attempts while the server cannot be reached.</summary>
        public float reconnectDelay = 3f;

        const int MaxPendingEmits = 1000;

        readonly Dictionary<string, List<Action<SocketIOEvent>>> handlers = new Dictionary<string, List<Action<SocketIOEvent>>>();
        readonly ConcurrentQueue<SocketIOEvent> received = new ConcurrentQueue<SocketIOEvent>();
        readonly ConcurrentQueue<string> outgoing = new ConcurrentQueue<string>();
        readonly SemaphoreSlim outgoingSignal = new SemaphoreSlim(0);

        CancellationTokenSource running;
        volatile bool connected;

        public bool IsConnected { get { return connected; } }

        //--- connection

        public void Connect(string serverUrl)
        {
            url = serverUrl;
            Connect();
        }

        /// <summary>
        /// Only an explicit Connect call starts the connection here; the plugin's component also
        /// connects from Start when its autoConnect field is set.
        /// </summary>
        public void Connect()
        {
            if (running != null)
                return;
            Uri uri;
            if (string.IsNullOrEmpty(url) || !Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != "ws" && uri.Scheme != "wss"))
            {
                Debug.LogWarning("SocketIOComponent: not a ws:// address: " + url);
                received.Enqueue(new SocketIOEvent("error", ErrorNode("bad url " + url)));
                return;
            }
            running = new CancellationTokenSource();
            CancellationToken token = running.Token;
            Task.Run(() => RunAsync(uri, token));
        }

        public void Close()
        {
            CancellationTokenSource cts = running;
            running = null;
            if (cts != null)
                cts.Cancel();
        }

        async Task RunAsync(Uri uri, CancellationToken token)
        {
            bool reportedFailure = false;
            while (!token.IsCancellationRequested)
            {
                using (ClientWebSocket ws = new ClientWebSocket())
                {
                    try
                    {
                        await ws.ConnectAsync(uri, token).ConfigureAwait(false);
                    }
                    catch (Exception e)
                    {
                        if (token.IsCancellationRequested)
                            break;
                        if (!reportedFailure)
                        {
                            reportedFailure = true;
                            received.Enqueue(new SocketIOEvent("error", ErrorNode(e.Message)));
                        }
                        await Delay(token).ConfigureAwait(false);
                        continue;
                    }
                    reportedFailure = false;
                    connected = true;
                    received.Enqueue(new SocketIOEvent("open"));
                    using (CancellationTokenSource linked = CancellationTokenSource.CreateLinkedTokenSource(token))
                    {
                        Task sender = SendLoopAsync(ws, linked.Token);
                        try
                        {
                            await ReceiveLoopAsync(ws, token).ConfigureAwait(false);
                        }
                        catch (Exception e)
                        {
                            if (!token.IsCancellationRequested)
                                received.Enqueue(new SocketIOEvent("error", ErrorNode(e.Message)));
                        }
                        linked.Cancel();
                        try { await sender.ConfigureAwait(false); } catch (Exception) { }
                    }
                    connected = false;
                    if (ws.State == WebSocketState.Open || ws.State == WebSocketState.CloseReceived)
                    {
                        try
                        {
                            using (CancellationTokenSource timeout = new CancellationTokenSource(1000))
                                await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", timeout.Token).ConfigureAwait(false);
                        }
                        catch (Exception) { }
                    }
                    received.Enqueue(new SocketIOEvent("close"));
                }
                if (!token.IsCancellationRequested)
                    await Delay(token).ConfigureAwait(false);
            }
        }

        async Task Delay(CancellationToken token)
        {
            try
            {
                await Task.Delay(TimeSpan.FromSeconds(Math.Max(0.1f, reconnectDelay)), token).ConfigureAwait(false);
            }
            catch (OperationCanceledException) { }
        }

        async Task ReceiveLoopAsync(ClientWebSocket ws, CancellationToken token)
        {
            byte[] buffer = new byte[8192];
            List<byte> message = new List<byte>();
            while (ws.State == WebSocketState.Open && !token.IsCancellationRequested)
            {
                WebSocketReceiveResult result;
                try
                {
                    result = await ws.ReceiveAsync(new ArraySegment<byte>(buffer), token).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    return;
                }
                if (result.MessageType == WebSocketMessageType.Close)
                    return;
                for (int i = 0; i < result.Count; i++)
                    message.Add(buffer[i]);
                if (!result.EndOfMessage)
                    continue;
                if (result.MessageType == WebSocketMessageType.Text)
                    Decode(Encoding.UTF8.GetString(message.ToArray()));
                message.Clear();
            }
        }

        async Task SendLoopAsync(ClientWebSocket ws, CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                string text;
                while (outgoing.TryPeek(out text))
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(text);
                    await ws.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, token).ConfigureAwait(false);
                    outgoing.TryDequeue(out text);
                }
                await outgoingSignal.WaitAsync(token).ConfigureAwait(false);
            }
        }

        void Decode(string text)
        {
            JSONNode frame;
            try
            {
                frame = JSONNode.Parse(text);
            }
            catch (FormatException)
            {
                return;
            }
            if (ReferenceEquals(frame, null))
                return;
            string name = frame["event"].Value;
            if (string.IsNullOrEmpty(name))
                return;
            JSONNode data = frame["data"];
            received.Enqueue(new SocketIOEvent(name, data.IsNullLike ? null : data));
        }

        static JSONNode ErrorNode(string message)
        {
            JSONClass node = new JSONClass();
            node["message"] = message;
            return node;
        }

        //--- events

        public void On(string ev, Action<SocketIOEvent> callback)
        {
            if (ev == null || callback == null)
                return;
            List<Action<SocketIOEvent>> list;
            if (!handlers.TryGetValue(ev, out list))
            {
                list = new List<Action<SocketIOEvent>>();
                handlers[ev] = list;
            }
            list.Add(callback);
        }

        public void Off(string ev, Action<SocketIOEvent> callback)
        {
            List<Action<SocketIOEvent>> list;
            if (ev == null || !handlers.TryGetValue(ev, out list))
                return;
            list.Remove(callback);
            if (list.Count == 0)
                handlers.Remove(ev);
        }

        public void Emit(string ev)
        {
            Emit(ev, (JSONNode)null);
        }

        /// <summary>
        /// Writes one plain JSON object per frame with no Socket.IO framing; the plugin encodes an
        /// event as a Socket.IO packet, a type prefix followed by an array of the name and the
        /// data.
        /// </summary>
        public void Emit(string ev, JSONNode data)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("{\"event\":");
            JSONNode.WriteString(sb, ev ?? "");
            if (!ReferenceEquals(data, null))
            {
                sb.Append(",\"data\":");
                data.WriteTo(sb);
            }
            sb.Append('}');
            if (outgoing.Count >= MaxPendingEmits)
            {
                string dropped;
                outgoing.TryDequeue(out dropped);
            }
            outgoing.Enqueue(sb.ToString());
            outgoingSignal.Release();
        }

        /// <summary>Emits JSON text as the event's data (text that is not JSON goes as a string).</summary>
        public void Emit(string ev, string json)
        {
            JSONNode data;
            try
            {
                data = JSONNode.Parse(json);
            }
            catch (FormatException)
            {
                data = json;
            }
            Emit(ev, data);
        }

        /// <summary>Hands the events received since the last call to their On handlers.</summary>
        public void DispatchEvents()
        {
            SocketIOEvent e;
            while (received.TryDequeue(out e))
            {
                List<Action<SocketIOEvent>> list;
                if (!handlers.TryGetValue(e.name, out list))
                    continue;
                foreach (Action<SocketIOEvent> callback in list.ToArray())
                {
                    try
                    {
                        callback(e);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogException(ex);
                    }
                }
            }
        }

        //--- engine messages

        void Update()
        {
            DispatchEvents();
        }

        void OnDestroy()
        {
            Close();
        }

        void OnApplicationQuit()
        {
            Close();
        }
    }
}
