// Stand-in for the SimpleJSON library (namespace SimpleJSON): a JSON object, its keys kept in the order they were added.
// Enumerating it gives its key/value pairs.
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    public class JSONClass : JSONNode, IEnumerable<KeyValuePair<string, JSONNode>>
    {
        readonly OrderedDictionary<string, JSONNode> items = new OrderedDictionary<string, JSONNode>();
        int nextKey;

        public override JSONNode this[string key]
        {
            get
            {
                JSONNode node;
                if (key != null && items.TryGetValue(key, out node))
                    return node;
                return new JSONLazyCreator(this, key);
            }
            set { Add(key, value); }
        }

        public override JSONNode this[int index]
        {
            get
            {
                // An index out of range reads as a lazy creator here, where SimpleJSON's JSONClass
                // returns null. On writes, it appends here, where JSONClass ignores the write.
                if (index < 0 || index >= items.Count)
                    return new JSONLazyCreator(this, null);
                return items.GetAt(index).Value;
            }
            set
            {
                if (index < 0 || index >= items.Count)
                    Add(null, value);
                else
                    items.SetAt(index, OrNull(value));
            }
        }

        public override int Count { get { return items.Count; } }

        public override void Add(string key, JSONNode item)
        {
            // Only a null key gets a generated "_" name here, while SimpleJSON's JSONClass gives
            // both null and empty keys a new GUID string.
            if (key == null)
            {
                do { key = "_" + (nextKey++); } while (items.ContainsKey(key));
            }
            items[key] = OrNull(item);
        }

        public override JSONNode Remove(string key)
        {
            JSONNode node;
            if (key == null || !items.Remove(key, out node))
                return null;
            return node;
        }

        public override JSONNode Remove(int index)
        {
            if (index < 0 || index >= items.Count)
                return null;
            JSONNode node = items.GetAt(index).Value;
            items.RemoveAt(index);
            return node;
        }

        public override JSONNode Remove(JSONNode node)
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (ReferenceEquals(items.GetAt(i).Value, node))
                {
                    items.RemoveAt(i);
                    return node;
                }
            }
            return null;
        }

        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append('{');
            bool first = true;
            foreach (KeyValuePair<string, JSONNode> kv in items)
            {
                if (!first)
                    sb.Append(',');
                first = false;
                WriteString(sb, kv.Key);
                sb.Append(':');
                kv.Value.WriteTo(sb);
            }
            sb.Append('}');
        }

        internal static JSONNode OrNull(JSONNode node)
        {
            if (ReferenceEquals(node, null))
                return new JSONData(null, JSONData.Kind.Null);
            JSONNode resolved = node.Resolved();
            return resolved is JSONLazyCreator ? new JSONData(null, JSONData.Kind.Null) : resolved;
        }
    }
}
