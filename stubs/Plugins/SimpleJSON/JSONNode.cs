// Stand-in for the SimpleJSON library (namespace SimpleJSON): the base node of a JSON tree. Reading a missing key or
// index gives a placeholder node that reads as empty/0/null and that creates the key (and its parents) when written to.
// Values keep their JSON kind (string, number, bool, null), so ToString() writes valid JSON text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public class JSONNode
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        //--- tree access (overridden by JSONClass, JSONArray and the placeholder)

        public virtual JSONNode this[string key]
        {
            get { return new JSONLazyCreator(this, key); }
            set { }
        }

        public virtual JSONNode this[int index]
        {
            get { return new JSONLazyCreator(this, null); }
            set { }
        }

        public virtual int Count { get { return 0; } }

        public virtual string Value
        {
            get { return ""; }
            set { }
        }

        public virtual void Add(string key, JSONNode item) { }

        public virtual void Add(JSONNode item) { Add(null, item); }

        public virtual JSONNode Remove(string key) { return null; }

        public virtual JSONNode Remove(int index) { return null; }

        public virtual JSONNode Remove(JSONNode node) { return node; }

        /// <summary>True for a placeholder of a missing key that was never written, and for a JSON null.</summary>
        internal virtual bool IsNullLike { get { return false; } }

        /// <summary>Sets a number, bool or string value; a placeholder creates the value in its parent.</summary>
        internal virtual void SetValue(string text, JSONData.Kind kind) { }

        //--- typed reading and writing

        public virtual int AsInt
        {
            // Falls back to a double clamped to the int range, then to "true" as 1, so "2.9" gives
            // 2 and "true" gives 1; the library's AsInt gives 0 for any text int.TryParse rejects.
            get
            {
                string s = Value;
                int i;
                if (int.TryParse(s, NumberStyles.Integer, Inv, out i))
                    return i;
                double d;
                if (double.TryParse(s, NumberStyles.Float, Inv, out d) && !double.IsNaN(d))
                {
                    if (d >= int.MaxValue) return int.MaxValue;
                    if (d <= int.MinValue) return int.MinValue;
                    return (int)d;
                }
                return ParseBool(s) ? 1 : 0;
            }
            // Stores a number kind so ToString writes it unquoted; the library's setter only sets
            // Value, and its value nodes write every value as a quoted string.
            set { SetValue(value.ToString(Inv), JSONData.Kind.Number); }
        }

        public virtual long AsLong
        {
            get
            {
                long l;
                if (long.TryParse(Value, NumberStyles.Integer, Inv, out l))
                    return l;
                double d = AsDouble;
                if (d >= long.MaxValue) return long.MaxValue;
                if (d <= long.MinValue) return long.MinValue;
                return (long)d;
            }
            set { SetValue(value.ToString(Inv), JSONData.Kind.Number); }
        }

        public virtual short AsShort
        {
            get { return (short)Math.Max(short.MinValue, Math.Min(short.MaxValue, AsInt)); }
            set { SetValue(value.ToString(Inv), JSONData.Kind.Number); }
        }

        public virtual byte AsByte
        {
            get { return (byte)Math.Max(byte.MinValue, Math.Min(byte.MaxValue, AsInt)); }
            set { SetValue(value.ToString(Inv), JSONData.Kind.Number); }
        }

        public virtual double AsDouble
        {
            get
            {
                double d;
                if (double.TryParse(Value, NumberStyles.Float, Inv, out d))
                    return d;
                return ParseBool(Value) ? 1.0 : 0.0;
            }
            set { SetNumber(value); }
        }

        public virtual float AsFloat
        {
            get { return (float)AsDouble; }
            set
            {
                if (float.IsNaN(value) || float.IsInfinity(value))
                    SetValue(value.ToString(Inv), JSONData.Kind.String);
                else
                    SetValue(value.ToString("R", Inv), JSONData.Kind.Number);
            }
        }

        public virtual bool AsBool
        {
            // Only "true" in any letter case or a nonzero number reads as true, so "0" and "yes"
            // are false; the library falls back to true for any non-empty text that bool.TryParse
            // rejects.
            get
            {
                string s = Value;
                if (ParseBool(s))
                    return true;
                double d;
                return double.TryParse(s, NumberStyles.Float, Inv, out d) && d != 0.0;
            }
            set { SetValue(value ? "true" : "false", JSONData.Kind.Bool); }
        }

        public virtual JSONArray AsArray { get { return this as JSONArray; } }

        public virtual JSONClass AsObject { get { return this as JSONClass; } }

        void SetNumber(double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
                SetValue(value.ToString(Inv), JSONData.Kind.String);
            else
                SetValue(value.ToString("R", Inv), JSONData.Kind.Number);
        }

        static bool ParseBool(string s)
        {
            return string.Equals(s, "true", StringComparison.OrdinalIgnoreCase);
        }

        //--- conversions and comparison

        public static implicit operator JSONNode(string s)
        {
            return s == null ? new JSONData(null, JSONData.Kind.Null) : new JSONData(s, JSONData.Kind.String);
        }

        public static implicit operator string(JSONNode node)
        {
            if (ReferenceEquals(node, null) || node.IsNullLike)
                return null;
            return node.Value;
        }

        // (int)node reads the node as a number, like AsInt
        public static explicit operator int(JSONNode node)
        {
            return ReferenceEquals(node, null) ? 0 : node.AsInt;
        }

        /// <summary>
        /// Values compare by their text, and a JSON null equals null; the library's operator
        /// compares by reference, apart from a placeholder for a missing key equalling null.
        /// </summary>
        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b))
                return true;
            bool aNull = ReferenceEquals(a, null) || a.IsNullLike;
            JSONNode bn = b as JSONNode;
            bool bNull = b == null || (!ReferenceEquals(bn, null) && bn.IsNullLike);
            if (aNull || bNull)
                return aNull && bNull;
            JSONData da = a.Resolved() as JSONData;
            if (da != null)
            {
                if (b is string)
                    return da.Value == (string)b;
                JSONData db = ReferenceEquals(bn, null) ? null : bn.Resolved() as JSONData;
                if (db != null)
                    return da.Value == db.Value;
            }
            return ReferenceEquals(a.Resolved(), ReferenceEquals(bn, null) ? b : bn.Resolved());
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            JSONNode node = Resolved();
            if (node.IsNullLike)
                return 0;
            if (node is JSONData)
                return node.Value.GetHashCode();
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(node);
        }

        /// <summary>The node that stands behind this one (a written placeholder stands for what it created).</summary>
        internal virtual JSONNode Resolved() { return this; }

        //--- text

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            WriteTo(sb);
            return sb.ToString();
        }

        internal virtual void WriteTo(StringBuilder sb)
        {
            sb.Append("null");
        }

        internal static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ')
                            sb.Append("\\u").Append(((int)c).ToString("x4", Inv));
                        else
                            sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        //--- parsing

        /// <summary>Parses JSON text. Empty text gives null; text that is not JSON throws a FormatException.</summary>
        public static JSONNode Parse(string text)
        {
            return JSONParser.Parse(text, true);
        }

        /// <summary>Parses JSON text. When <paramref name="strict"/> is false, empty or malformed text gives an empty
        /// object instead of null or an error.</summary>
        public static JSONNode Parse(string text, bool strict)
        {
            return JSONParser.Parse(text, strict);
        }
    }
}
