// Stand-in for the SimpleJSON library (namespace SimpleJSON): a JSON array. Writing past its end appends.
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    public class JSONArray : JSONNode, IEnumerable<JSONNode>
    {
        readonly List<JSONNode> items = new List<JSONNode>();

        public override JSONNode this[int index]
        {
            get
            {
                if (index < 0 || index >= items.Count)
                    return new JSONLazyCreator(this, null);
                return items[index];
            }
            set
            {
                if (index < 0 || index >= items.Count)
                    items.Add(JSONClass.OrNull(value));
                else
                    items[index] = JSONClass.OrNull(value);
            }
        }

        /// <summary>An array has no keys: reading by key finds nothing, writing by key appends.</summary>
        public override JSONNode this[string key]
        {
            get { return new JSONLazyCreator(this, null); }
            set { items.Add(JSONClass.OrNull(value)); }
        }

        public override int Count { get { return items.Count; } }

        public override void Add(string key, JSONNode item)
        {
            items.Add(JSONClass.OrNull(item));
        }

        public override JSONNode Remove(int index)
        {
            if (index < 0 || index >= items.Count)
                return null;
            JSONNode node = items[index];
            items.RemoveAt(index);
            return node;
        }

        /// <summary>
        /// A node that the array does not hold gives null here, while SimpleJSON's JSONArray calls
        /// List.Remove and returns the node it was given either way.
        /// </summary>
        public override JSONNode Remove(JSONNode node)
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (ReferenceEquals(items[i], node))
                {
                    items.RemoveAt(i);
                    return node;
                }
            }
            return null;
        }

        public IEnumerator<JSONNode> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < items.Count; i++)
            {
                if (i > 0)
                    sb.Append(',');
                items[i].WriteTo(sb);
            }
            sb.Append(']');
        }
    }
}
