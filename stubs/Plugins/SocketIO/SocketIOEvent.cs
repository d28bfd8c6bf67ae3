// Stand-in for the event-socket client plugin's SocketIOEvent (namespace SocketIO): one event received from the server,
// with its name and its data as a SimpleJSON node.
using SimpleJSON;

namespace SocketIO
{
    public class SocketIOEvent
    {
        public string name { get; set; }

        public JSONNode dataNode { get; set; }

        public SocketIOEvent(string name) : this(name, null) { }

        public SocketIOEvent(string name, JSONNode data)
        {
            this.name = name;
            this.dataNode = data;
        }

        public override string ToString()
        {
            return string.Format("[SocketIOEvent: name={0}, data={1}]", name, ReferenceEquals(dataNode, null) ? "null" : dataNode.ToString());
        }
    }
}
