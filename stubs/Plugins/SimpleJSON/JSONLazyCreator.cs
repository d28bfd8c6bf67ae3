// Stand-in for the SimpleJSON library (namespace SimpleJSON): what reading a missing key or index gives. It reads as
// empty (Value ""), 0, false, and equals null; the first write creates it in its parent (an object for a key, an array
// for an index or Add, a value for a setter), and so on up a chain of missing keys.
using System.Text;

namespace SimpleJSON
{
    internal sealed class JSONLazyCreator : JSONNode
    {
        readonly JSONNode owner;
        readonly string key; // null: appended to the owner
        JSONNode made;

        internal JSONLazyCreator(JSONNode owner, string key)
        {
            this.owner = owner;
            this.key = key;
        }

        JSONNode Make(JSONNode node)
        {
            if (made == null)
            {
                made = node;
                if (key == null)
                    owner.Add(node);
                else
                    owner[key] = node;
            }
            return made;
        }

        public override JSONNode this[string k]
        {
            get { return made != null ? made[k] : new JSONLazyCreator(this, k); }
            set { (made ?? Make(new JSONClass()))[k] = value; }
        }

        public override JSONNode this[int index]
        {
            get { return made != null ? made[index] : new JSONLazyCreator(this, null); }
            set { (made ?? Make(new JSONArray()))[index] = value; }
        }

        public override int Count { get { return made != null ? made.Count : 0; } }

        public override string Value
        {
            get { return made != null ? made.Value : ""; }
            set
            {
                if (made != null)
                    made.Value = value;
                else
                    Make(new JSONData(value));
            }
        }

        internal override void SetValue(string text, JSONData.Kind kind)
        {
            if (made != null)
                made.SetValue(text, kind);
            else
                Make(new JSONData(text, kind));
        }

        public override void Add(string k, JSONNode item)
        {
            if (made != null)
                made.Add(k, item);
            else if (k != null)
                Make(new JSONClass()).Add(k, item);
            else
                Make(new JSONArray()).Add(item);
        }

        public override JSONNode Remove(string k) { return made != null ? made.Remove(k) : null; }

        public override JSONNode Remove(int index) { return made != null ? made.Remove(index) : null; }

        public override JSONNode Remove(JSONNode node) { return made != null ? made.Remove(node) : null; }

        /// <summary>Reading a missing key as an array (or object) creates it empty, so the caller can fill it.</summary>
        public override JSONArray AsArray
        {
            get { return made != null ? made.AsArray : (JSONArray)Make(new JSONArray()); }
        }

        public override JSONClass AsObject
        {
            get { return made != null ? made.AsObject : (JSONClass)Make(new JSONClass()); }
        }

        internal override bool IsNullLike { get { return made == null || made.IsNullLike; } }

        internal override JSONNode Resolved() { return made != null ? made : this; }

        internal override void WriteTo(StringBuilder sb)
        {
            if (made != null)
                made.WriteTo(sb);
            else
                sb.Append("null");
        }
    }
}
