// Stand-in for the SimpleJSON library (namespace SimpleJSON): a single JSON value (string, number, bool or null).
// The text of the value is kept as written; its kind decides how ToString() writes it.
using System.Text;

namespace SimpleJSON
{
    public class JSONData : JSONNode
    {
        public enum Kind { String, Number, Bool, Null }

        string text;
        Kind kind;

        public JSONData(string text)
        {
            this.text = text;
            this.kind = text == null ? Kind.Null : Kind.String;
        }

        internal JSONData(string text, Kind kind)
        {
            this.text = text;
            this.kind = kind;
        }

        public override string Value
        {
            get { return kind == Kind.Null ? "" : text; }
            set { SetValue(value, value == null ? Kind.Null : Kind.String); }
        }

        internal override bool IsNullLike { get { return kind == Kind.Null; } }

        internal override void SetValue(string value, Kind valueKind)
        {
            text = value;
            kind = valueKind;
        }

        internal override void WriteTo(StringBuilder sb)
        {
            switch (kind)
            {
                case Kind.Null: sb.Append("null"); break;
                case Kind.Number:
                case Kind.Bool: sb.Append(text); break;
                default: WriteString(sb, text); break;
            }
        }
    }
}
